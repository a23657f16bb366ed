/*
 * Holds the text element that displays a chip's value.
 */
using UnityEngine;

using TMPro;

namespace FunRoulette
{
    public class ChipsGrand : MonoBehaviour
    {
        public TextMeshProUGUI chipsValueText;

    }
}
