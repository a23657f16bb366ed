/*
 * Holds the value text and background image that a chip displays, assigned in the inspector.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VALNEVAN
{
    public class ChipsGrand : MonoBehaviour
    {
        public TextMeshProUGUI chipsValueText;
        [Header("Chip Background")]
        public Image chipBackground;
    }
}
