/*
 * Keeps the player's coin balance as a singleton that persists across scenes. A balance fetched
 * through ApiHandler replaces the local value, which is saved to PlayerPrefs and shown in m_Coins
 * with two decimals. Local adds and bet deductions change the same value and save it at once. An
 * animated refresh that raises the balance counts the label up in steps that widen toward the
 * target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace BraleTra
{
    public class PlayerData : MonoBehaviour
    {
        public static PlayerData Instance { get; private set; }
        private const string COIN_KEY = "PlayerCoins";
        private float totalCoins = 0; // Initial coins or default amount
        public TextMeshProUGUI m_Coins;
        private Coroutine coinAnimationCoroutine;

        void Awake()
        {
            // A second copy destroys its whole GameObject and leaves Instance pointing at the
            // first.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject); // Destroy duplicates
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject); // Persist across scenes
        }

        /// <summary>
        /// Only an animated call that receives a higher balance counts up; a lower or equal
        /// balance, or animate false, sets the text at once.
        /// </summary>
        public void SetPlayerBalance(bool animate = false)
        {
            ApiHandler.Instance.GetUserBalance((balance) =>
            {
                if (animate && balance > totalCoins)
                {
                    float fromValue = totalCoins;
                    totalCoins = balance;
                    // SaveCoins redraws the final value and stops any running animation, so it
                    // must come before StartCoroutine or it would cancel the new count-up.
                    SaveCoins(); // Save new balance

                    if (coinAnimationCoroutine != null)
                        StopCoroutine(coinAnimationCoroutine);

                    coinAnimationCoroutine = StartCoroutine(AnimateCoinGain(fromValue, totalCoins));
                }
                else
                {
                    totalCoins = balance;
                    SaveCoins(); // Save new balance
                    UpdateCoinUI();
                }
            });
        }

        private void LoadCoins()
        {
            if (!PlayerPrefs.HasKey(COIN_KEY))
            {
                SaveCoins();
            }
            UpdateCoinUI();
        }

        public void AddCoins(float amount)
        {
            totalCoins += amount;
            SaveCoins();
        }

        public bool SubtractCoins(float amount)
        {
            // With advanceDrawTotal 3 and amount 10, the check needs 30 and deducts 30; with
            // advanceDrawTotal 0 it needs and deducts 10. On a shortfall the balance is unchanged
            // and the not-enough-coins notice is shown.
            if (totalCoins >= amount * (UIManager.Instance.advanceDrawTotal >= 1 ? UIManager.Instance.advanceDrawTotal : 1))
            {
                if (UIManager.Instance.advanceDrawTotal >= 1)
                {
                    totalCoins -= amount * UIManager.Instance.advanceDrawTotal;
                    SaveCoins();
                    return true;
                }
                else
                {
                    totalCoins -= amount;
                    SaveCoins();
                    return true;
                }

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
            PlayerPrefs.Save(); // Immediately save changes
            UpdateCoinUI();
        }

        /// <summary>
        /// Stopping the animation first keeps a later count-up frame from overwriting the exact
        /// value written here.
        /// </summary>
        private void UpdateCoinUI()
        {
            if (coinAnimationCoroutine != null)
            {
                StopCoroutine(coinAnimationCoroutine);
                coinAnimationCoroutine = null;
            }
            if (m_Coins != null)
            {
                m_Coins.text = totalCoins.ToString("F2"); // 2 decimal places
            }
        }

        public float GetTotalCoins()
        {
            return totalCoins;
        }



        /// <summary>
        /// Example from 100.00 to 110.50: the integer parts give 10 steps, the decay sequence
        /// reversed is 0, 1, 2, 3, 4, 7, 10, so the label shows 100.50, 101.50, 102.50, 103.50,
        /// 104.50, 107.50 and 110.50, 0.08 seconds apart.
        /// </summary>
        private IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);

            // Get decimal part to preserve, e.g. 0.05 for 0-4 paise
            float decimalPart = toValue - toInt;

            // Equal integer parts, as in 100.20 to 100.80, give zero steps, and the text jumps
            // straight to the new value.
            int steps = toInt - fromInt;
            if (steps <= 0)
            {
                UpdateCoinUI();
                yield break;
            }

            // Use the decay sequence for integer counting
            List<int> decaySequence = GenerateDecaySequence(steps, decayFactor: 2f / 3f, minValue: 1);
            decaySequence.Reverse();

            foreach (var delta in decaySequence)
            {
                float currentValue = fromInt + delta + decimalPart;
                m_Coins.text = currentValue.ToString("F2");
                yield return new WaitForSeconds(0.08f); // small delay for smooth animation
            }

            // Ensure the final value matches exactly (with decimal part)
            m_Coins.text = toValue.ToString("F2");
        }



        /// <summary>
        /// Each value is rounded and consecutive duplicates are dropped, so startAmount 10 gives
        /// 10, 7, 4, 3, 2, 1, 0. The loop ends only because decayFactor is below 1.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float value = startAmount;

            while (value >= minValue)
            {
                int roundedValue = Mathf.RoundToInt(value);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != roundedValue)
                {
                    sequence.Add(roundedValue);
                }
                value *= decayFactor;
            }

            sequence.Add(0); // final zero
            return sequence;
        }
    }
}
