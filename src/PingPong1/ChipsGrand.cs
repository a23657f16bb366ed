/*
 * Holds the text label a chip uses to show its position's bet.
 */
using TMPro;
using UnityEngine;

namespace  PingPong1
{
    public class ChipsGrand : MonoBehaviour
    {
        public TextMeshProUGUI chipsValueText;
    }
}
