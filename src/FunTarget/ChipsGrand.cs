/*
 * Exposes one text field, set in the inspector, for a chip value.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace FunTarget
{
    public class ChipsGrand : MonoBehaviour
    {
        public TextMeshProUGUI chipsValueText;
    }
}
