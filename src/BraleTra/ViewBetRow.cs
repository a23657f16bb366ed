/*
 * Holds one row's labels: a draw number and a bet value.
 */
using UnityEngine;
using TMPro;

namespace BraleTra
{

    public class ViewBetRow : MonoBehaviour
    {
        public TMP_Text drawNoText;
        public TMP_Text betValueText;
    }

}
