/*
 * Writes one InfoPanel.ReportDetailsDataModel record into a row of report labels: the name as
 * given, and the seven numeric figures through their default ToString.
 */
using UnityEngine;
using TMPro;

namespace FunTripleChance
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
        /// All eight labels must be assigned. A missing one throws on its own line, so the labels
        /// after it keep their previous text.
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
