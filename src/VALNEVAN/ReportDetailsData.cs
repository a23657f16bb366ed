/*
 * Writes one report row's figures into its text fields. ReportDetailsDataModel is reached through
 * the static import of InfoPanel, which brings its nested types into scope.
 */
using static VALNEVAN.InfoPanel;
using TMPro;
using UnityEngine;

namespace VALNEVAN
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
        /// Each numeric field uses its default ToString. All eight text references must be assigned
        /// in the inspector, because none is null-checked.
        /// </summary>
        public void SetData(ReportDetailsDataModel data)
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
