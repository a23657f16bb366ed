using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace  Lucky12Fruit
{
    /// <summary>
    /// Singleton that owns the live bet list, the copies kept for rebet and sending, and the preset
    /// groups that the "All" buttons spread chips over.
    /// </summary>
    public class BetManager : MonoBehaviour
    {
        /// <summary>
        /// Live bets on the table, at most one entry per BetAmount when added through AddBets or
        /// the group buttons; Rebet and RebuildPreviousBets append without merging.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();
        /// <summary>
        /// Scratch list filled while sending bets; CheckPlayerPlacedBets clears it again before it
        /// returns.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();
        /// <summary>
        /// Snapshot of the last sent bets, taken by StoreRebet and replayed 1:1 by Rebet.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();

        /// <summary>
        /// Chip value used by the group buttons; Awake sets it to 10.
        /// </summary>
        public float currentBetAmount;
        GameObject previousBetButton;
        public GameObject currentBetButton;

        /// <summary>
        /// Each list holds the number bets one group button covers; only the bet field of each
        /// entry is read, its amount is ignored.
        /// </summary>
        [Header("All Special Bets")]
        public List<BetData> allBottom1 = new List<BetData>();
        public List<BetData> allBottom2 = new List<BetData>();
        public List<BetData> allBottom3 = new List<BetData>();
        public List<BetData> allBottom4 = new List<BetData>();
        [Space]
        public List<BetData> allLeft1 = new List<BetData>();
        public List<BetData> allLeft2 = new List<BetData>();
        public List<BetData> allLeft3 = new List<BetData>();
        public List<BetData> allLeft4 = new List<BetData>();
        [Space]
        public List<BetData> allRed = new List<BetData>();
        public List<BetData> allBlack = new List<BetData>();
        public List<BetData> allOdd = new List<BetData>();
        public List<BetData> allEven = new List<BetData>();

        public static BetManager Instance { get; private set; }


        /// <summary>
        /// A second instance destroys itself and returns early, so it never changes the chip value
        /// or button scale.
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

            SetCurrentBet(10);

            ScaleBetButton(currentBetButton);
        }


        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayButtonClickSound();

            currentBetAmount = value;
        }


        /// <summary>
        /// Merges into an existing entry for the same BetAmount, so repeated chips on one number
        /// stay a single entry; coins and chip UI are left to the caller.
        /// </summary>
        public void AddBets(BetAmount bet, float betAmount)
        {
            BetData exisitingBet = playerBets.Find(b => b.bet == bet);

            if (exisitingBet != null)
            {
                exisitingBet.amount += betAmount;
            }
            else
            {
                BetData newBet = new BetData { bet = bet, amount = betAmount };
                playerBets.Add(newBet);
            }

        }


        /// <summary>
        /// Shrinks the previously highlighted button back to 1 before enlarging the new one;
        /// clicking the same button again only replays the grow tween.
        /// </summary>
        public void ScaleBetButton(GameObject button)
        {
            if (previousBetButton != null && previousBetButton != button)
            {
                previousBetButton.transform.DOScale(1, 0.2f).SetEase(Ease.InBack);
            }

            button.transform.DOScale(1.1f, 0.5f).SetEase(Ease.OutBack);

            previousBetButton = button;
        }


        /// <summary>
        /// Refunds coins only for non-special bets, matching the places that charge coins only for
        /// non-special bets.
        /// </summary>
        public void ClearAllBetAndReturnCoins()
        {
            for (int i = 0; i < this.playerBets.Count; i++)
            {
                BetData bet = this.playerBets[i];
                bool shouldBackCoins = !bet.bet.isSpecialBet;
                bet.bet.BackBetAmount(bet.amount, shouldBackCoins);
            }

            this.playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }


        /// <summary>
        /// Clears chips from the table without refunding, used once bets have been sent and
        /// printed.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            for (int i = 0; i < this.playerBets.Count; i++)
            {
                BetData bet = this.playerBets[i];
                bet.bet.BackBetAmount(bet.amount, false);
            }

            this.playerBets.Clear();
        }

        
        /// <summary>
        /// The rebet button is disabled before the checks, so it stays disabled even when there is
        /// nothing to rebet or coins are short.
        /// </summary>
        public void Rebet()
        {
            UIManager.Instance.m_RebetButton.interactable = false;
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }

            // Calculate total bet amount from previous rebet list
            float totalRebetAmount = 0;
            // Special bets count toward this total even though no coins are taken for them, so the
            // check can be stricter than the actual charge.
            foreach (BetData rebet in playerRebetsBets)
            {
                totalRebetAmount += rebet.amount;
                if (rebet.bet.betAmount + playerRebetsBets.Where(b => b.bet == rebet.bet).Sum(b => b.amount) > 10000)
                {
                    Debug.Log("Bet limit reached, cannot rebet!");
                    return;
                }
            }

            // Check if player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalRebetAmount)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Deduct coins and re-add exactly rebetted amounts
            foreach (BetData rebet in playerRebetsBets)
            {
                // Appended rather than merged, so rebetting onto a number that already holds chips
                // gives it two entries in playerBets.
                BetData newBet = new BetData
                {
                    bet = rebet.bet,
                    amount = rebet.amount  // 1:1 rebet, no doubling
                };
                playerBets.Add(newBet);

                // Only subtract coins for non-special bets
                if (!rebet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(rebet.amount);
                }

                // Update the bet UI display
                rebet.bet.betAmount += rebet.amount;
                rebet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("Rebet successful!");
        }


        public void AddPlayerPrevBet()
        {
            this.playerPlacedBets.Clear();
            foreach (BetData bet in playerBets)
            {
                BetData newBet = new BetData();
                newBet.bet = bet.bet;
                newBet.amount = bet.amount;

                this.playerPlacedBets.Add(newBet);
            }

        }


        /// <summary>
        /// Copies entries rather than references so later changes to playerBets amounts do not
        /// alter the stored rebet.
        /// </summary>
        public void StoreRebet()
        {
            this.playerRebetsBets.Clear();

            foreach (BetData bet in playerBets)
            {
                BetData newRebet = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount
                };
                this.playerRebetsBets.Add(newRebet);
            }
        }


        /// <summary>
        /// Doubling adds the current amount again, e.g. a bet of 20 becomes 40; the clone keeps
        /// AddBets from changing amounts while they are still being read.
        /// </summary>
        public void DoubleBet()
        {
            if (playerBets.Count == 0) 
                return;

            // Create a temporary list to store bets for doubling
            List<BetData> betsToDouble = new List<BetData>();

            // Clone the existing bets
            foreach (BetData bet in playerBets)
            {
                BetData clonedBet = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount
                };
                betsToDouble.Add(clonedBet);
            }

            // Apply the bets to both playerBets and UI
            foreach (var doubledBet in betsToDouble)
            {
                // Apply the bet via BackBetAmount to update UI and avoid duplicate logic
                doubledBet.bet.BackBetAmount(-doubledBet.amount, !doubledBet.bet.isSpecialBet);

                // Add new bet (or update if it already exists)
                AddBets(doubledBet.bet, doubledBet.amount);
            }

            // Update the UI if needed
            UIManager.Instance.SetTotalBetPlacedValue();
        }


        /// <summary>
        /// Special bets are left out, so the total matches the coins actually charged.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float betAmount = 0;
            foreach (BetData bet in playerBets)
            {
                if (!bet.bet.isSpecialBet)
                    betAmount += bet.amount;
            }

            return betAmount;
        }


        public string TotalBetToString()
        {
            return GetTotalBetAmount().ToString();
        }

        /// <summary>
        /// Sends the non-special number bets to the server, saves them for rebet, and clears the
        /// table only when printing is enabled.
        /// </summary>
        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();

            var simpleDrawData = new List<ApiHandler.SimpleDraw>();

            // Known special bet names that should NOT be shown as draw numbers
            var specialBetNames = new HashSet<string>
            {
                "AllAceBet",
                "AllHeartBet",
                "AllSpadeBet",
                "AllDiamondBet",
                "AllClubsBet",
                "AllJacksBet",
                "AllQueensBet",
                "AllKingsBet"
            };

            // Only the bets that pass both filters are summed, so the sent total equals the sum of
            // the drawtotal values.
            float totalAmount = 0f;

            foreach (var playerBet in playerBets)
            {
                string betName = playerBet.bet.name;

                // Skip special bets
                if (specialBetNames.Contains(betName))
                    continue;

                // Extract draw no from the name: PlayerNumberBet_18 => "18"
                string[] nameParts = betName.Split('_');
                // Names must be exactly "Prefix_Number"; a name with no underscore or with more
                // than one is logged and not sent.
                if (nameParts.Length != 2)
                {
                    Debug.LogWarning("Invalid bet name format: " + betName);
                    continue;
                }

                string drawNo = nameParts[1]; // Example: "18", "1", "27"

                // Store bet
                var newBet = new BetData
                {
                    bet = playerBet.bet,
                    amount = playerBet.amount
                };
                playerPlacedBets.Add(newBet);

                // The whole chip amount goes into drawqty and drawtotal, e.g. 30 on number 5 sends
                // drawno "5", drawqty 30, drawtotal 30.
                simpleDrawData.Add(new ApiHandler.SimpleDraw
                {
                    drawno = drawNo,
                    drawqty = playerBet.amount,
                    drawtotal = playerBet.amount,
                    label = playerBet.amount.ToString()
                });

                totalAmount += playerBet.amount;
            }

            // Send to API
            ApiHandler.Instance.CreateBet(totalAmount.ToString(), simpleDrawData);

            // Store rebet
            StoreRebet();
            playerPlacedBets.Clear();

            if (ApiHandler.Instance.isPrinterEnabled)
                ClearPlayerBetsAndNoReturnCoins();
        }


        /// <summary>
        /// Replaces the table with bets returned by the server, refunding whatever was already
        /// placed.
        /// </summary>
        public void RebuildPreviousBets(List<ApiHandler.PreviousBetData> previousBets)
        {
            // Step 1: Clear current bets and reset UI
            ClearAllBetAndReturnCoins();

            // Step 2: Rebuild bets
            foreach (var bet in previousBets)
            {
                string drawno = bet.drawno;
                int drawQty = bet.sumDrawQty;

                // Matching only on the "_" + drawno suffix picks the first non-special button
                // whose name ends that way; the break stops a second match.
                foreach (var button in UIManager.Instance.m_BetableButtons)
                {
                    var betAmountComponent = button.GetComponent<BetAmount>();
                    if (betAmountComponent != null && !betAmountComponent.isSpecialBet && betAmountComponent.name.EndsWith("_" + drawno))
                    {
                        // The summed draw quantity becomes the chip amount here, and no coins are
                        // taken for restored bets.
                        float betValue = drawQty;

                        BetData newBet = new BetData()
                        {
                            bet = betAmountComponent,
                            amount = betValue
                        };

                        playerBets.Add(newBet);
                        betAmountComponent.betAmount += betValue;
                        betAmountComponent.SetCurrentBetAmountOnChips();
                        break;
                    }
                }
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }

        public void CheckWin(float winValue)
        {
            print("Checkiing Win Value: " + winValue);
        }


        // All Hearts Bet Button
        public void AllHeartButtonsClicked()
        {
            // Check if there are any hearts bets to place
            if (allBottom1.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // Calculate the total required coins for this bet
            float totalHeartsBetAmount = allBottom1.Count * currentBetAmount;

            // Ensure the player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalHeartsBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Place bets on all Heart numbers
            foreach (BetData bet in allBottom1)
            {
                // Find existing bet or add a new one
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Adjust this multiplier as needed
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount // Adjust multiplier if necessary
                    };
                    playerBets.Add(newBet);
                }

                // Subtract the bet amount from player's total coins (if needed)
                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }

                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }


        // All Spades Bet Button
        public void AllSpadesButtonsClicked()
        {
            // Check if there are any hearts bets to place
            if (allBottom4.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // Calculate the total required coins for this bet
            float totalSpadesBetAmount = allBottom4.Count * currentBetAmount;

            // Ensure the player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalSpadesBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Place bets on all Heart numbers
            foreach (BetData bet in allBottom4)
            {
                // Find existing bet or add a new one
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Adjust this multiplier as needed
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount // Adjust multiplier if necessary
                    };
                    playerBets.Add(newBet);
                }

                // Subtract the bet amount from player's total coins (if needed)
                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }

                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }


        // All Diamonds Bet Button
        public void AllDiamondsButtonsClicked()
        {
            // Check if there are any hearts bets to place
            if (allBottom3.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // Calculate the total required coins for this bet
            float totalDiamondBetAmount = allBottom3.Count * currentBetAmount;

            // Ensure the player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalDiamondBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Place bets on all Heart numbers
            foreach (BetData bet in allBottom3)
            {
                // Find existing bet or add a new one
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Adjust this multiplier as needed
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount // Adjust multiplier if necessary
                    };
                    playerBets.Add(newBet);
                }

                // Subtract the bet amount from player's total coins (if needed)
                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }

                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }


        // All Clubs Bet Button
        public void AllClubsButtonsClicked()
        {
            // Check if there are any hearts bets to place
            if (allBottom2.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // Calculate the total required coins for this bet
            float totalClubBetAmount = allBottom2.Count * currentBetAmount;

            // Ensure the player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalClubBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Place bets on all Heart numbers
            foreach (BetData bet in allBottom2)
            {
                // Find existing bet or add a new one
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Adjust this multiplier as needed
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount // Adjust multiplier if necessary
                    };
                    playerBets.Add(newBet);
                }

                // Subtract the bet amount from player's total coins (if needed)
                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }

                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }


        // All Jacks Bet Button
        public void AllJacksButtonsClicked()
        {
            // Check if there are any hearts bets to place
            if (allLeft1.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // Calculate the total required coins for this bet
            float totalJackBetAmount = allLeft1.Count * currentBetAmount;

            // Ensure the player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalJackBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Place bets on all Heart numbers
            foreach (BetData bet in allLeft1)
            {
                // Find existing bet or add a new one
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Adjust this multiplier as needed
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount // Adjust multiplier if necessary
                    };
                    playerBets.Add(newBet);
                }

                // Subtract the bet amount from player's total coins (if needed)
                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }

                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }


        // All Queens Bet Button
        public void AllQueensButtonsClicked()
        {
            // Check if there are any hearts bets to place
            if (allLeft2.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // Calculate the total required coins for this bet
            float totalQueenBetAmount = allLeft2.Count * currentBetAmount;

            // Ensure the player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalQueenBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Place bets on all Heart numbers
            foreach (BetData bet in allLeft2)
            {
                // Find existing bet or add a new one
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Adjust this multiplier as needed
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount // Adjust multiplier if necessary
                    };
                    playerBets.Add(newBet);
                }

                // Subtract the bet amount from player's total coins (if needed)
                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }

                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }


        // All Kings Bet Button
        public void AllKingsButtonsClicked()
        {
            // Check if there are any hearts bets to place
            if (allLeft3.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // Calculate the total required coins for this bet
            float totalKingBetAmount = allLeft3.Count * currentBetAmount;

            // Ensure the player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalKingBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Place bets on all Heart numbers
            foreach (BetData bet in allLeft3)
            {
                // Find existing bet or add a new one
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Adjust this multiplier as needed
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount // Adjust multiplier if necessary
                    };
                    playerBets.Add(newBet);
                }

                // Subtract the bet amount from player's total coins (if needed)
                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }

                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }


        // All Aces Bet Button
        public void AllAcesButtonsClicked()
        {
            // Check if there are any hearts bets to place
            if (allLeft4.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // Calculate the total required coins for this bet
            float totalAceBetAmount = allLeft4.Count * currentBetAmount;

            // Ensure the player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalAceBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Place bets on all Heart numbers
            foreach (BetData bet in allLeft4)
            {
                // Find existing bet or add a new one
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Adjust this multiplier as needed
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount // Adjust multiplier if necessary
                    };
                    playerBets.Add(newBet);
                }

                // Subtract the bet amount from player's total coins (if needed)
                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }

                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
        }


        // All Red Bet Button
        public void AllRedButtonsClicked()
        {
            // Check if there are any hearts bets to place
            if (allRed.Count == 0)
            {
                Debug.LogWarning("No previous All Red bets found!");
                return;
            }

            // Calculate the total required coins for this bet
            float totalRedBetAmount = allRed.Count * currentBetAmount;

            // Ensure the player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalRedBetAmount)
            {
                Debug.Log("Not enough coins to place All Red bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Place bets on all Heart numbers
            foreach (BetData bet in allRed)
            {
                // Find existing bet or add a new one
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Adjust this multiplier as needed
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount // Adjust multiplier if necessary
                    };
                    playerBets.Add(newBet);
                }

                // Subtract the bet amount from player's total coins (if needed)
                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }

                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Red bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }


        // All Black Bet Button
        public void AllBlackButtonClicked()
        {
            // Check if there are any hearts bets to place
            if (allBlack.Count == 0)
            {
                Debug.LogWarning("No previous All Black bets found!");
                return;
            }

            // Calculate the total required coins for this bet
            float totalBlackBetAmount = allBlack.Count * currentBetAmount;

            // Ensure the player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalBlackBetAmount)
            {
                Debug.Log("Not enough coins to place All Black bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Place bets on all Heart numbers
            foreach (BetData bet in allBlack)
            {
                // Find existing bet or add a new one
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Adjust this multiplier as needed
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount // Adjust multiplier if necessary
                    };
                    playerBets.Add(newBet);
                }

                // Subtract the bet amount from player's total coins (if needed)
                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }

                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Black bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }


        // All Odd Bet Button
        public void AllOddButtonClicked()
        {
            // Check if there are any hearts bets to place
            if (allOdd.Count == 0)
            {
                Debug.LogWarning("No previous All Odd bets found!");
                return;
            }

            // Calculate the total required coins for this bet
            float totalOddBetAmount = allOdd.Count * currentBetAmount;

            // Ensure the player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalOddBetAmount)
            {
                Debug.Log("Not enough coins to place All Odd bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Place bets on all Heart numbers
            foreach (BetData bet in allOdd)
            {
                // Find existing bet or add a new one
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Adjust this multiplier as needed
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount // Adjust multiplier if necessary
                    };
                    playerBets.Add(newBet);
                }

                // Subtract the bet amount from player's total coins (if needed)
                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }

                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Odd bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }


        // All Even Bet Button
        public void AllEvenButtonClicked()
        {
            // Check if there are any hearts bets to place
            if (allEven.Count == 0)
            {
                Debug.LogWarning("No previous All Even bets found!");
                return;
            }

            // Calculate the total required coins for this bet
            float totalEvenBetAmount = allEven.Count * currentBetAmount;

            // Ensure the player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalEvenBetAmount)
            {
                Debug.Log("Not enough coins to place All Even bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Place bets on all Heart numbers
            foreach (BetData bet in allEven)
            {
                // Find existing bet or add a new one
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Adjust this multiplier as needed
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount // Adjust multiplier if necessary
                    };
                    playerBets.Add(newBet);
                }

                // Subtract the bet amount from player's total coins (if needed)
                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }

                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Even bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
    }


    /// <summary>
    /// One bet entry: the table spot and the chip amount placed on it.
    /// </summary>
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }
}
