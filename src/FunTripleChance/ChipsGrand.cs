/*
 * Exposes a TextMeshPro text field that other code can fill.
 */
using TMPro;
using UnityEngine;

namespace FunTripleChance
{
    public class ChipsGrand : MonoBehaviour
    {
        public TextMeshProUGUI chipsValueText;
    }
}
