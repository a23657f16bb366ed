/*
 * Fills one row of report text fields from an InfoPanel.ReportDetailsDataModel.
 */
using UnityEngine;
using TMPro;

namespace HorseRace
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
        /// Copies the name as it is and writes the seven other values through their own ToString
        /// with no format string, so how they look depends on each value's type; all eight text
        /// fields must be assigned.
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
