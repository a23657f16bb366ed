/*
 * Keeps the player's coin balance in a singleton that survives scene loads, mirrors it to
 * PlayerPrefs and a TextMeshPro label, and refreshes it from ApiHandler's balance callback.
 * Changes to the total go through SaveCoins, which writes the preference and redraws the label; a
 * rise can instead be shown as a stepped count-up.
 */
using UnityEngine;
using TMPro;
using System;
using System.Collections.Generic;

namespace AlreRo {
    public class PlayerData : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance's Awake; later duplicates destroy their own GameObject, and
        /// the kept one persists across scene loads.
        /// </summary>
        public static PlayerData Instance { get; private set; }
        private const string COIN_KEY = "PlayerCoins";

        float totalCoins;
        public TextMeshProUGUI m_Coins;
        /// <summary>
        /// Tracks the running count-up so a newer balance can stop it before starting another.
        /// </summary>
        private Coroutine coinAnimationCoroutine;

        void Awake()
        {
            // Singleton pattern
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
        /// The balance arrives asynchronously in the callback. Only a rise with animate true is
        /// animated; a drop, no change or animate false is written and drawn at once. The total is
        /// stored before the animation starts, so GetTotalCoins already returns the final value
        /// while the label is still counting.
        /// </summary>
        public void SetPlayerBalance(bool animate = false)
        {
            ApiHandler.Instance.GetUserBalance((balance) =>
            {
                if (animate && balance > totalCoins)
                {
                    float from = totalCoins;
                    totalCoins = balance;
                    SaveCoins();

                    if (coinAnimationCoroutine != null)
                        StopCoroutine(coinAnimationCoroutine);

                    coinAnimationCoroutine = StartCoroutine(AnimateCoinGain(from, totalCoins));
                }
                else
                {
                    totalCoins = balance;
                    SaveCoins();
                    UpdateCoinUI();
                }

                print("Player Balance: " + totalCoins);
            });
        }

        /// <summary>
        /// If nothing is stored yet, writes the current in-memory total; it does not read the
        /// stored value back.
        /// </summary>
        void LoadCoins()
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

        /// <summary>
        /// Refuses rather than going negative: with 5.00 coins, SubtractCoins(7) returns false,
        /// leaves 5.00 and asks UIManager to show its not-enough-coins message.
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

        void SaveCoins()
        {
            PlayerPrefs.SetFloat(COIN_KEY, totalCoins);
            PlayerPrefs.Save();
            UpdateCoinUI();
        }

        void UpdateCoinUI()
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
        /// Counts the whole-coin part up in shrinking steps, keeping the target's fraction. From
        /// 10.5 to 25.75: gain 15, sequence 15,10,7,4,3,2,1,0 reversed, so the label shows 10.75,
        /// 11.75, 12.75, 13.75, 14.75, 17.75, 20.75, 25.75, 0.08 s apart, then the exact target.
        /// </summary>
        System.Collections.IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);
            float decimalPart = toValue - toInt; // Save paisa part

            int gain = toInt - fromInt;
            if (gain <= 0)
            {
                UpdateCoinUI();
                yield break;
            }

            // Create decaying sequence and reverse it for ascending steps
            List<int> decaySequence = GenerateDecaySequence(gain);
            decaySequence.Reverse(); // Now from start to end

            foreach (int step in decaySequence)
            {
                float interpolated = fromInt + step + decimalPart;
                m_Coins.text = interpolated.ToString("F2");
                yield return new WaitForSeconds(0.08f);
            }

            // Final clean update
            m_Coins.text = toValue.ToString("F2");
        }

        /// <summary>
        /// Multiplies by the factor until the value drops below minValue, keeping each rounded
        /// value that differs from the last, then appends 0. For 15: 15, 10, 6.67→7, 4.44→4,
        /// 2.96→3, 1.98→2, 1.32→1, then 0.88 stops the loop.
        /// </summary>
        List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3f, int minValue = 1)
        {
            List<int> sequence = new List<int>();

            for (float value = startAmount; value >= minValue; value *= decayFactor)
            {
                int rounded = Mathf.RoundToInt(value);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != rounded)
                    sequence.Add(rounded);
            }

            sequence.Add(0);
            return sequence;
        }
    }
}
