/*
 * Component holding the TextMeshPro text that displays a chips value.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BraleTra
{
    public class ChipsGrand : MonoBehaviour
    {
        public TextMeshProUGUI chipsValueText;
    }
}
