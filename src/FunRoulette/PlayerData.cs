/*
 * Keeps the player's balance as a float in a single instance that survives scene loads, and
 * mirrors it to PlayerPrefs and a TextMeshPro label. SetPlayerBalance asks ApiHandler for the
 * server balance and replaces the local value with it. AddCoins and SubtractCoins change it
 * locally without a request. A rise can be shown as a count-up animation built from a decaying
 * step sequence.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
namespace FunRoulette
{
    public class PlayerData : MonoBehaviour
    {
        const string COIN_KEY = "PlayerCoins";
        public static PlayerData Instance { get; private set; }

        float totalCoins = 0f;
        public TextMeshProUGUI m_Coins;
        Coroutine coinAnimationCoroutine;

        private void Awake()
        {
            // A second copy destroys itself, so Instance keeps the first one and scene reloads do
            // not create duplicates.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject); // prevent duplicate instance
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        #region GET/SET COINS
        public void SetPlayerBalance(bool animate = false)
        {
            ApiHandler.Instance.GetUserBalance(balance =>
            {
                // Only an increase is animated; a drop or animate false writes the label at once.
                if (animate && balance > totalCoins)
                {
                    float oldBalance = totalCoins;
                    totalCoins = balance;
                    SaveCoins(); // persist coins
                    // Stops a running count-up so two coroutines never write the label together.
                    if (coinAnimationCoroutine != null) StopCoroutine(coinAnimationCoroutine);
                    coinAnimationCoroutine = StartCoroutine(AnimateCoinGain(oldBalance, totalCoins));
                }
                else
                {
                    totalCoins = balance;
                    SaveCoins(); // persist coins
                    UpdateCoinUI(); // update UI instantly if subtracting or animate is false
                }
                MonoBehaviour.print("Player Balance: "+ totalCoins);
            });
        }
        /// <summary>
        /// Writes the current totalCoins under the key if none is stored yet, then updates the
        /// label.
        /// </summary>
        void LoadCoins()
        {
            if (!PlayerPrefs.HasKey(COIN_KEY))
            {
                SaveCoins(); // save defaults if not saved before
            }
            UpdateCoinUI();
        }

        public void AddCoins(float amount)
        {
            totalCoins += amount;
            SaveCoins();
        }

        /// <summary>
        /// An amount exactly equal to the balance is allowed; when short, the balance is unchanged
        /// and false is returned.
        /// </summary>
        public bool SubtractCoins(float amount)
        {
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
        public float GetTotalCoins()
        {
            return totalCoins;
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
                m_Coins.text = totalCoins.ToString("F2"); // Shows 000.00 format
            }
        }
        #endregion

        #region ANIMATION

        /// <summary>
        /// From 100.00 to 112.50: fromInt 100, toInt 112, decimalPart 0.5, diff 12; the reversed
        /// sequence 0,1,2,4,5,8,12 shows 100.50 up to 112.50, one step every 0.08 seconds.
        /// </summary>
        IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);
            float decimalPart = toValue - toInt; // preserve decimal precision

            int diff = toInt - fromInt;
            // Covers gains within the same whole number, such as 100.2 to 100.8, which need no
            // steps.
            if (diff <= 0)
            {
                UpdateCoinUI();
                yield break;
            }

            var sequence = GenerateDecaySequence(diff);
            sequence.Reverse();

            foreach (int step in sequence)
            {
                float displayValue = fromInt + step + decimalPart;
                m_Coins.text = displayValue.ToString("F2");
                yield return new WaitForSeconds(0.08f);
            }

            m_Coins.text = toValue.ToString("F2"); // exact final value
        }
        /// <summary>
        /// For 12: 12, 8, 5.33→5, 3.56→4, 2.37→2, 1.58→2 skipped as a repeat, 1.05→1, then 0.70
        /// stops the loop and 0 is added.
        /// </summary>
        List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float current = startAmount;

            while (current >= minValue)
            {
                int roundedCurrent = Mathf.RoundToInt(current);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != roundedCurrent)
                {
                    sequence.Add(roundedCurrent);
                }
                current *= decayFactor;
            }

            sequence.Add(0); // end with 0
            return sequence;
        }
        #endregion
    }
}
