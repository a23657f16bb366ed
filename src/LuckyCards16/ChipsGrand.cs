/*
 * Chip label object that BetAmount creates to show a spot's stake.
 */
using TMPro;
using UnityEngine;


namespace LuckyCards16
{
    public class ChipsGrand : MonoBehaviour
    {

        public TextMeshProUGUI chipsValueText;
    }
}
