/*
 * Keeps the player's coin balance in one object that persists across scenes, saves it to
 * PlayerPrefs and shows it in a text label. SetPlayerBalance fetches the balance from ApiHandler
 * through a callback, and AddCoins and SubtractCoins change it locally. Each change passes through
 * SaveCoins, which writes the float and redraws the label. When a fetch raises the balance and
 * animation is requested, a coroutine counts the label up through a shrinking whole-number
 * sequence. Any direct redraw stops a running count-up.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace VALNEVAN
{
    public class PlayerData : MonoBehaviour
    {
        private const string COIN_KEY = "PlayerCoins"; // Key for storing coins in PlayerPrefs
        /// <summary>
        /// In-memory balance. The label and the saved PlayerPrefs value are both written from this
        /// field.
        /// </summary>
        private float totalCoins = 0;

        /// <summary>
        /// Assigned by the first instance to run Awake; later copies destroy themselves.
        /// </summary>
        public static PlayerData Instance { get; private set; }

        public TextMeshProUGUI m_Coins;

        /// <summary>
        /// Handle of the running count-up, or null when none runs. UpdateCoinUI clears it.
        /// </summary>
        private Coroutine coinAnimationCoroutine;


        private void Awake()
        {
            // The first instance is kept across scene loads, and any later duplicate removes its
            // whole GameObject.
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
        /// Sets the player's balance from API and optionally animates the coin gain.
        /// </summary>
        /// <param name="animate">Whether to animate the coin increase.</param>
        public void SetPlayerBalance(bool animate = false)
        {
            // The balance arrives later, in the callback, so totalCoins has not changed when this
            // method returns.
            ApiHandler.Instance.GetUserBalance(balance =>
            {
                // Only a rise is animated; an equal or lower balance is written and shown at once.
                if (animate && balance > totalCoins)
                {
                    float oldBalance = totalCoins;
                    totalCoins = balance;
                    // SaveCoins first shows the final value and stops any earlier count-up, so the
                    // null check below then finds nothing to stop. The new coroutine then
                    // overwrites the label, starting below the target.
                    SaveCoins();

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
            });
        }

        private void LoadCoins()
        {
            // Writes the current in-memory balance only when no key exists; it never reads a saved
            // value back.
            if (!PlayerPrefs.HasKey(COIN_KEY))
            {
                SaveCoins(); // Initialize if not already saved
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
            // An amount equal to the balance is allowed and leaves zero. On failure the balance is
            // untouched and the not-enough-coins pop-up is shown.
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
            // A plain redraw always cancels the count-up, so the label cannot be overwritten
            // afterwards by a stale animation step.
            if (coinAnimationCoroutine != null)
            {
                StopCoroutine(coinAnimationCoroutine);
                coinAnimationCoroutine = null;
            }
            if (m_Coins != null)
            {
                // Always two decimals, e.g. 25.3 shows as "25.30".
                m_Coins.text = totalCoins.ToString("F2");
            }
        }

        public float GetTotalCoins()
        {
            return totalCoins;
        }

        IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {

            // Example: from 10.5 to 25.34 gives fromInt 10, toInt 25, decimalPart about 0.34 and
            // amount 15.
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);
            float decimalPart = toValue - toInt;             // For example: 0.34

            // Generate the decaying whole-number sequence
            int amount = toInt - fromInt;
            if (amount <= 0)
            {
                // No decaying needed, just set to final
                UpdateCoinUI();
                yield break;
            }

            // For 15 this gives 15, 10, 7, 4, 3, 2, 1, 0, reversed to 0 … 15. The label then shows
            // 10.34, 11.34, 12.34, 13.34, 14.34, 17.34, 20.34, 25.34.
            List<int> decaySequence = GenerateDecaySequence(amount);
            decaySequence.Reverse(); // Now sequence goes from small to big

            foreach (var decayedValue in decaySequence)
            {
                // Final value = Start + (Whole number added) + Original Decimal part
                float displayValue = fromInt + decayedValue + decimalPart;
                m_Coins.text = displayValue.ToString("F2");
                // Eight steps at 0.08 s each take about 0.64 s in the example above.
                yield return new WaitForSeconds(0.08f);
            }

            // Finally, ensure the displayed total matches exactly
            m_Coins.text = toValue.ToString("F2");
        }

        List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float current = startAmount;

            // Multiplies by decayFactor until the value drops below minValue. A startAmount below
            // minValue yields only the trailing 0.
            while (current >= minValue)
            {
                int roundedValue = Mathf.RoundToInt(current);

                // Add only if it's different from last to avoid duplicate stepping
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != roundedValue)
                {
                    sequence.Add(roundedValue);
                }

                current *= decayFactor;
            }

            // Always add 0 at the end for full drain-out
            sequence.Add(0);

            return sequence;
        }
    }
}
