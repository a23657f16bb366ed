using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using System.Linq;

namespace HorseRace
{
    /// <summary>
    /// Singleton that owns the player's pending bets for the current round, the copies kept for
    /// rebet, and the per-group position lists used by the group bet buttons.
    /// </summary>
    public class BetManager : MonoBehaviour
    {
        public static BetManager Instance { get; private set; }

        public float currentBetAmount;

        public List<BetData> playerBets = new List<BetData>();
        public List<BetData> playerPlacedBets = new List<BetData>();
        public List<BetData> playerRebetsBets = new List<BetData>();
        private GameObject previousBetButton; // To store the previous button

        public GameObject currentBetButton;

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

        private void Awake()
        {
            // Only the first instance survives; later copies destroy their whole GameObject and
            // return before touching the default chip value or button animation.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            // Starts every session on a chip value of 10 and highlights the matching button, so
            // currentBetButton must be assigned in the inspector before Awake runs.
            SetCurrentBet(10);
            ScaleBetButton(currentBetButton);
        }

        /// <summary>
        /// Only records the chip value; no coins move here. The click sound needs
        /// SoundManager.Instance to exist already, which makes Awake order matter.
        /// </summary>
        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayButtonClickSound();
            currentBetAmount = value;
        }

        /// <summary>
        /// Merges by BetAmount reference, so playerBets holds at most one entry per position when
        /// every add goes through here. Adding 10 and then 20 to one position leaves a single entry
        /// of 30. Coins and chip visuals are not touched.
        /// </summary>
        public void AddBets(BetAmount bet, float betAmount)
        {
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
        /// <summary>
        /// Only one chip button animates at a time. The previous button's tweens are killed,
        /// including its endless spin, and it is eased back to scale 1 before the new one starts.
        /// </summary>
        public void ScaleBetButton(GameObject button)
        {
            // Revert previous button animation if it exists and it's different from the current button
            if (previousBetButton != null && previousBetButton != button)
            {
                previousBetButton.transform.DOKill();
                previousBetButton.transform.DOScale(1f, 0.2f).SetEase(Ease.InBack);
            }

            // Scale the new button up
            button.transform.DOScale(1.1f, 0.5f).SetEase(Ease.OutBack);

            // Rotate the new button
            button.transform.DORotate(new Vector3(0, 0, 360f), 2f, RotateMode.FastBeyond360)
                .SetRelative(true)
                .SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Incremental);

            // Store the current button as the last interacted button
            previousBetButton = button;
        }

        /// <summary>
        /// Each position gets its staked amount back. Only non-special positions ask for coins to
        /// be refunded, matching the rule that special bets never deducted coins.
        /// </summary>
        public void ClearAllBetAndReturnCoins()
        {
            // Return the coins
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData obj = playerBets[i];
                // Special positions never took coins from the balance, so refunding them would
                // create coins.
                bool doAddCoins = !obj.bet.isSpecialBet;

                obj.bet.BackBetAmount(obj.amount, doAddCoins);
            }

