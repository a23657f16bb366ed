/*
 * Holds one bet target and the amount staked on it.
 */
using UnityEngine;

namespace FunTarget
{
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }
}
