/*
 * Holds the player's coin balance as a persistent singleton, mirrors it in PlayerPrefs and shows
 * it with two decimals in a text field. SetPlayerBalance asks ApiHandler for the server balance
 * and, in its callback, either sets it at once or, when animation is requested and the balance
 * rose, counts the display up in shrinking steps. AddCoins and SubtractCoins change the balance
 * locally and persist it at once, and each save also refreshes the text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace FunTarget
{
    public class PlayerData : MonoBehaviour
    {

        /// <summary>
        /// Set by the first instance to wake; later duplicates destroy themselves, and the survivor
        /// persists across scene loads.
        /// </summary>
        public static PlayerData Instance { get; private set; }

        private const string COIN_KEY = "PlayerCoins";
        private float totalCoins;
        public TextMeshProUGUI m_Coins;

        private Coroutine coinAnimationCoroutine;
        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        /// <summary>
        /// The result arrives through ApiHandler's callback, so totalCoins may change only after
        /// this returns.
        /// </summary>
        public void SetPlayerBalance(bool animate = false)
        {
            ApiHandler.Instance.GetUserBalance(balance =>
            {
                // Only a rise is animated; a drop or an equal balance updates the text at once
                // even when animate is true.
                if (animate && balance > totalCoins)
                {
                    float previousCoins = totalCoins;
                    totalCoins = balance;
                    SaveCoins(); // Save immediately

                    // Start count-up animation
                    if (coinAnimationCoroutine != null)
                        StopCoroutine(coinAnimationCoroutine);

                    // Any running count-up is stopped first so two animations never write the text
                    // at the same time.
                    coinAnimationCoroutine = StartCoroutine(AnimateCoinGain(previousCoins, totalCoins));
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


        /// <summary>
        /// Writes the current total only when no saved key exists; it does not read the stored
        /// value back into totalCoins.
        /// </summary>
        private void LoadCoins()
        {
            if (!PlayerPrefs.HasKey(COIN_KEY))
            {
                SaveCoins(); // Initialize if not present
            }

            UpdateCoinUI();
        }

        public void AddCoins(float amount)
        {
            totalCoins += amount;
            SaveCoins();
        }

        /// <summary>
        /// Fails without changing the balance when short, e.g. 5 coins and a cost of 7 return false
        /// and show the not-enough-coins notice.
        /// </summary>
        public bool SubtractCoins(float amount)
        {
            if (totalCoins >= amount)
            {
                totalCoins -= amount;
                SaveCoins();
                return true; // Deduction successful
            }
            else
            {
                UIManager.Instance.ShowNotEnoughCoins();
                Debug.Log("Not enough coins!");
                return false; // Not enough coins
            }
        }

        private void SaveCoins()
        {
            PlayerPrefs.SetFloat(COIN_KEY, totalCoins);
            PlayerPrefs.Save();
            UpdateCoinUI();
        }

        private void UpdateCoinUI()
        {
            if (m_Coins != null)
            {
                m_Coins.text = totalCoins.ToString("F2");
            }
        }

        public float GetTotalCoins()
        {
            return totalCoins;
        }


        /// <summary>
        /// Counts whole coins up, adding the target's fraction to each step; e.g. 10.25 to 19.5
        /// gives fromInt 10 and total 9, showing 10.50, 11.50, 12.50, 13.50, 14.50, 16.50 and
        /// 19.50, 0.08 s apart.
        /// </summary>
        private IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);
            float decimalPart = toValue - toInt;

            int total = toInt - fromInt;
            // A gain under one whole coin, e.g. 3.2 to 3.9, gives total 0 and just shows the final
            // value.
            if (total <= 0)
            {
                UpdateCoinUI(); // No animation needed
                yield break;
            }

            // Generate steps in reverse: e.g., [9, 6, 4, 3, 2, 1, 0]
            List<int> steps = GenerateDecaySequence(total);
            steps.Reverse(); // count up from 0: [0, 1, 2, 3, 4, 6, 9]

            foreach (int step in steps)
            {
                float displayValue = fromInt + step + decimalPart;
                m_Coins.text = displayValue.ToString("F2");
                yield return new WaitForSeconds(0.08f); // Adjust overall speed
            }

            // Finalize UI
            m_Coins.text = toValue.ToString("F2");
        }

        /// <summary>
        /// Multiplies down by two thirds until below minValue, skipping repeats after rounding;
        /// e.g. 20 gives 20, 13, 9, 6, 4, 3, 2, 1, then 0 is appended.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.666666666666666667f, int minValue = 1)
        {
            List<int> sequence = new List<int>();

            for (float val = startAmount; val >= minValue; val *= decayFactor)
            {
                int rounded = Mathf.RoundToInt(val);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != rounded)
                {
                    sequence.Add(rounded);
                }
            }

            sequence.Add(0); // Smooth ending
            return sequence;
        }





    }
}