            // The list is cleared only after the loop, because the loop indexes into it.
            playerBets.Clear(); // Clear all bets after returning coins
            UIManager.Instance.SetTotalBetPlacedValue();
        }
        /// <summary>
        /// Same walk as ClearAllBetAndReturnCoins, but no coins are refunded. Use it after a bet
        /// has been committed, when the stake is already spent.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            // Loop through player bets and remove them
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData obj = playerBets[i];
                obj.bet.BackBetAmount(obj.amount, false);
            }
            playerBets.Clear();
        }
        /// <summary>
        /// Re-places the last committed bet set, which StoreRebet captured. The button is disabled
        /// first, so it stays off even when an early return stops the rebet.
        /// </summary>
        public void Rebet()
        {
            UIManager.Instance.m_RebetButton.interactable = false;
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }

            // ✅ Calculate total amount needed for rebet
            float totalRebetAmount = 0f;
            // The sum includes special bets, so the coin check can be stricter than the amount
            // actually deducted below.
            foreach (BetData bet in playerRebetsBets)
            {
                totalRebetAmount += bet.amount;
                if (bet.bet.betAmount + playerRebetsBets.Where(b => b.bet == bet.bet).Sum(b => b.amount) > 10000)
                {
                    Debug.Log("Bet limit reached, cannot rebet!");
                    return;
                }
            }

            // ✅ Check if player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalRebetAmount)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // ✅ Loop through previous bets and add them back
            foreach (BetData storedBet in playerRebetsBets)
            {
                // Entries are appended without merging, so rebetting onto a position that already
                // holds a bet leaves two playerBets entries for it.
                BetData existingBet = new BetData
                {
                    bet = storedBet.bet,
                    amount = storedBet.amount
                };

                playerBets.Add(existingBet);

                // ✅ Deduct the bet amount from player's total coins
                if (!storedBet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(storedBet.amount);

                // ✅ Update the BetAmount object
                storedBet.bet.betAmount += storedBet.amount;
                storedBet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("Rebet successful!");
        }

        /// <summary>
        /// Keeps a deep copy of the current bets, so later changes to amounts in playerBets do not
        /// alter this snapshot. BetAmount references are still shared.
        /// </summary>
        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();

            foreach (BetData bet in playerBets)
            {
                BetData newBet = new BetData();
                newBet.bet = bet.bet;
                newBet.amount = bet.amount;

                playerPlacedBets.Add(newBet);
            }
        }

        /// <summary>
        /// Snapshot used by Rebet. It must copy the amounts, because playerBets is cleared or
        /// changed after a bet is committed.
        /// </summary>
        public void StoreRebet()
        {
            playerRebetsBets.Clear();

            foreach (BetData bet in playerBets)
            {
                BetData newBet = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount
                };
                playerRebetsBets.Add(newBet);
            }
        }

        /// <summary>
        /// Doubles every current bet. With one position at 20, that position ends up at 40 in both
        /// the chip visuals and playerBets.
        /// </summary>
        public void DoubleBet()
        {
            if (playerBets.Count == 0)
                return;

            // 🔥 STEP 1: Clone original bets without modifying anything yet
            List<BetData> originalBets = new List<BetData>();
            // Clones are iterated because AddBets mutates the same BetData objects in playerBets;
            // looping over those directly would read amounts that were already doubled.
            foreach (BetData bet in playerBets)
            {
                BetData clone = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount
                };
                originalBets.Add(clone);
            }

            // 🔥 STEP 2: Double and place the bets
            foreach (BetData bet in originalBets)
            {
                // A negative amount passed to BackBetAmount is how this method places an extra
                // stake with coin handling. The amount is taken from the pre-double clone.
                bet.bet.BackBetAmount(-bet.amount, true);
                AddBets(bet.bet, bet.amount);
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Counts only stakes that cost coins, so the displayed total leaves out special bets.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float totalAmount = 0;

            foreach (BetData bet in playerBets)
            {
                if (!bet.bet.isSpecialBet)
                    totalAmount += bet.amount;
            }

            return totalAmount;
        }

        public string TotalBetToString()
        {
            return GetTotalBetAmount().ToString();
        }

        /// <summary>
        /// Commits the round. Numbered positions become backend draw entries, the set is kept for
        /// rebet, and the board is cleared only when a printer handles the ticket.
        /// </summary>
        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();

            List<ApiHandler.SimpleDraw> simpleDraws = new List<ApiHandler.SimpleDraw>();

            // Bets on these named objects are never sent to the backend. Matching is by GameObject
            // name, so renaming these objects in the scene changes what is submitted.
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

            float totalBetAmount = 0;

            foreach (BetData bet in playerBets)
            {
                string betName = bet.bet.name;

                // ✅ Skip special bets
                if (specialBetNames.Contains(betName))
                    continue;

                // ✅ Extract drawno from name like "Bet_9"
                string[] split = betName.Split('_');
                // Positions must be named "<prefix>_<drawno>" with exactly one underscore. Any
                // other name is skipped and leaves the backend total.
                if (split.Length != 2)
                {
                    Debug.LogWarning($"Invalid bet name format: {betName}");
                    continue;
                }

                string drawno = split[1];

                BetData newBet = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount
                };
                playerPlacedBets.Add(newBet);

                // Each entry sends the whole stake as its quantity and its total. The label is
                // simply the amount as text.
                simpleDraws.Add(new ApiHandler.SimpleDraw
                {
                    drawno = drawno,
                    drawqty = bet.amount,
                    drawtotal = bet.amount,
                    label = bet.amount.ToString()
                });

                totalBetAmount += bet.amount;
            }

            // 🧾 Create the bet entry in the backend
            ApiHandler.Instance.CreateBet(totalBetAmount.ToString(), simpleDraws);
            // StoreRebet reads playerBets, so it has to run before ClearPlayerBetsAndNoReturnCoins
            // empties the list.
            StoreRebet();
            playerPlacedBets.Clear();

            // With the printer off, the placed chips stay on the board after submitting.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                ClearPlayerBetsAndNoReturnCoins();
            }
        }

        /// <summary>
        /// Replaces the board with bets sent by the backend. Existing bets are refunded first, so
        /// coins are not lost on reload.
        /// </summary>
        public void RebuildPreviousBets(List<ApiHandler.PreviousBetData> previousBets)
        {
            // First, return any existing bets
            ClearAllBetAndReturnCoins();

            foreach (var prevBet in previousBets)
            {
                string drawno = prevBet.drawno;
                int sumDrawQty = prevBet.sumDrawQty;

                // Find matching BetableButton in UIManager
                foreach (Button button in UIManager.Instance.m_BetableButtons)
                {
                    BetAmount betAmount = button.GetComponent<BetAmount>();

                    // The first non-special position whose name ends in "_" plus drawno wins. An
                    // unmatched drawno is silently dropped.
                    if (betAmount != null && !betAmount.isSpecialBet && betAmount.name.EndsWith("_" + drawno))
                    {
                        // sumDrawQty is used as the stake amount, and no coins are subtracted for
                        // these rebuilt bets.
                        float amount = sumDrawQty;

                        // Add to playerBets
                        BetData newBet = new BetData
                        {
                            bet = betAmount,
                            amount = amount
                        };
                        playerBets.Add(newBet);

                        // Update BetAmount UI
                        betAmount.betAmount += amount;
                        betAmount.SetCurrentBetAmountOnChips();

                        break; // Move to next previous bet
                    }
                }
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }

        public void CheckWin(float winValue)
        {
            print("Checkiing Win Value: " + winValue);
        }

        /// <summary>
        /// The group buttons all share one pattern. Each adds currentBetAmount to every position in
        /// its list, merging into existing entries, and runs the coin check on the full group total
        /// before anything is placed. An empty list does nothing.
        /// </summary>
        public void AllHeartButtonsClicked()
        {
            // Check if a previous "All Hearts" bet exists
            if (allBottom1.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // ✅ Check if player has enough coins
            float totalBetAmount = allBottom1.Count * currentBetAmount;
            // The group total is positions times chip value, so 12 positions at 10 require 120
            // coins even if some of them are special and cost nothing.
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // ✅ Loop through saved "All Hearts" bets and place them again
            foreach (BetData bet in allBottom1)
            {
                // ✅ Check if bet already exists in playerBets
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    // ✅ Add to existing bet
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    // ✅ Create a new bet entry
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                // ✅ Deduct coins from player balance
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // ✅ Update the BetAmount object
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
        public void AllSpadesButtonsClicked()
        {
            // Check if previous bets exist
            if (allBottom4.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // ✅ Check if player has enough coins
            float totalBetAmount = allBottom4.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // ✅ Loop through saved bets and place them again
            foreach (BetData bet in allBottom4)
            {
                // ✅ Check if bet already exists in playerBets
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    // ✅ Add to existing bet
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    // ✅ Create a new bet entry
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                // ✅ Deduct coins from player balance
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // ✅ Update the BetAmount object
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
        public void AllDiamondsButtonsClicked()
        {
            // Check if previous bets exist
            if (allBottom3.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // ✅ Check if player has enough coins
            float totalBetAmount = allBottom3.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // ✅ Loop through saved bets and place them again
            foreach (BetData bet in allBottom3)
            {
                // ✅ Check if bet already exists in playerBets
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    // ✅ Add to existing bet
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    // ✅ Create a new bet entry
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                // ✅ Deduct coins from player balance
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // ✅ Update the BetAmount object
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
        public void AllClubsButtonsClicked()
        {
            // Check if previous bets exist
            if (allBottom2.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // ✅ Check if player has enough coins
            float totalBetAmount = allBottom2.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // ✅ Loop through saved bets and place them again
            foreach (BetData bet in allBottom2)
            {
                // ✅ Check if bet already exists in playerBets
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    // ✅ Add to existing bet
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    // ✅ Create a new bet entry
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                // ✅ Deduct coins from player balance
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // ✅ Update the BetAmount object
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }

        public void AllJacksButtonsClicked()
        {
            // Check if previous bets exist
            if (allLeft1.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // ✅ Check if player has enough coins
            float totalBetAmount = allLeft1.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // ✅ Loop through saved bets and place them again
            foreach (BetData bet in allLeft1)
            {
                // ✅ Check if bet already exists in playerBets
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    // ✅ Add to existing bet
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    // ✅ Create a new bet entry
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                // ✅ Deduct coins from player balance
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // ✅ Update the BetAmount object
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
        public void AllQueensButtonsClicked()
        {
            // Check if previous bets exist
            if (allLeft2.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // ✅ Check if player has enough coins
            float totalBetAmount = allLeft2.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // ✅ Loop through saved bets and place them again
            foreach (BetData bet in allLeft2)
            {
                // ✅ Check if bet already exists in playerBets
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    // ✅ Add to existing bet
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    // ✅ Create a new bet entry
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                // ✅ Deduct coins from player balance
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // ✅ Update the BetAmount object
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
        public void AllKingsButtonsClicked()
        {
            // Check if previous bets exist
            if (allLeft3.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // ✅ Check if player has enough coins
            float totalBetAmount = allLeft3.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // ✅ Loop through saved bets and place them again
            foreach (BetData bet in allLeft3)
            {
                // ✅ Check if bet already exists in playerBets
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    // ✅ Add to existing bet
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    // ✅ Create a new bet entry
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                // ✅ Deduct coins from player balance
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // ✅ Update the BetAmount object
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }

        public void AllAcesButtonsClicked()
        {
            // Check if previous bets exist
            if (allLeft4.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // ✅ Check if player has enough coins
            float totalBetAmount = allLeft4.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // ✅ Loop through saved bets and place them again
            foreach (BetData bet in allLeft4)
            {
                // ✅ Check if bet already exists in playerBets
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    // ✅ Add to existing bet
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    // ✅ Create a new bet entry
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                // ✅ Deduct coins from player balance
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // ✅ Update the BetAmount object
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
        }

        public void AllRedButtonsClicked()
        {
            // Check if "All Red" was previously placed
            if (allRed.Count == 0)
            {
                Debug.LogWarning("No previous All Red bets found!");
                return;
            }

            // ✅ Check if player has enough coins
            float totalBetAmount = allRed.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Red bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // ✅ Loop through saved "All Red" bets and place them again
            foreach (BetData bet in allRed)
            {
                // ✅ Check if bet already exists in playerBets
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    // ✅ Add to existing bet
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    // ✅ Create a new bet entry
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                // ✅ Deduct coins from player balance
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // ✅ Update the BetAmount object
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Red bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }

        public void AllBlackButtonClicked()
        {
            // Check if "All Black" was previously placed
            if (allBlack.Count == 0)
            {
                Debug.LogWarning("No previous All Black bets found!");
                return;
            }

            // ✅ Check if player has enough coins
            float totalBetAmount = allBlack.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Black bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // ✅ Loop through saved "All Black" bets and place them again
            foreach (BetData bet in allBlack)
            {
                // ✅ Check if bet already exists in playerBets
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    // ✅ Add to existing bet
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    // ✅ Create a new bet entry
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                // ✅ Deduct coins from player balance
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // ✅ Update the BetAmount object
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Black bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }

        public void AllOddButtonClicked()
        {
            // Check if "All Odd" was previously placed
            if (allOdd.Count == 0)
            {
                Debug.LogWarning("No previous All Odd bets found!");
                return;
            }

            // ✅ Check if player has enough coins
            float totalBetAmount = allOdd.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Odd bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // ✅ Loop through saved "All Odd" bets and place them again
            foreach (BetData bet in allOdd)
            {
                // ✅ Check if bet already exists in playerBets
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    // ✅ Add to existing bet
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    // ✅ Create a new bet entry
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                // ✅ Deduct coins from player balance
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // ✅ Update the BetAmount object
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Odd bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }

        public void AllEvenButtonClicked()
        {
            // Check if "All Even" was previously placed
            if (allEven.Count == 0)
            {
                Debug.LogWarning("No previous All Even bets found!");
                return;
            }

            // ✅ Check if player has enough coins
            float totalBetAmount = allEven.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to place All Even bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // ✅ Loop through saved "All Even" bets and place them again
            foreach (BetData bet in allEven)
            {
                // ✅ Check if bet already exists in playerBets
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    // ✅ Add to existing bet
                    existingBet.amount += currentBetAmount;
                }
                else
                {
                    // ✅ Create a new bet entry
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                // ✅ Deduct coins from player balance
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);

                // ✅ Update the BetAmount object
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("All Even bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }

        /// <summary>
        /// Places currentBetAmount on up to numberOfBets distinct non-special positions. Each
        /// position is picked at most once per call.
        /// </summary>
        public void PlaceRandomBets(int numberOfBets)
        {
            if (numberOfBets <= 0)
                return;

            // ✅ Collect all non-special bet positions
            List<BetAmount> availableBets = new List<BetAmount>();

            foreach (Button button in UIManager.Instance.m_BetableButtons)
            {
                BetAmount betAmount = button.GetComponent<BetAmount>();
                if (betAmount != null && !betAmount.isSpecialBet)
                {
                    availableBets.Add(betAmount);
                }
            }

            if (availableBets.Count == 0)
            {
                Debug.LogWarning("No available betting positions found!");
                return;
            }

            // ✅ Calculate total bet amount
            float totalBetAmount = numberOfBets * currentBetAmount;

            // ✅ Check if player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log($"Not enough coins to place {numberOfBets} random bets!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // ✅ Select random bets
            List<BetAmount> randomBets = GetRandomBets(availableBets, numberOfBets);

            // ✅ Place bets
            foreach (BetAmount bet in randomBets)
            {
                AddBets(bet, currentBetAmount);
                PlayerData.Instance.SubtractCoins(currentBetAmount);
                bet.betAmount += currentBetAmount;
                bet.SetCurrentBetAmountOnChips();
            }

            UIManager.Instance.SetTotalBetPlacedValue();
            SoundManager.Instance.PlayButtonClickSound();
            Debug.Log($"Placed {numberOfBets} random bets successfully!");
        }

        /// <summary>
        /// Picks count distinct items by removing each pick from a copy, so availableBets itself is
        /// left unchanged and the count is capped at the list size.
        /// </summary>
        private List<BetAmount> GetRandomBets(List<BetAmount> availableBets, int count)
        {
            List<BetAmount> selectedBets = new List<BetAmount>();
            List<BetAmount> copyList = new List<BetAmount>(availableBets);

            count = Mathf.Min(count, copyList.Count);

            for (int i = 0; i < count; i++)
            {
                int randomIndex = UnityEngine.Random.Range(0, copyList.Count);
                selectedBets.Add(copyList[randomIndex]);
                copyList.RemoveAt(randomIndex);
            }

            return selectedBets;
        }

    }


    /// <summary>
    /// One stake on one position. The reference, not the name, is the identity used for merging.
    /// </summary>
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }
}
