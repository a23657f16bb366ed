/*
 * Shows one account report in TextMeshPro labels, filled from the model parsed in InfoPanel;
 * InfoPanel reads these labels back when printing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace FunRoulette
{
    public class ReportDetailsData : MonoBehaviour
    {
        [Header("Text Fields")]
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI playPointsText;
        public TextMeshProUGUI winPointsText;
        public TextMeshProUGUI claimText;
        public TextMeshProUGUI unclaimText;
        public TextMeshProUGUI netText;
        public TextMeshProUGUI commissionText;
        public TextMeshProUGUI ntpText;

        /// <summary>
        /// Each integer total is written with ToString, so the labels show whole numbers only.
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
