/*
 * Displays one draw number together with its booster multiplier.
 */
using TMPro;
using UnityEngine;

namespace PingPong2
{
    public class HistoryBase : MonoBehaviour
    {
        public TextMeshProUGUI m_BaseDrawNo;
        public TextMeshProUGUI m_BoosterValue;

        public void SetDrawNo(string drawNo, int booster)
        {
            m_BaseDrawNo.text = drawNo;
            // A booster of 3 shows "x3"; a booster of 1 or less shows "0x".
            m_BoosterValue.text = booster > 1 ? $"x{booster}" : "0x";
        }
    }
}
