/*
 * Holds one TextMeshPro label that other scripts write a value into.
 */
using TMPro;
using UnityEngine;

namespace GrandChance
{
    public class ChipsGrand : MonoBehaviour
    {
        public TextMeshProUGUI chipsValueText;
    }
}
