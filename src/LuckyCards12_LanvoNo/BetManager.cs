/*
 * Holds the round's stakes and coin movements for the board. Each placement is recorded in
 * playerBets as a BetData that pairs a spot with an amount, and the spot's own betAmount and chip
 * are updated alongside it. Clear, double, rebet, rebuild and the eight group methods all edit
 * both. CheckPlayerPlacedBets turns the non-special entries into draw records for
 * ApiHandler.CreateBet and copies playerBets into playerRebetsBets, which Rebet later replays.
 * Instance is a scene singleton; coins go through PlayerData.Instance and totals through
 * UIManager.Instance.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace LuckyCards12_LanvoNo
{
    public class BetManager : MonoBehaviour
    {
        public static BetManager Instance { get; private set; }
        /// <summary>
        /// Stake added per click. It is set by SetCurrentBet and starts at 5 in Awake.
        /// </summary>
        public float currentBetAmount;

        /// <summary>
        /// Live stakes for this round. AddBets and the group methods merge into a spot's first
        /// entry, but Rebet appends, so a spot can hold several entries.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();
        public List<BetData> playerPlacedBets = new List<BetData>();
        /// <summary>
        /// Copy made by StoreRebet. Rebet reads it without changing it, so the same bets can be
        /// replayed again.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();
        /// <summary>
        /// Chip-value button that is scaled up now, kept so ScaleBetButton can shrink it when
        /// another button is picked.
        /// </summary>
        private GameObject previousBetButton;
        public GameObject currentBetButton;
        /// <summary>
        /// Spots each group method places on. Only the bet field of these entries is read; their
        /// amount is ignored.
        /// </summary>
        [Header("All Special Bets")]
        public List<BetData> allHeartsBets = new List<BetData>();
        public List<BetData> allClubsBets = new List<BetData>();
        public List<BetData> allDiamondsBets = new List<BetData>();
        public List<BetData> allSpadesBets = new List<BetData>();
        public List<BetData> alJacksBets = new List<BetData>();
        public List<BetData> allQuuensBets = new List<BetData>();
        public List<BetData> allKingsBets = new List<BetData>();
        public List<BetData> allAcesBets = new List<BetData>();
        void Awake()
        {
            // A duplicate destroys itself and returns before the default stake is set.
            // SoundManager.Instance must already exist, because SetCurrentBet plays a sound, and
            // currentBetButton must be assigned for ScaleBetButton.
            if (Instance == null) Instance = this;
            else { Destroy(gameObject); return; }

            SetCurrentBet(5);
            ScaleBetButton(currentBetButton);
        }
        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayButtonClickSound();
            currentBetAmount = value;
        }
        /// <summary>
        /// Records the stake in playerBets only; the caller charges coins and raises the spot's
        /// betAmount. Example: an entry {spot, 10} plus AddBets(spot, 5) becomes {spot, 15}.
        /// </summary>
        public void AddBets(BetAmount bet, float betAmount)
        {
            // Check if there's an existing data for the same bet
            BetData existingBet = playerBets.Find(b => b.bet == bet);
            if (existingBet != null)
            {
                // If bet already exists, just add the amount to it
                existingBet.amount += betAmount;
            }
            else
            {
                // If bet does not exist, create a new bet entry
                BetData newBet = new BetData
                {
                    bet = bet,
                    amount = betAmount
                };
                playerBets.Add(newBet);
            }
        }
        public void ScaleBetButton(GameObject button)
        {
            // Picking the same button again skips the shrink, so it stays at 1.1.
            if (previousBetButton != null && previousBetButton != button)
            {
                previousBetButton.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBounce);
            }

            // The new pick grows to 1.1 over 0.5s while the previous one shrinks back to 1 over
            // 0.2s.
            button.transform.DOScale(1.1f, 0.5f).SetEase(Ease.OutFlash);

            previousBetButton = button;
        }

        public void ClearAllBetAndReturnCoins()
        {
            // Each entry takes its amount off its spot's stake, with a coin refund only for
            // non-special spots. BackBetAmount leaves playerBets alone, so the list is emptied
            // after the loop.
            for (int i = 0; i < playerBets.Count; i++)
            {
                var bet = playerBets[i];
                bool addCoins = bet.bet.isSpecialBet ? false : true;
                bet.bet.BackBetAmount(bet.amount,addCoins);
            }
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }
        /// <summary>
        /// Like ClearAllBetAndReturnCoins, but with no refund and no total refresh.
        /// CheckPlayerPlacedBets calls it when printing is enabled.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                var bet = playerBets[i];
                bet.bet.BackBetAmount(bet.amount, false);
            }
            playerBets.Clear();
        }
        // Function to rebet the last bets
        public void Rebet()
        {
            // The button is disabled first, so it stays disabled even when a check below stops the
            // rebet.
            UIManager.Instance.m_RebetButton.interactable = false;
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }

            // Calculate the total repayment amount
            float totalRepayAmount = 0;
            foreach (var bet in playerRebetsBets)
            {
                totalRepayAmount += bet.amount;
                // Per-spot cap: the spot's current stake plus every rebet entry for that spot must
                // stay within 10,000. Example: a spot at 9,000 with rebet entries of 500 and 600
                // reaches 10,100, so the whole rebet is refused before anything changes.
                if (bet.bet.betAmount + playerRebetsBets.Where(b => b.bet == bet.bet).Sum(b => b.amount) > 10000)
                {
                    Debug.Log("Bet limit reached, cannot rebet!");
                    return;
                }
            }

            // Check if the player has enough points in PlayerData
            if (PlayerData.Instance.GetTotalCoins() < totalRepayAmount)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Iterate through the last bets and place them again
            foreach (var bet in playerRebetsBets)
            {
                // Create a copy of the bet
                BetData rebetData = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount
                };

                // Add the bet to the current game's playerBets list
                playerBets.Add(rebetData);

                // New copies are appended rather than merged through AddBets, so a spot that
                // already has an entry gains a second one.
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(bet.amount);

                // Sets the stake directly; the 10,000 per-spot cap was checked above.
                bet.bet.betAmount += bet.amount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("Rebet successful!");
        }
        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();
            foreach (var currentBet in playerBets)
            {
                // New BetData objects share the spot references but not the amounts, so later
                // edits to playerBets entries leave this copy unchanged.
                BetData prevBets = new BetData();
                prevBets.bet = currentBet.bet;
                prevBets.amount = currentBet.amount;
                playerPlacedBets.Add(prevBets);
            }
        }

        /// <summary>
        /// CheckPlayerPlacedBets calls this before its printer branch clears playerBets. Run after
        /// that clear, the copy would be empty.
        /// </summary>
        public void StoreRebet()
        {
            playerRebetsBets.Clear();
            foreach (var currentBet in playerBets)
            {
                BetData prevBets = new BetData
                {
                    bet = currentBet.bet,
                    amount = currentBet.amount
                };
                playerRebetsBets.Add(prevBets);
            }
        }
        public void DoubleBet()
        {
            if (playerBets.Count == 0) return;

            // Amounts are copied first so each entry is doubled only once, because AddBets edits
            // the live entries during the second loop.
            List<BetData> tempBets = new List<BetData>();

            foreach (var bet in playerBets)
            {
                BetData newBet = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount
                };
                tempBets.Add(newBet);
            }

            foreach (var bet in tempBets)
            {
                // The negated amount makes BackBetAmount raise the stake and hands -amount to
                // AddCoins for non-special spots. AddBets then lifts the entry too. Example: 20
                // becomes 40 on both the spot and the entry.
                bet.bet.BackBetAmount(-bet.amount, !bet.bet.isSpecialBet);
                // Add to playerBets.
                AddBets(bet.bet, bet.amount);
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Only entries on non-special spots are summed.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float totalBet = 0;
            foreach (var bet in playerBets)
            {
                if(!bet.bet.isSpecialBet)
                totalBet += bet.amount;
            }
            return totalBet;
        }
        public string TotalBetToString()
        {
            return GetTotalBetAmount().ToString();
        }
        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();
            // Collect simple draw data
            List<ApiHandler.SimpleDraw> simpleDraws = new List<ApiHandler.SimpleDraw>();

            // Define the set of special bet names to exclude
            HashSet<string> specialBets = new HashSet<string>
            {
                "AllAceBet",
                "AllHeartBet",
                "AllSpadeBet" ,
                "AllDiamondBet",
                "AllClubsBet",
                "AllJacksBet",
                "AllQueensBet",
                "AllKingsBet"
            };

            float totalAmount = 0;
            // Loop through the collected data
            foreach (var bet in playerBets)
            {
                // The request is built from GameObject names, so renaming a spot changes what is
                // sent.
                string betName = bet.bet.name; // Name of the bet's GameObject

                // Check if the GameObject's name matches any of the exact special bet names
                if (specialBets.Contains(betName))
                {
                    continue; // Skip this bet if it matches any of the special bet names
                }

                // A name must split on '_' into exactly two parts, and the second part is the draw
                // number. Example: "Spot_K" sends "K", while "A_B_C" gives three parts and is
                // skipped with a warning.
                string[] tokens = betName.Split('_');
                if (tokens.Length != 2)
                {
                    Debug.LogWarning("Invalid bet name format: " + betName);
                    continue;
                }

                // Extract drawno and amount
                string drawno = tokens[1]; // e.g., "A"
                
                var newBet= new BetData
                {
                    bet=bet.bet,
                    amount=bet.amount                
                };
                playerPlacedBets.Add(newBet);
                // Add to simpleDraws
                simpleDraws.Add(new ApiHandler.SimpleDraw
                {
                    drawno = drawno,
                    drawqty = bet.amount,
                    drawtotal = bet.amount,
                    label = bet.amount.ToString()
                });
                // Sums only the entries that were sent; the total is passed to CreateBet as a
                // string.
                totalAmount += bet.amount;
            }
            // The order matters: send the request, let StoreRebet copy playerBets, and only then
            // may the printer branch clear the stakes.
            ApiHandler.Instance.CreateBet(totalAmount.ToString(), simpleDraws);
            StoreRebet(); // Store the current bets for rebetting later
            playerPlacedBets.Clear(); // Clear the placed bets after storing them
            if(ApiHandler.Instance.isPrinterEnabled)
            {
                 ClearPlayerBetsAndNoReturnCoins();
            }
        }  
        /// <summary>
        /// Replaces the board with bets loaded through ApiHandler. Current stakes are cleared
        /// first, with non-special ones refunded. Each past bet then goes to the first non-special
        /// betable button whose name ends in "_" plus its drawno; "K" matches "Spot_K". A past bet
        /// with no matching button is dropped, and no coins are charged for rebuilt stakes.
        /// </summary>
        public void RebuildPreviousBets(List<ApiHandler.PreviousBetData> previousBets)
        {
            // Clear existing UI bet indicators
            ClearAllBetAndReturnCoins();
            // Rebuild bets from past data
            foreach (var pastBet in previousBets)
            {
                string drawno = pastBet.drawno;
                int amount = pastBet.sumDrawQty;

                foreach (Button btn in UIManager.Instance.m_BetableButtons)
                {
                    BetAmount bet = btn.GetComponent<BetAmount>();
                    if (bet != null && !bet.isSpecialBet && bet.name.EndsWith("_" + drawno))
                    {
                        // sumDrawQty is an int and is widened to float for the stake.
                        float rebuiltAmount = amount;
                        BetData newBet = new BetData
                        {
                            bet = bet,
                            amount = rebuiltAmount
                        };
                        playerBets.Add(newBet);
                        // Update bet along with UI indicators.
                        bet.betAmount += rebuiltAmount;
                        bet.SetCurrentBetAmountOnChips(); // Update the UI to show the current bet amount
                        break; // once matched, no need to check other buttons
                    }
                }
            }

            UIManager.Instance.SetTotalBetPlacedValue(); // Optional: Update UI as well
        }

        public void CheckWin(float winValue)
        {
            // Only logs the value.
            print("Checkiing Win Value: " + winValue);
        }

        //all heart button method
        public void AllHeartButtonsClicked()
        {
            // Places currentBetAmount on every spot in allHeartsBets. The cost check multiplies
            // list size by the stake, so 4 spots at 5 need 20 coins. It counts every listed spot,
            // yet the loop charges only non-special ones. An empty list or a short balance changes
            // nothing.
            if (allHeartsBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float totalBetAmount = allHeartsBets.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (var bet in allHeartsBets)
            {
                // Merges into the spot's first entry or adds a new one, the same way AddBets does.
                var existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    BetData newBet = new BetData { bet = bet.bet, amount = currentBetAmount };
                    playerBets.Add(newBet);
                }

                if(!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // Update UI chips.
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
        public void AllSpadesButtonsClicked()
        {
            // Same steps as AllHeartButtonsClicked, over allSpadesBets.
            if (allSpadesBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float totalBetAmount = allSpadesBets.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (var bet in allSpadesBets)
            {
                var existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    BetData newBet = new BetData { bet = bet.bet, amount = currentBetAmount };
                    playerBets.Add(newBet);
                }
                
                if(!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // Update UI chips.
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
            public void AllDiamondsButtonsClicked()
        {
            // Same steps as AllHeartButtonsClicked, over allDiamondsBets.
            if (allDiamondsBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float totalBetAmount = allDiamondsBets.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (var bet in allDiamondsBets)
            {
                var existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    BetData newBet = new BetData { bet = bet.bet, amount = currentBetAmount };
                    playerBets.Add(newBet);
                }
                
                if(!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // Update UI chips.
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
        public void AllClubsButtonsClicked()
        {
            // Same steps as AllHeartButtonsClicked, over allClubsBets.
            if (allClubsBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float totalBetAmount = allClubsBets.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (var bet in allClubsBets)
            {
                var existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    BetData newBet = new BetData { bet = bet.bet, amount = currentBetAmount };
                    playerBets.Add(newBet);
                }
                
                if(!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // Update UI chips.
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
        public void AllJacksButtonsClicked()
        {
            // Same steps as AllHeartButtonsClicked, over alJacksBets.
            if (alJacksBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float totalBetAmount = alJacksBets.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (var bet in alJacksBets)
            {
                var existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    BetData newBet = new BetData { bet = bet.bet, amount = currentBetAmount };
                    playerBets.Add(newBet);
                }
                
                if(!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // Update UI chips.
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
        
        public void AllQueensButtonsClicked()
        {
            // Same steps as AllHeartButtonsClicked, over allQuuensBets.
            if (allQuuensBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float totalBetAmount = allQuuensBets.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (var bet in allQuuensBets)
            {
                var existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    BetData newBet = new BetData { bet = bet.bet, amount = currentBetAmount };
                    playerBets.Add(newBet);
                }

                if(!bet.bet.isSpecialBet)
                PlayerData.Instance.SubtractCoins(currentBetAmount);

                // Update UI chips.
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }

        public void AllKingsButtonsClicked()
        {
            // Same steps as AllHeartButtonsClicked, over allKingsBets.
            if (allKingsBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float totalBetAmount = allKingsBets.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (var bet in allKingsBets)
            {
                var existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    BetData newBet = new BetData { bet = bet.bet, amount = currentBetAmount };
                    playerBets.Add(newBet);
                }

                if(!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // Update UI chips.
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }

        public void AllAcesButtonsClicked()
        {
            // Same steps as AllHeartButtonsClicked, over allAcesBets, but with no closing log.
            if (allAcesBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float totalBetAmount = allAcesBets.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (var bet in allAcesBets)
            {
                var existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    BetData newBet = new BetData { bet = bet.bet, amount = currentBetAmount };
                    playerBets.Add(newBet);
                }

                if(!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // Update UI chips.
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
        }
    }
    /// <summary>
    /// Serializable lets Unity show and save BetData lists in the inspector.
    /// </summary>
    [System.Serializable]
    public class BetData
    {
        /// <summary>
        /// Spot this stake belongs to. Entries are found by comparing this reference.
        /// </summary>
        public BetAmount bet;
        public float amount;
    }
}
