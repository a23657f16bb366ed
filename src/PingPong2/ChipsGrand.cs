/*
 * Holds the label where a bet button's chip shows its total.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PingPong2
{
    public class ChipsGrand : MonoBehaviour
    {
        public TextMeshProUGUI chipsValueText;
    }
}
