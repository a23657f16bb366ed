using UnityEngine;
using UnityEngine.UI;

namespace BraleTra
{
    public class GameResultItem : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI TimeText;
        public Image ResultImage;
        public TMPro.TextMeshProUGUI BoosterText;
    }
}
