/*
 * Holds a reference to the text element that shows a chips value.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace  Lucky12Fruit
{
    public class ChipsGrand : MonoBehaviour
    {

        public TextMeshProUGUI chipsValueText;
    }
}
