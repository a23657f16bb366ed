/*
 * Keeps the player's coin balance in one persistent object, saves it to PlayerPrefs and shows it
 * with two decimals in m_Coins. SetPlayerBalance takes the balance from ApiHandler; it counts up
 * on screen only when animate is true and the balance grew, and otherwise writes it at once.
 * AddCoins and SubtractCoins change the total locally. Every save rewrites the label, which also
 * stops any running count.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace FenroNo
{
    public class PlayerData : MonoBehaviour
    {
        public static PlayerData Instance { get; private set; }

        private const string COIN_KEY = "PlayerCoins";

        private float totalCoins;
        public TextMeshProUGUI m_Coins;

        private Coroutine coinAnimationCoroutine;

        /// <summary>
        /// The first instance survives scene loads; any later copy destroys its whole GameObject.
        /// </summary>
        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(this.gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }

        /// <summary>
        /// Sets the player balance from the server.
        /// Optionally animates the coins if new value is higher than current.
        /// </summary>
        /// <param name="animate">Whether to animate the coin rise.</param>
        public void SetPlayerBalance(bool animate = false)
        {
            // The callback runs when the balance arrives, so totalCoins changes only then.
            ApiHandler.Instance.GetUserBalance((float balance) =>
            {
                if (animate && balance > totalCoins)
                {
                    float oldCoins = totalCoins;
                    totalCoins = balance;
                    // SaveCoins already writes the final total and clears any earlier animation,
                    // so the stop check below finds nothing; the count then starts near the old
                    // value.
                    SaveCoins();

                    if (coinAnimationCoroutine != null)
                        StopCoroutine(coinAnimationCoroutine);

                    coinAnimationCoroutine = StartCoroutine(AnimateCoinGain(oldCoins, totalCoins));
                }
                else
                {
                    totalCoins = balance;
                    SaveCoins();
                    UpdateCoinUI();
                }
                print("Player Balance: " + totalCoins.ToString());
            });
            
        }

        public void AddCoins(float amount)
        {
            totalCoins += amount;
            SaveCoins();
        }

        /// <summary>
        /// An exact match is allowed: 10 minus 10 leaves 0 and returns true, while 10 minus 10.01
        /// changes nothing and shows the not-enough-coins message.
        /// </summary>
        public bool SubtractCoins(float amount)
        {
            if (totalCoins >= amount)
            {
                totalCoins -= amount;
                SaveCoins();
                return true;
            }
            else
            {

                UIManager.Instance.ShowNotEnoughCoins();
                Debug.Log("Not enough coins!");
                return false;
            }
        }

        private void SaveCoins()
        {
            PlayerPrefs.SetFloat(COIN_KEY, totalCoins);
            PlayerPrefs.Save();
            UpdateCoinUI();
        }

        /// <summary>
        /// Any direct write ends a running count at the real total.
        /// </summary>
        private void UpdateCoinUI()
        {
            if (coinAnimationCoroutine != null)
            {
                StopCoroutine(coinAnimationCoroutine);
                coinAnimationCoroutine = null;
            }
            if (m_Coins != null)
                m_Coins.text = totalCoins.ToString("F2");
                
        }

        public float GetTotalCoins()
        {
            return totalCoins;
        }

        /// <summary>
        /// Smoothly increments coins with easing effect
        /// </summary>
        IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {
            // From 5.5 to 15.75: fromInt 5, toInt 15, decimal part 0.75 and difference 10. The
            // label shows 5.75, 6.75, 7.75, 8.75, 9.75, 12.75 and 15.75, 0.08 s apart. The decimal
            // part comes from the target, not the start.
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);
            float decimalPart = toValue - toInt;

            int difference = toInt - fromInt;
            // Both values round down to the same whole number, as 5.2 and 5.9 both give 5, so the
            // label is just written.
            if (difference <= 0)
            {
                UpdateCoinUI();
                yield break;
            }

            List<int> countSequence = GenerateDecaySequence(difference);
            countSequence.Reverse(); // reverse for upward counting

            foreach (int value in countSequence)
            {
                float current = fromInt + value + decimalPart;
                m_Coins.text = current.ToString("F2");
                yield return new WaitForSeconds(0.08f);
            }

            m_Coins.text = (toValue).ToString("F2");
        }
        /// <summary>
        /// For 10 the steps are 10, 6.67, 4.44, 2.96, 1.98 and 1.32, which round to 10, 7, 4, 3, 2
        /// and 1. The loop ends below 1 and 0 is appended, giving [10,7,4,3,2,1,0]. Repeated
        /// neighbours are skipped.
        /// </summary>
        List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            List<int> sequence = new List<int>();

            for (float current = startAmount; current >= minValue; current *= decayFactor)
            {
                int rounded = Mathf.RoundToInt(current);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != rounded)
                {
                    sequence.Add(rounded);
                }
            }

            sequence.Add(0);

            return sequence;
        }
    }
}
