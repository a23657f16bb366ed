/*
 * Holds the text label a placed chip uses to show its spot's amount.
 */
using TMPro;
using UnityEngine;

namespace AlreRo
{
public class ChipsGrand : MonoBehaviour
{
    public TextMeshProUGUI chipsValueText;
}
}
