/*
 * Holds the player's coin balance in a singleton that lives across scenes, and mirrors it to
 * PlayerPrefs and to a label. A balance fetched through ApiHandler, or a local add or subtract,
 * always goes through SaveCoins. When SetPlayerBalance is asked to animate and the balance rose,
 * AnimateCoinGain then counts the label up along steps built by GenerateDecaySequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

namespace FunTripleChance
{
    public class PlayerData : MonoBehaviour
    {
        public static PlayerData Instance { get; private set; }
        /// <summary>
        /// GrandChance.PlayerData uses the same key, so the two write one shared stored entry.
        /// </summary>
        private const string COIN_KEY = "PlayerCoins"; // PlayerPrefs key

        private float totalCoins;
        public TextMeshProUGUI m_Coins;

        private Coroutine coinAnimationCoroutine;

        private void Awake()
        {
            // Singleton pattern with destroy
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                // Destroy takes effect at the end of the frame, so this return keeps the duplicate
                // from taking over Instance in the meantime.
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void SetPlayerBalance(bool animate = false)
        {
            ApiHandler.Instance.GetUserBalance((balance) =>
            {
                if (animate && balance > totalCoins)
                {
                    float oldValue = totalCoins;
                    totalCoins = balance;
                    SaveCoins();

                    // Stopping a running count-up keeps two coroutines from writing the label in
                    // turn. SaveCoins has already shown the final figure, but StartCoroutine runs
                    // the coroutine up to its first yield at once, so its first step replaces that
                    // figure within this same call.
                    if (coinAnimationCoroutine != null)
                        StopCoroutine(coinAnimationCoroutine);

                    coinAnimationCoroutine = StartCoroutine(AnimateCoinGain(oldValue, totalCoins));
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

        public void AddCoins(float amount)
        {
            totalCoins += amount;
            SaveCoins();
        }

        public bool SubtractCoins(float amount)
        {
            // An amount equal to the balance succeeds and leaves zero. On a shortfall the balance
            // is untouched and the not-enough-coins notice is shown.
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

        private void UpdateCoinUI()
        {
            if (m_Coins != null)
                m_Coins.text = totalCoins.ToString("F2");
        }

        public float GetTotalCoins()
        {
            return totalCoins;
        }

        private IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);
            // The fraction of the new balance is kept on every step. For 10.25 to 19.50, fromInt
            // is 10, toInt 19, decimalPart 0.5 and diff 9, and the label shows 10.50, 11.50,
            // 12.50, 13.50, 14.50, 16.50, 19.50.
            float decimalPart = toValue - toInt;

            int diff = toInt - fromInt;
            if (diff <= 0)
            {
                UpdateCoinUI();
                yield break;
            }

            List<int> sequence = GenerateDecaySequence(diff);
            sequence.Reverse();

            foreach (int val in sequence)
            {
                float displayValue = fromInt + val + decimalPart;
                m_Coins.text = displayValue.ToString("F2");
                yield return new WaitForSeconds(0.08f);
            }

            // Final value
            m_Coins.text = toValue.ToString("F2");
        }

        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            List<int> sequence = new List<int>();

            // Each pass keeps two thirds of the amount until it drops below minValue, and a
            // rounded value equal to the one before it is skipped. For 9 this gives 9, 6, 4, 3, 2,
            // 1, and then 0 is appended.
            for (float amount = startAmount; amount >= minValue; amount *= decayFactor)
            {
                int rounded = Mathf.RoundToInt(amount);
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
