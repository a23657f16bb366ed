/*
 * Shows one account summary from the report endpoint as text. InfoPanel creates this row for each
 * successful report fetch, calls SetData, and later reads these same text fields back when
 * printing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LuckyCards12_LanvoNo
{
    public class ReportDetailsData : MonoBehaviour
    {
        [HeaderAttribute("Text Fields")]
        [SerializeField] public TextMeshProUGUI nameText;
        [SerializeField] public TextMeshProUGUI playPointsText;
        [SerializeField] public TextMeshProUGUI winPointsText;
        [SerializeField] public TextMeshProUGUI claimText;
        [SerializeField] public TextMeshProUGUI unclaimText;
        [SerializeField] public TextMeshProUGUI netText;
        [SerializeField] public TextMeshProUGUI commissionText;
        [SerializeField] public TextMeshProUGUI ntpText;
        
        /// <summary>
        /// Each number is formatted with ToString. The print summary copies name, play, win, claim,
        /// commission and ntp from here, but not unclaim or net.
        /// </summary>
        public void SetData(InfoPanel.ReportDetailsDataModel data)
        {
            nameText.text = data.name;
            playPointsText.text = data.playpoints.ToString();
            winPointsText.text = data.winpoints.ToString();
            claimText.text = data.claim.ToString();
            unclaimText.text = data.unclaim.ToString();
            netText.text = data.net.ToString();
            commissionText.text = data.commission.ToString();
            ntpText.text = data.ntp.ToString();
        }
    }
}
