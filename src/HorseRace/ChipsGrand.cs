/*
 * Unity component that only holds one TextMeshPro text reference, with no logic.
 */
using TMPro;
using UnityEngine;

namespace HorseRace
{
    public class ChipsGrand : MonoBehaviour
    {
        /// <summary>
        /// Public, so Unity serializes it and other scripts can set it.
        /// </summary>
        public TextMeshProUGUI chipsValueText;
    }
}
