/*
 * Keeps the player's coin balance in one instance that persists across scenes, saving it to
 * PlayerPrefs and to a TextMeshPro label on every change. SetPlayerBalance asks ApiHandler for the
 * balance and, with animate set and a higher value, counts the label up through AnimateCoinGain;
 * otherwise it shows the value at once. AddCoins and SubtractCoins adjust the balance locally, and
 * SubtractCoins refuses a deduction larger than the balance. GenerateDecaySequence builds the
 * shrinking gains that the count-up shows in reverse.
 */
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace LuckyCards12
{
    public class PlayerData : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key for the saved balance; PlayerData in HorseRace and Lucky12Fruit writes
        /// under the same key.
        /// </summary>
        private const string COIN_KEY = "PlayerCoins"; 
        private float totalCoins;
        public TextMeshProUGUI m_Coins;
        /// <summary>
        /// Held so that a new animated update can stop the count-up still running.
        /// </summary>
        Coroutine coinAnimationCoroutine;
        public static PlayerData Instance { get; private set; }

        /// <summary>
        /// The first instance to wake is kept and persists across scene loads; a later duplicate
        /// destroys its own GameObject.
        /// </summary>
        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(this.gameObject);
            }
            else
            {
                Instance = this;
                DontDestroyOnLoad(this.gameObject);
            }
        }


        public void SetPlayerBalance(bool animate = false)
        {
            ApiHandler.Instance.GetUserBalance((balance) =>
            {

                // A count-up runs only for a rise with animate set; a lower or equal balance, or
                // animate false, updates the label directly.
                if (animate && balance > totalCoins)
                {
                    float oldBalance = totalCoins;
                    totalCoins = balance;
                    // The new balance is saved before the count-up, and the coroutine's first step
                    // then rewrites the label within this same call.
                    SaveCoins();
                    if (coinAnimationCoroutine != null)
                    {
                        StopCoroutine(coinAnimationCoroutine);
                    }
                    coinAnimationCoroutine = StartCoroutine(AnimateCoinGain(oldBalance, totalCoins));
                }
                else
                {
                    totalCoins = balance;
                    SaveCoins();
                    UpdateCoinUI();
                }
                print( "Player Balance: " + totalCoins.ToString());               
            });
        }

        public void AddCoins(float amount)
        {
            totalCoins += amount;
            SaveCoins();
        }

        /// <summary>
        /// Deducts when the balance covers the amount, equal included. Otherwise the message shows
        /// and execution falls through to the final return false with the balance untouched.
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
            }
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

        /// <summary>
        /// Shows the old whole-coin value plus each gain step, with the new balance's fraction
        /// added, then the exact final value. E.g. 20.00 to 26.30: gain 6, steps 0,1,2,3,4,6, shown
        /// as 20.30 up to 26.30, 0.08 s apart.
        /// </summary>
        private IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);
            float decimalPart = toValue - toInt;

            int gainAmount = toInt - fromInt;

            // A gain of less than one whole coin gives 0 here, so the label only shows the stored
            // balance.
            if (gainAmount <= 0)
            {
                UpdateCoinUI();
                yield break;
            }

            List<int> decayingValues = GenerateDecaySequence(gainAmount);

            decayingValues.Reverse();

            foreach (int addedAmount in decayingValues)
            {
                float displayValue = fromInt + addedAmount + decimalPart;
                m_Coins.text = displayValue.ToString("F2");
                yield return new WaitForSeconds(0.08f);
            }

            m_Coins.text = toValue.ToString("F2");
        }

        /// <summary>
        /// Repeatedly multiplies by decayFactor until the value falls below minValue, keeping each
        /// new rounded value, then adds 0. For 6: 6, 4, 2.67→3, 1.78→2, 1.19→1, and 0.79 stops it,
        /// giving [6,4,3,2,1,0].
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2.0f / 3.0f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float current = startAmount;

            while (current >= minValue)
            {
                int rounded = Mathf.RoundToInt(current);
                // Consecutive values can round alike; for 8, 2.37 and 1.58 both round to 2 and
                // only the first is kept.
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != rounded)
                {
                    sequence.Add(rounded);
                }
                current *= decayFactor;
            }

            // The 0 becomes the first shown step after reversal, so the count starts from the old
            // whole value.
            sequence.Add(0);

            return sequence;
        }
    }
}
