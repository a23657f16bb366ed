/*
 * Holds one advance draw row's label and toggle, plus the id and time AdvanceDraw assigns.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace DusKaDum {
    public class AdvanceDrawItem : MonoBehaviour
    {
        public TextMeshProUGUI m_AdvanceTime;
        public Toggle m_AdvanceToggle;

        [HideInInspector] public string drawId;
        [HideInInspector] public string drawTime;
    }
}
