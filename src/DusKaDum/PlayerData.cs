/*
 * Keeps the coin balance as a float, persists it to PlayerPrefs and shows it in a label, with one
 * instance kept across scenes. Every change, whether from ApiHandler's balance callback, an
 * addition or a bet deduction, goes through SaveCoins to persist and redraw. A gain fetched with
 * animation on counts up in decaying steps in a coroutine that any later redraw stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;


namespace DusKaDum
{
    public class PlayerData : MonoBehaviour
    {        
        /// <summary>
        /// Set by the first instance to wake; later copies destroy their own object, so Instance
        /// keeps pointing at the first.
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
                Destroy(gameObject); // Ensure only one instance
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject); // Persist across scenes
        }

        /// <summary>
        /// Applies the balance inside ApiHandler's callback; only a rise with animate set is
        /// animated, while a drop, an equal value or animate false is redrawn at once.
        /// </summary>
        public void SetPlayerBalance(bool animate = false)
        {
            ApiHandler.Instance.GetUserBalance(balance =>
            {
                if (animate && balance > totalCoins)
                {
                    float previousCoins = totalCoins;
                    totalCoins = balance;
                    // SaveCoins draws the exact new total and stops any old animation before the
                    // new one restarts from the previous value.
                    SaveCoins(); // Save to PlayerPrefs after setting new balance

                    // Animate if coins are gained
                    if (coinAnimationCoroutine != null)
                    {
                        StopCoroutine(coinAnimationCoroutine);
                    }
                    coinAnimationCoroutine = StartCoroutine(AnimateCoinGain(previousCoins, totalCoins));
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

        /// <summary>
        /// The cost is amount times advanceDrawTotal when that is at least 1, otherwise amount:
        /// amount 10 with advanceDrawTotal 3 needs and deducts 30. With too few coins nothing
        /// changes and the not-enough notice shows.
        /// </summary>
        public bool SubtractCoins(float amount)
        {
            if (totalCoins >= (UIManager.Instance.advanceDrawTotal >= 1 ? amount * UIManager.Instance.advanceDrawTotal : amount))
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
            PlayerPrefs.Save();
            UpdateCoinUI();
        }

        /// <summary>
        /// Stops a running count-up first so it cannot overwrite the exact value; F2 shows two
        /// decimals, so 12.5 becomes 12.50.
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
                m_Coins.text = totalCoins.ToString("F2");
            }
        }

        // Optional: Get coin count
        public float GetTotalCoins() => totalCoins;

        /// <summary>
        /// From 100.00 to 110.50 the integer gap is 10, the steps run 0,1,2,3,4,7,10, and the label
        /// goes from 100.50 to 110.50 at 0.08 s per step; a gain only in the fraction skips the
        /// steps.
        /// </summary>
        private IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);
            float decimalPart = toValue - toInt;

            int diff = toInt - fromInt;
            if (diff <= 0)
            {
                UpdateCoinUI();
                yield break;
            }

            List<int> steps = GenerateDecaySequence(diff);
            steps.Reverse(); // To go from lower to higher

            foreach (int part in steps)
            {
                float currentAmount = fromInt + part+decimalPart;
                m_Coins.text = currentAmount.ToString("F2");
                yield return new WaitForSeconds(0.08f); // Optional visual delay
            }

            // Final precise value
            m_Coins.text = toValue.ToString("F2");
        }
        /// <summary>
        /// Scales by about two thirds while the value is at least minValue, skips a rounded value
        /// equal to the previous one, then appends 0, so 10 gives 10,7,4,3,2,1,0.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float current = startAmount;

            while (current >= minValue)
            {
                int value = Mathf.RoundToInt(current);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != value)
                {
                    sequence.Add(value);
                }
                current *= decayFactor;
            }

            sequence.Add(0); // Ensure final value is 0

            return sequence;
        }
    }
}
