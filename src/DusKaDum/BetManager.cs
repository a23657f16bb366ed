/*
 * Keeps the player's pending bets as BetData entries, each tying a BetAmount box to an amount, and
 * turns them into bet requests for ApiHandler. Boxes call AddBets as chips are placed, and the two
 * clear methods undo every entry through the box's BackBetAmount before emptying playerBets.
 * CheckPlayerPlacedBets sends the entries as draws, snapshots them with StoreRebet, then clears
 * them without refunds, so Rebet can later replay that snapshot. Instance is set in Awake, and a
 * second copy destroys itself.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


namespace DusKaDum
{
    public class BetManager : MonoBehaviour
    {
        /// <summary>
        /// Chip value that BetAmount adds to a box on each click; it starts at 10 through Awake.
        /// </summary>
        public float currentBetAmount;
        /// <summary>
        /// Usually one entry per box because AddBets merges, but Rebet and RebuildPreviousBets
        /// append without merging, so a box can have several entries and totals sum them all.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();
        /// <summary>
        /// Filled and then emptied inside CheckPlayerPlacedBets; AddPlayerPrevBet refills it with
        /// copies of the current entries.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();
        /// <summary>
        /// Copy of the last submitted bets, replaced by StoreRebet and replayed by Rebet.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();

        /// <summary>
        /// Last glowing button, kept so GlowBetButton can hide it when another is chosen.
        /// </summary>
        private GameObject previousBetButton;
        public GameObject currentBetButton;

        public static BetManager Instance { get; private set; }

        private void Awake()
        {
            // A duplicate returns before SetCurrentBet and GlowBetButton, so it changes neither
            // the chip value nor the glow.
            if (Instance == null) Instance = this;
            else
            {
                Destroy(gameObject);
                return;
            }

            // SetCurrentBet also plays the click sound, so SoundManager.Instance has to exist when
            // this Awake runs.
            SetCurrentBet(10);

            // currentBetButton must be assigned, because GlowBetButton calls SetActive on it
            // without a null check.
            GlowBetButton(currentBetButton);
        }
        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayButtonClickSound();
            currentBetAmount = value;
        }
        public void AddBets(BetAmount bet, float betAmount)
        {
            // Entries are matched by box reference, so two 10 chips on the same box give one entry
            // of 20.
            BetData existingBet = playerBets.Find(b => b.bet == bet);
            if (existingBet != null)
            {
                existingBet.amount += betAmount;
            }
            else
            {
                BetData newBet = new BetData
                {
                    bet = bet,
                    amount = betAmount
                };
                playerBets.Add(newBet);
            }
        }
        public void GlowBetButton(GameObject button)
        {
            // Skipping the hide when the same button is chosen again keeps it lit.
            if (previousBetButton != null && previousBetButton != button)
            {
                previousBetButton.SetActive(false);
            }
            button.SetActive(true);
            previousBetButton = button;
        }


        // Clear all bets 
        public void ClearAllBetAndReturnCoins()
        {
            // With addCoins true, BackBetAmount lowers the box by the entry amount and refunds it,
            // so each box returns to zero as its entries are undone.
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData currentBet = playerBets[i];
                currentBet.bet.BackBetAmount(currentBet.amount, true);
            }
            // The list is cleared once, after the loop that indexes it, not one entry at a time.
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData currentBet = playerBets[i];
                // No refund here: after submission the coins were already taken when the chips
                // were placed, so only the box totals are reset.
                currentBet.bet.BackBetAmount(currentBet.amount, false);
            }
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        //Rebet
        public void Rebet()
        {
            
        // The button is disabled before any check, so it stays off even when the rebet stops
        // early.
        UIManager.Instance.m_RebetButton.interactable = false;
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }

            float totalRebetAmount = 0;
            foreach (BetData bet in playerRebetsBets)
            {
                totalRebetAmount += bet.amount;
                // The box's current amount plus every snapshot entry for that box must stay within
                // the 10000 per-box limit. For example, a box holding 9500 with 600 in the
                // snapshot gives 10100, and the whole rebet stops before anything is applied.
                if (bet.bet.betAmount + playerRebetsBets.Where(b => b.bet == bet.bet).Sum(b => b.amount) > 10000)
                {
                    Debug.Log("Bet limit reached, cannot rebet!");
                    return;
                }
            }

            // The snapshot total is multiplied by the advance draw count, at least 1, as in
            // AddBet; a total of 300 over 3 draws needs 900 coins.
            if (PlayerData.Instance.GetTotalCoins() < totalRebetAmount * Mathf.Max(1, UIManager.Instance.advanceDrawTotal))
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Apply all previous bets
            foreach (BetData prevBet in playerRebetsBets)
            {
                // Copies are added without merging by box, so a box can end up with two entries.
                BetData newBet = new BetData
                {
                    bet = prevBet.bet,
                    amount = prevBet.amount
                };
                // The copy keeps the snapshot entry apart from the live list, which later clears
                // may empty.
                playerBets.Add(newBet);
                PlayerData.Instance.SubtractCoins(prevBet.amount);
                // The box is updated directly rather than through its AddBet, so no click sound or
                // box-limit check runs per entry.
                prevBet.bet.betAmount += prevBet.amount;
                prevBet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("Rebet successful!");
        }

        public void StoreRebet()
        {
            // Each entry is copied so the snapshot survives ClearPlayerBetsAndNoReturnCoins
            // emptying playerBets.
            playerRebetsBets.Clear();
            foreach (BetData bet in playerBets)
            {
                BetData prevBetData = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount
                };
                playerRebetsBets.Add(prevBetData);
            }
        }

        public void DoubleBet()
        {
            if (playerBets.Count == 0)
            {
                return;
            }

            // Store current bets
            List<BetData> currentBets = new List<BetData>();
            // The amounts are captured before doubling, so each entry is doubled once from its
            // earlier value even though AddBets changes entries in place.
            foreach (BetData bet in playerBets)
            {
                BetData currentBetData = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount
                };
                currentBets.Add(currentBetData);
            }

            // Apply each bet again (double it)
            foreach (BetData bet in currentBets)
            {
                // A negative amount with addCoins true raises the box and charges coins: a box at
                // 50 becomes 100 and the coins drop by 50. No coin or limit check runs here.
                bet.bet.BackBetAmount(-bet.amount, true);
                // This raises the matching playerBets entry by the same amount, so the list and
                // the box stay equal.
                AddBets(bet.bet, bet.amount);
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }


        /// <summary>
        /// Every entry is summed, including several entries for one box.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float totalBetAmount = 0;
            foreach (BetData bet in playerBets)
            {
                totalBetAmount += bet.amount;
            }
            return totalBetAmount;
        }
        public string TotalBetToString()
        {
            return GetTotalBetAmount().ToString();
        }

        /// <summary>
        /// isAdvanceDraw only chooses which ApiHandler call sends the same draw list.
        /// </summary>
        public void CheckPlayerPlacedBets(bool isAdvanceDraw)
        {
            playerPlacedBets.Clear();
            List<ApiHandler.SimpleDraw> parsedDraws = new List<ApiHandler.SimpleDraw>();
            float totalBetAmount = 0f;

            foreach (var placedBet in playerBets)
            {
                // Box names hold the draw number after a three-character prefix, so "Bet7" gives
                // 7, matching the "Bet" plus drawno lookup in RebuildPreviousBets. A name of
                // exactly three characters yields an empty string and is skipped; a shorter one
                // makes Substring throw.
                string drawNoName = placedBet.bet.name;
                if (!int.TryParse(drawNoName.Substring(3), out int parsedDrawNo))
                {
                    Debug.LogWarning("Invalid bet name format: " + drawNoName);
                    // A skipped entry is neither sent nor counted, yet it is still reset without a
                    // refund by the clear at the end.
                    continue;
                }

                BetData bet = new BetData
                {
                    bet = placedBet.bet,
                    amount = placedBet.amount
                };
                playerPlacedBets.Add(bet);

                // qty, drawtotal and label all carry the same bet amount.
                parsedDraws.Add(new ApiHandler.SimpleDraw
                {
                    drawno = parsedDrawNo,
                    qty = placedBet.amount,
                    drawtotal = placedBet.amount,
                    label = placedBet.amount.ToString()
                });
                totalBetAmount += placedBet.amount;
            }

            if (isAdvanceDraw)
            {
                // The total goes to the API as a string made from the float sum.
                ApiHandler.Instance.CreateAdvanceBet(totalBetAmount.ToString(), parsedDraws);
            }
            else
            {
                ApiHandler.Instance.CreateNormalBet(totalBetAmount.ToString(), parsedDraws);
            }

            // StoreRebet has to run before the clear because it copies from playerBets.
            StoreRebet();
            playerPlacedBets.Clear();

            // Clear bets without returning coins
            ClearPlayerBetsAndNoReturnCoins();
        }

        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();
            foreach (var placedBet in playerBets)
            {
                var bet = new BetData();
                bet.bet = placedBet.bet;
                bet.amount = placedBet.amount;
                playerPlacedBets.Add(bet);
            }
        }

        // Call this method when UI is ready and PlayerData is loaded
        public void RebuildPreviousBets(List<ApiHandler.PreviousBetData> previousBets)
        {
            // Pending bets are refunded and cleared first, so the rebuilt amounts replace them
            // rather than add to them.
            ClearAllBetAndReturnCoins();

            foreach (var betData in previousBets)
            {
                string drawNumber = betData.drawno;
                int drawQty = betData.sumDrawQty;

                // Find corresponding bet button
                foreach (Button btn in UIManager.Instance.m_BetableButtons)
                {
                    BetAmount betAmount = btn.GetComponent<BetAmount>();
                    // Boxes are found by the name "Bet" plus drawno; a draw with no matching
                    // button is dropped, and break stops at the first match.
                    if (betAmount != null && betAmount.name.Equals("Bet" + drawNumber))
                    {
                        // Create bet data entry
                        float currentBetValue = drawQty;

                        // Add to playerBets list
                        BetData betDataEntry = new BetData
                        {
                            bet = betAmount,
                            amount = currentBetValue
                        };
                        playerBets.Add(betDataEntry);

                        // sumDrawQty becomes the amount with no coins taken, unlike a normal
                        // placement.
                        betAmount.betAmount += currentBetValue;
                        betAmount.SetCurrentBetAmountOnChips();
                        break;
                    }
                }
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Only logs the value it receives.
        /// </summary>
        public void CheckWin(float winValue)
        {
            print("Checkiing Win Value: " + winValue.ToString());
        }

    }
    /// <summary>
    /// One box reference and its amount. Serializable lets Unity show these lists in the inspector.
    /// </summary>
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }
}
