/*
 * Holds the text label on which a chip stack displays its amount.
 */
using UnityEngine;
using TMPro;

namespace LuckyCards12
{
    public class ChipsGrand : MonoBehaviour
    {
        public TextMeshProUGUI chipsValueText;
    }
}
