/*
 * Holds the label where a chip instance shows its stake.
 */
using LuckyCards12_LanvoNo;
using TMPro;
using UnityEngine;

namespace LuckyCards12_LanvoNo
{
    public class ChipsGrand : MonoBehaviour
    {
        public TextMeshProUGUI chipsValueText;
    }
}
