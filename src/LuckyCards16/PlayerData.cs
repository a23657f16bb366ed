/*
 * Keeps the player's coin balance as a single persistent instance and mirrors it to PlayerPrefs
 * and a TextMeshPro label. SetPlayerBalance pulls the balance from ApiHandler and either writes it
 * straight through or, for a rise, runs a count-up animation. AddCoins and SubtractCoins change it
 * locally. Every change goes through SaveCoins, which keeps totalCoins, the stored key and the
 * label in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LuckyCards16
{
    public class PlayerData : MonoBehaviour
    {
        public static PlayerData Instance { get; private set; }

        private const string COIN_KEY = "PlayerCoins";
        private float totalCoins;
        public TextMeshProUGUI m_Coins;
        private Coroutine coinAnimationCoroutine;

        private void Awake()
        {
            // Singleton logic
            if (Instance != null && Instance != this)
            {
                // Any later copy destroys itself and returns early, so the first instance stays in
                // Instance.
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void SetPlayerBalance(bool animate = false)
        {
            // The balance arrives in a callback, so totalCoins changes only once the request
            // answers. Only a rise with animate set starts the count-up; a drop or an equal value
            // is written straight through.
            ApiHandler.Instance.GetUserBalance(balance =>
            {
                if (animate && balance > totalCoins)
                {
                    float oldBalance = totalCoins;
                    totalCoins = balance;
                    SaveCoins();

                    // Stopping the running animation keeps two coroutines from writing the label
                    // at once.
                    if (coinAnimationCoroutine != null)
                        StopCoroutine(coinAnimationCoroutine);

                    coinAnimationCoroutine = StartCoroutine(AnimateCoinGain(oldBalance, totalCoins));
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
            // An amount equal to the balance is allowed and leaves zero. On refusal the balance is
            // left unchanged.
            if (totalCoins >= amount)
            {
                totalCoins -= amount;
                SaveCoins();
                return true;
            }
            UIManager.Instance.ShowNotEnoughCoins();
            Debug.Log("Not enough coins!");
            return false;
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
        private IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {
            // The count works on whole coins and carries the target's fraction. Example: going
            // from 10.75 to 15.50 gives a gain of 5 and the sequence 5,3,2,1,0, reversed to
            // 0,1,2,3,5 and shown as 10.50, 11.50, 12.50, 13.50, 15.50.
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);
            float decimalPart = toValue - toInt;
            int gainAmount = toInt - fromInt;

            // A rise of less than a whole coin, such as 10.2 to 10.9, has no whole step to count,
            // so the label just shows the new total.
            if (gainAmount <= 0)
            {
                UpdateCoinUI(); // No animation needed, just set to toValue
                yield break;
            }

            List<int> decaySequence = GenerateDecaySequence(gainAmount, 0.6666667f, 1);
            decaySequence.Reverse();

            // Update UI using the reversed sequence
            foreach (int value in decaySequence)
            {
                float updatedBalance = fromInt + value + decimalPart; // Preserve decimals
                m_Coins.text = updatedBalance.ToString("F2");
                yield return new WaitForSeconds(0.08f);
            }

            // Ensure final balance is set correctly
            m_Coins.text = toValue.ToString("F2");
        }
        /// <summary>
        /// Multiplies by decayFactor and rounds until the value drops under minValue, then appends
        /// 0, and adds adjacent equal roundings only once. Example: 10 gives 10,7,4,3,2,1,0,
        /// because 0.88 stops the loop.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f/3f, int minValue = 1)
        {
            List<int> sequence = new List<int>();

            float currentValue = startAmount;
            while (currentValue >= minValue)
            {
                int roundedValue = Mathf.RoundToInt(currentValue);

                if (sequence.Count == 0 || sequence[sequence.Count - 1] != roundedValue)
                {
                    sequence.Add(roundedValue);
                }

                currentValue *= decayFactor;
            }

            sequence.Add(0);

            return sequence;
        }
    }
}
