using UnityEngine;
using TMPro;

namespace BraleTra
{
    public class AccountData : MonoBehaviour
    {
        [Header("Text Fields")]
        public TextMeshProUGUI Srno;
        public TextMeshProUGUI dateText;
        public TextMeshProUGUI playPointsText;
        public TextMeshProUGUI winPointsText;
        public TextMeshProUGUI endPointsText;
    }
}
