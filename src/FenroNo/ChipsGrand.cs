/*
 * Holds an Inspector-set text label used to show a chip value.
 */
using TMPro;
using UnityEngine;

namespace FenroNo
{
    public class ChipsGrand : MonoBehaviour
    {
        public TextMeshProUGUI chipsValueText;
    } 
}
