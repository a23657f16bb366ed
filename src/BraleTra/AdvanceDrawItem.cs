/*
 * Holds one row's time label and selection toggle, plus the draw id and time text that AdvanceDraw
 * fills in.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace BraleTra
{
    public class AdvanceDrawItem : MonoBehaviour
    {
        public TextMeshProUGUI m_AdvanceTime;

        public Toggle m_AdvanceToggle;
        
        [HideInInspector] public string drawId;
        [HideInInspector] public string drawTime;
    }

}
