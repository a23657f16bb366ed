/*
 * Keeps the player's current bets as a list of position/amount entries and runs the round actions
 * on them: adding chips, cancelling the last chip, doubling, clearing with or without refunds,
 * rebetting from a saved snapshot, and rebuilding bets from server data. CheckPlayerPlacedBets
 * turns the list into numbered draws for the bet request and snapshots it for Rebet. Coins change
 * through PlayerData and chip visuals through each BetAmount, so the amounts here and each
 * BetAmount.betAmount stay in step only by updating both.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
namespace PingPong1
{
    //This script is used to manage the bet
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }

    public class BetManager : MonoBehaviour
    {
        public static BetManager Instance { get; private set; }
        public List<BetData> playerBets = new List<BetData>(); // Store bets along with the clicked button
        public List<BetData> playerPlacedBets = new List<BetData>(); // Store bets along with the clicked button

        // Store bets for rebet functionality
        public List<BetData> playerRebetsBets = new List<BetData>(); 


        /// <summary>
        /// Cleared by every AddBets call, so one cancel is allowed after each new chip.
        /// </summary>
        private bool hasUsedCancelThisRound = false;
        /// <summary>
        /// The position and size of the most recent chip; CancelLastBet undoes only that chip while
        /// its entry still exists.
        /// </summary>
        private BetAmount lastAddedBet;
        private float lastAddedAmount;

        public float currentBetAmount = 0; // Store the current bet amount
        GameObject previousBetButton;
        public GameObject currentBetButton;

        /// <summary>
        /// Set-up also selects a 10 chip, which plays the click sound, so SoundManager.Instance
        /// must already exist. currentBetButton must be assigned, since ScaleBetButton scales it.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
                Instance = this;
            else
            {
                Destroy(gameObject);
                return;
            }
            SetCurrentBet(10f);
            ScaleBetButton(currentBetButton);
        }

        //Set bet clicked by user
        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayButtonClickSound();
            currentBetAmount = value;
        }

        //Store all bet done by player
        public void AddBets(BetAmount bet, float betAmount)
        {
            hasUsedCancelThisRound = false; // Reset for this round
            lastAddedBet = bet;
            lastAddedAmount = betAmount;

            // Check if this bet already exists
            BetData existingBet = playerBets.Find(b => b.bet == bet);

            // Chips on the same position merge into one entry; for example, 10 then 20 on one spot
            // leave a single entry of 30.
            if (existingBet != null)
            {
                // If exists, just add amount to existing one
                existingBet.amount += betAmount;
                return;
            }
            else
            {
                // If not exists, create new entry
                BetData newBet = new BetData
                {
                    bet = bet,
                    amount = betAmount
                };
                playerBets.Add(newBet);
            }
        }

        // This is to animate the bet button
        public void ScaleBetButton(GameObject button)
        {
            // The previous button shrinks back only when a different button is chosen; picking the
            // same one again just replays the grow tween.
            if (previousBetButton != null && previousBetButton != button)
            {
                //Reset the scle of the object to original
                previousBetButton.transform.DOScale(1f, 0.2f).SetEase(Ease.InBack);
            }

            // To animate the button
            button.transform.DOScale(1.1f, 0.5f).SetEase(Ease.OutBack);
            previousBetButton = button;
        }

        //Retrun coins back to player
        public void ClearAllBetAndReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData bet = playerBets[i];

                // Special positions have their bet removed without a refund.
                bool addCoin = !bet.bet.isSpecialBet; // skip return if it's  special

                bet.bet.BackBetAmount(bet.amount, addCoin);
            }
            playerBets.Clear();
            // With this cleared, a later CancelLastBet falls back to the last entry.
            lastAddedBet = null;
            UIManager.Instance.SetTotalBetPlacedValue();
        }


        /// <summary>
        /// Removes every bet and its chip with no refund. CheckPlayerPlacedBets calls this after
        /// submitting when the printer is enabled.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                // Assuming playerBets[i].bet is a reference to the original BetAmount component instance
                // Call BackBetAmount on the ORIGINAL BetAmount object
                playerBets[i].bet.BackBetAmount(playerBets[i].amount, false);
            }
            playerBets.Clear();
            lastAddedBet = null;
        }


        //Allow player to re bet throgh there previous bets
        public void Rebet()
        {
            // The rebet button is disabled first, even if the rebet is then refused below.
            UIManager.Instance.m_RebetButton.interactable = false;

            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }

            // Calculate the total cost
            float totalCost = 0;
            foreach (var prevBet in playerRebetsBets)
            {
                totalCost += prevBet.amount;
                // Checks the cap against the position's current bet plus every snapshot entry for
                // that position; for example, 4000 placed plus 1500 in the snapshot is refused.
                // One failing position stops the whole rebet before any coins are touched.
                if (prevBet.bet.betAmount + playerRebetsBets.Where(b => b.bet == prevBet.bet).Sum(b => b.amount) > 5000)
                {
                    Debug.Log("Bet limit reached, cannot rebet!");
                    return;
                }
            }

            // Check if player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalCost)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Snapshot entries are appended as new entries rather than merged as AddBets does, and
            // coins are taken only for non-special positions.
            foreach (var prevBet in playerRebetsBets)
            {
                BetData newBet = new BetData { bet = prevBet.bet, amount = prevBet.amount };
                playerBets.Add(newBet);

                if (!prevBet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(prevBet.amount);

                prevBet.bet.betAmount += prevBet.amount;
                prevBet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("Rebet successful!");
        } 

        /// <summary>
        /// Copies into new objects, so later changes to the live entries do not alter the copy.
        /// </summary>
        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();
            foreach (BetData bet in playerBets)
            {
                BetData newBet = new BetData();
                {
                    newBet.bet = bet.bet;
                    newBet.amount = bet.amount;
                }
                playerPlacedBets.Add(newBet);
            }

        }

        /// <summary>
        /// Snapshot for Rebet, copied into new objects so that clearing or changing playerBets
        /// leaves it intact.
        /// </summary>
        public void StoreRebet()
        {
            playerRebetsBets.Clear();
            foreach (BetData bet in playerBets)
            {
                BetData newBet = new BetData { bet = bet.bet, amount = bet.amount };
                playerRebetsBets.Add(newBet);
            }
        }

        public void DoubleBet()
        {
            if (playerBets.Count == 0) return;

            // Clone the current bets to avoid modifying the collection while iterating
            List<BetData> doubledBets = new List<BetData>();
            foreach (BetData bet in playerBets)
            {
                BetData doubledBet = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount
                };
                doubledBets.Add(doubledBet);
            }

            // Apply the doubled bets
            foreach (BetData doubleBet in doubledBets)
            {
                // The negative amount makes BackBetAmount add to the position and, for non-special
                // positions, take that many coins; AddBets then raises the entry by the same
                // amount. An entry of 20 becomes 40, with 20 more coins spent.
                doubleBet.bet.BackBetAmount(-doubleBet.amount, !doubleBet.bet.isSpecialBet);
                AddBets(doubleBet.bet, doubleBet.amount); // This will double the amount
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Sums only non-special entries.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float totalValue = 0;
            foreach (var bet in playerBets)
            {
                if (!bet.bet.isSpecialBet)
                    totalValue += bet.amount;
            }

            return totalValue;
        }

        public string TotalBetToString()
        {
            return GetTotalBetAmount().ToString();
        }

        /// <summary>
        /// Derives each draw number from the position's GameObject name, which must split on '_'
        /// into exactly two parts with a numeric second part. Leading zeros are trimmed, so
        /// "Bet_07" sends "7", while "Bet_00" trims to empty, fails to parse and is skipped like a
        /// malformed name. Skipped entries are also left out of the total.
        /// </summary>
        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();

            List<ApiHandler.SimpleDraw> sl = new();
            float totalBetAmount = 0;

            foreach (BetData bet in playerBets)
            {
                string numericPart = bet.bet.name;

                string[] split = numericPart.Split('_');
                if (split.Length != 2)
                {
                    Debug.LogWarning($"Invalid bet name format: {numericPart}");
                    continue;
                }

                if (!int.TryParse(split[1].TrimStart('0'), out int numberValue))
                {
                    Debug.LogWarning($"Invalid number in bet name: {numericPart}");
                    continue;
                }

                string stringValue = numberValue.ToString();

                BetData newBet = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount
                };
                playerPlacedBets.Add(newBet);

                sl.Add(new ApiHandler.SimpleDraw
                {
                    drawno = stringValue,
                    drawqty = bet.amount,
                    drawtotal = bet.amount,
                    label = bet.amount.ToString()
                });

                totalBetAmount += bet.amount; // Accumulate total bet amount
            }

            // After the request, the live bets are snapshotted for Rebet; playerPlacedBets is only
            // a scratch copy here and ends empty.
            ApiHandler.Instance.CreateBet(totalBetAmount.ToString(), sl);
            StoreRebet();
            playerPlacedBets.Clear();

            if (ApiHandler.Instance.isPrinterEnabled)
            {
                ClearPlayerBetsAndNoReturnCoins();
            }
        }

        public void CancelLastBet()
        {
            if (hasUsedCancelThisRound)
            {
                Debug.Log("Cancel already used this round!");
                return;
            }

            if (playerBets.Count == 0)
            {
                Debug.Log("No bets to cancel.");
                return;
            }

            // Get the last chip added, or the last entry whole when no chip was added since a clear
            BetData lastBet = playerBets.Find(b => b.bet == lastAddedBet) ?? playerBets[playerBets.Count - 1];
            float cancelAmount = lastBet.bet == lastAddedBet ? lastAddedAmount : lastBet.amount;

            // Refund to the correct base bet component
            lastBet.bet.BackBetAmount(cancelAmount, !lastBet.bet.isSpecialBet);

            // Take it off playerBets, dropping the entry once nothing is left
            lastBet.amount -= cancelAmount;
            if (lastBet.amount <= 0)
                playerBets.Remove(lastBet);

            // Update UI or total
            UIManager.Instance.SetTotalBetPlacedValue();

            hasUsedCancelThisRound = true;
            Debug.Log($"Cancelled last bet on: {lastBet.bet.name}");
        }

        /// <summary>
        /// Refunds and clears the current bets. For each previous item, it then puts sumDrawQty on
        /// the first non-special button whose name ends with "_" plus drawno, without taking any
        /// coins. Padded names such as "_07" do not match drawno "7", and items with no matching
        /// button are dropped silently. Entries are appended, not merged.
        /// </summary>
        public void RebuildPreviousBets(List<ApiHandler.PreviousBetData> previousBets)
        {
            ClearAllBetAndReturnCoins();

            foreach (var betData in previousBets)
            {
                string drawno = betData.drawno;
                int qty = betData.sumDrawQty;

                foreach (var betable in UIManager.Instance.m_BetableButtons)
                {
                    BetAmount betAmount = betable.GetComponent<BetAmount>();
                    if (betAmount == null || betAmount.isSpecialBet)
                        continue;

                    if (betAmount.name.EndsWith("_" + drawno))
                    {
                        float betValue = qty;
                        BetData newBet = new BetData()
                        {
                            bet = betAmount,
                            amount = betValue
                        };

                        playerBets.Add(newBet);
                        betAmount.betAmount += betValue;
                        betAmount.SetCurrentBetAmountOnChips();

                        break;
                    }
                }
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }
    }
}
