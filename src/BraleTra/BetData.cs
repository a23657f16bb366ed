/*
 * Serializable pair of a BetAmount value and a float amount.
 */
using System;

namespace BraleTra
{
    [Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }
}
