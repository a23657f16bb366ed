/*
 * Central bet ledger for the table. playerBets holds the BetData entries for staked spots, and
 * each method that changes it also updates each spot's betAmount and chips so the two stay in
 * step. Coins go through PlayerData: they are taken when a regular bet is placed and returned by
 * ClearAllBetAndReturnCoins. CheckPlayerPlacedBets turns the ledger into draws for
 * ApiHandler.CreateBet and snapshots it with StoreRebet, which Rebet later replays. The
 * All...ButtonsClicked methods spread currentBetAmount over preset spot lists, and
 * RebuildPreviousBets fills the ledger from server data.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LuckyCards12
{
    public class BetManager : MonoBehaviour
    {
        /// <summary>
        /// Singleton set in Awake; any later instance destroys its own GameObject.
        /// </summary>
        public static BetManager Instance { get; private set; }
        /// <summary>
        /// Live bets for the current round. AddBets and the All... methods merge into an existing
        /// entry for the same spot, while Rebet and RebuildPreviousBets always append.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();
        /// <summary>
        /// Copy of the ledger filled by AddPlayerPrevBet or CheckPlayerPlacedBets; the latter
        /// empties it again once the API call is made.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();
        /// <summary>
        /// Snapshot written by StoreRebet after bets are sent and replayed by Rebet.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();

        /// <summary>
        /// Chip value used by every new placement; Awake starts it at 5.
        /// </summary>
        public float currentBetAmount;

        /// <summary>
        /// Preset spot lists for each special bet; only the bet reference of each entry is read,
        /// never its amount.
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

        /// <summary>
        /// Last highlighted button, remembered so the next selection can shrink it back.
        /// </summary>
        GameObject previousBetButton;
        public GameObject currentBetButton;
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }
            // SoundManager.Instance must already be set here, because SetCurrentBet plays a click
            // sound.
            SetCurrentBet(5);
            ScaleBetButton(currentBetButton);
        }
        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayButtonClickSound();
            currentBetAmount = value;
        }
        /// <summary>
        /// Merges into the spot's existing entry if there is one, so clicking one spot with 5 and
        /// then 10 leaves a single entry of 15. Coins and the spot's own total are left to the
        /// caller.
        /// </summary>
        public void AddBets(BetAmount bet, float betAmount)
        {
            var existingBet = playerBets.Find(b => b.bet == bet);
            if (existingBet != null)
            {
                existingBet.amount += betAmount; // Increase bet amount
                return;
            }
            BetData newBet = new BetData { bet = bet, amount = betAmount };
            playerBets.Add(newBet);
        }
        /// <summary>
        /// Tweens the previous selection back to scale 1 over 0.2 s and the new one to 1.1 over 0.5
        /// s; reselecting the same button skips the shrink.
        /// </summary>
        public void ScaleBetButton(GameObject button)
        {
            if (previousBetButton != null && previousBetButton != button)
            {
                previousBetButton.transform.DOScale(1f, 0.2f).SetEase(Ease.InOutSine);
            }
            button.transform.DOScale(1.1f, 0.5f).SetEase(Ease.OutBounce);
            previousBetButton = button;
        }

        public void ClearAllBetAndReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                var playerBet = playerBets[i];

                // Each entry is handed back whole through BackBetAmount, which refunds only
                // regular spots and drops their totals. The ledger is cleared after the loop so
                // indices stay valid while iterating.
                bool returnCoins = !playerBet.bet.isSpecialBet;
                playerBet.bet.BackBetAmount(playerBet.amount, returnCoins);
            }
            // Clear the bets after adding them back to coins
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Same unwind as ClearAllBetAndReturnCoins but with no refunds, because coins were already
        /// taken when the bets were placed; CheckPlayerPlacedBets uses it when the printer flag is
        /// set.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            for (int i = 0; i < BetManager.Instance.playerBets.Count; i++)
            {
                var playerBet = BetManager.Instance.playerBets[i];
                playerBet.bet.BackBetAmount(playerBet.amount, false);
            }
            // Clear the bets after setting them to zero
            BetManager.Instance.playerBets.Clear();
        }

        public void Rebet()
        {
            // The rebet button is turned off first, so it stays off even when one of the checks
            // below aborts.
            UIManager.Instance.m_RebetButton.interactable = false;
            // Check if there are previous rebet bets
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }
            // Calculate total cost of previous bets
            float totalBetCost = 0f;
            foreach (var entry in playerRebetsBets)
            {
                // The cost sums every snapshot entry, special or not.
                totalBetCost += entry.amount;
                // Per-spot cap: the current stake plus every snapshot amount for that spot must
                // stay at or below 10000. For example, 6000 staked plus a 5000 snapshot gives
                // 11000, which aborts the whole rebet.
                if (entry.bet.betAmount + playerRebetsBets.Where(b => b.bet == entry.bet).Sum(b => b.amount) > 10000)
                {
                    Debug.Log("Bet limit reached, cannot rebet!");
                    return;
                }
            }
            // Checked once against the full total, so either every entry is replayed or none is.
            if (PlayerData.Instance.GetTotalCoins() < totalBetCost)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            // Restore previous bets
            foreach (var entry in playerRebetsBets)
            {
                // Appended without merging, so a spot already in playerBets gains a second entry.
                BetData newBet = new BetData { bet = entry.bet, amount = entry.amount };
                playerBets.Add(newBet);

                // Coins are taken only for regular spots, matching how they were charged
                // originally.
                if (!entry.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(entry.amount);
                entry.bet.betAmount += entry.amount;
                entry.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("Rebet successful!");
        }

        public void AddPlayerPrevBet()
        {
            // Rebuilt from scratch, so it always mirrors playerBets at the moment of the call.
            playerPlacedBets.Clear(); // Clear previous placed bets if needed

            foreach (var entry in playerBets)
            {
                BetData newBet = new BetData();
                newBet.bet = entry.bet;
                newBet.amount = entry.amount;
                playerPlacedBets.Add(newBet);
            }
        }

        public void StoreRebet()
        {
            playerRebetsBets.Clear(); // Clear previous placed bets if needed
            foreach (var entry in playerBets)
            {
                // New BetData objects are made so that later changes to live amounts do not alter
                // the snapshot.
                BetData newBet = new BetData { bet = entry.bet, amount = entry.amount };
                playerRebetsBets.Add(newBet);
            }
        }

        public void DoubleBet()
        {
            if (playerBets.Count == 0)
            {
                return;
            }

            // Create a copy of playerBets to prevent modifying while iterating
            List<BetData> copyBets = new List<BetData>();
            foreach (var playerBet in playerBets)
            {
                BetData newBet = new BetData
                {
                    bet = playerBet.bet,
                    amount = playerBet.amount
                };
                copyBets.Add(newBet);
            }

            foreach (var playerBet in copyBets)
            {
                // The negated amount makes BackBetAmount add to the spot's total (20 becomes 40)
                // and hands AddCoins a negative value for regular spots; AddBets then raises the
                // ledger entry by the same 20.
                playerBet.bet.BackBetAmount(-playerBet.amount, !playerBet.bet.isSpecialBet);

                AddBets(playerBet.bet, playerBet.amount);
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Sums only regular entries, so spots holding 10 and 25 plus a special entry give 35.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float totalBetAmount = 0f;
            foreach (var playerBet in playerBets)
            {
                if (!playerBet.bet.isSpecialBet)
                    totalBetAmount += playerBet.amount;
            }

            return totalBetAmount;
        }
        public string TotalBetToString()
        {
            return GetTotalBetAmount().ToString();
        }

        /// <summary>
        /// Builds the API payload from playerBets. Each regular spot named like X_K becomes one
        /// draw with drawno K, and its quantity, total and label all equal the staked amount.
        /// </summary>
        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();

            var drawList = new List<ApiHandler.SimpleDraw>();

            // HashSet of special bet names to skip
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

            float totalBetAmount = 0f;

            foreach (var playerBet in playerBets)
            {
                string betName = playerBet.bet.name;

                // Skip if it's a special bet
                if (specialBetNames.Contains(betName))
                    continue;

                string[] nameParts = betName.Split('_');
                // Names with no underscore or with more than one are logged and skipped.
                if (nameParts.Length != 2)
                {
                    Debug.LogWarning("Invalid bet name format: " + betName);
                    continue;
                }

                string cardValue = nameParts[1];

                BetData newBet = new BetData();
                newBet.bet = playerBet.bet;
                newBet.amount = playerBet.amount;
                playerPlacedBets.Add(newBet);

                // Add as Draw for API
                drawList.Add(new ApiHandler.SimpleDraw
                {
                    drawno = cardValue,
                    drawqty = playerBet.amount,
                    drawtotal = playerBet.amount,
                    label = playerBet.amount.ToString()
                });

                // The total sent to CreateBet counts only entries that became draws.
                totalBetAmount += playerBet.amount;
            }
            // Now send API call
            ApiHandler.Instance.CreateBet(totalBetAmount.ToString(), drawList);
            // The snapshot is taken from playerBets itself, so Rebet also replays special-name
            // entries that were not sent as draws.
            StoreRebet();
            playerPlacedBets.Clear();
            // With the printer flag set, the ledger and chips are wiped without refunds; otherwise
            // the bets stay on the table.
            if (ApiHandler.Instance.isPrinterEnabled)
                ClearPlayerBetsAndNoReturnCoins(); // CLEAR PLACED BETS COMPLETELY
        }

        /// <summary>
        /// Refunds and clears the current table first. Each server entry then goes onto the first
        /// regular button whose name ends with an underscore plus its drawno; an entry with no
        /// matching button is dropped. No coins are taken for the restored amounts.
        /// </summary>
        public void RebuildPreviousBets(List<ApiHandler.PreviousBetData> previousBets)
        {
            ClearAllBetAndReturnCoins();

            foreach (var bet in previousBets)
            {
                string cardNumber = bet.drawno;  // Just "2" or "K"
                int totalAmount = bet.sumDrawQty;

                // Find the button in your game manager that matches the cardNumber
                // Example: matching bet._2, bet._K, etc.

                foreach (var betButton in UIManager.Instance.m_BetableButtons)
                {
                    BetAmount betAmountComponent = betButton.GetComponent<BetAmount>();
                    if (betAmountComponent != null && !betAmountComponent.isSpecialBet
                        && betAmountComponent.name.EndsWith("_" + cardNumber))
                    {
                        // The integer sumDrawQty becomes the float stake for both the ledger and
                        // the spot.
                        float newBetAmount = totalAmount;

                        // Add bet into your system
                        var newBetData = new BetData();
                        newBetData.bet = betAmountComponent;
                        newBetData.amount = newBetAmount;
                        playerBets.Add(newBetData);

                        betAmountComponent.betAmount += newBetAmount;
                        betAmountComponent.SetCurrentBetAmountOnChips();

                        break;  // Found matching bet, move to next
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
            print("Checkiing Win Value: " + winValue);
        }
        #region Special Functions
        public void AllHeartButtonsClicked()
        {
            // Ensure the list is not empty
            if (allHeartsBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }
            // Calculate required coins
            float requiredCoins = allHeartsBets.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < requiredCoins)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            // Add bets for All Hearts at the current bet amount
            foreach (var bet in allHeartsBets)
            {
                var existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Increase existing bet amount
                }
                else
                {
                    BetData newBet = new BetData { bet = bet.bet, amount = currentBetAmount };
                    playerBets.Add(newBet);
                }
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
        public void AllSpadesButtonsClicked()
        {
            // Ensure the list is not empty
            if (allSpadesBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }
            // Calculate required coins
            float requiredCoins = allSpadesBets.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < requiredCoins)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            // Add bets for All Hearts at the current bet amount
            foreach (var bet in allSpadesBets)
            {
                var existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Increase existing bet amount
                }
                else
                {
                    BetData newBet = new BetData { bet = bet.bet, amount = currentBetAmount };
                    playerBets.Add(newBet);
                }
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
        public void AllDiamondsButtonsClicked()
        {
            // Ensure the list is not empty
            if (allDiamondsBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }
            // Calculate required coins
            float requiredCoins = allDiamondsBets.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < requiredCoins)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            // Add bets for All Hearts at the current bet amount
            foreach (var bet in allDiamondsBets)
            {
                var existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Increase existing bet amount
                }
                else
                {
                    BetData newBet = new BetData { bet = bet.bet, amount = currentBetAmount };
                    playerBets.Add(newBet);
                }
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
        public void AllClubsButtonsClicked()
        {
            // Ensure the list is not empty
            if (allClubsBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }
            // Calculate required coins
            float requiredCoins = allClubsBets.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < requiredCoins)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            // Add bets for All Hearts at the current bet amount
            foreach (var bet in allClubsBets)
            {
                var existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Increase existing bet amount
                }
                else
                {
                    BetData newBet = new BetData { bet = bet.bet, amount = currentBetAmount };
                    playerBets.Add(newBet);
                }
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
        public void AllJacksButtonsClicked()
        {
            // Ensure the list is not empty
            if (alJacksBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }
            // Calculate required coins
            float requiredCoins = alJacksBets.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < requiredCoins)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            // Add bets for All Hearts at the current bet amount
            foreach (var bet in alJacksBets)
            {
                var existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Increase existing bet amount
                }
                else
                {
                    BetData newBet = new BetData { bet = bet.bet, amount = currentBetAmount };
                    playerBets.Add(newBet);
                }
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
        public void AllQueensButtonsClicked()
        {
            // Ensure the list is not empty
            if (allQuuensBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }
            // Calculate required coins
            float requiredCoins = allQuuensBets.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < requiredCoins)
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
                    existingBet.amount += currentBetAmount; // Increase existing bet amount
                }
                else
                {
                    BetData newBet = new BetData { bet = bet.bet, amount = currentBetAmount };
                    playerBets.Add(newBet);
                }
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
        public void AllKingsButtonsClicked()
        {
            // Ensure the list is not empty
            if (allKingsBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }
            // Calculate required coins
            float requiredCoins = allKingsBets.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < requiredCoins)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            // Add bets for All Hearts at the current bet amount
            foreach (var bet in allKingsBets)
            {
                var existingBet = playerBets.Find(b => b.bet == bet.bet);
                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Increase existing bet amount
                }
                else
                {
                    BetData newBet = new BetData { bet = bet.bet, amount = currentBetAmount };
                    playerBets.Add(newBet);
                }
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }
        public void AllAcesButtonsClicked()
        {
            // Ensure the list is not empty
            if (allAcesBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }
            // Calculate required coins
            float requiredCoins = allAcesBets.Count * currentBetAmount;
            if (PlayerData.Instance.GetTotalCoins() < requiredCoins)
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
                    existingBet.amount += currentBetAmount; // Increase existing bet amount
                }
                else
                {
                    BetData newBet = new BetData { bet = bet.bet, amount = currentBetAmount };
                    playerBets.Add(newBet);
                }
                if (!bet.bet.isSpecialBet)
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                bet.bet.betAmount += currentBetAmount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
        }
        #endregion
    }

    /// <summary>
    /// One stake: the spot it sits on and the amount. It is serializable so lists of it appear in
    /// the Unity Inspector and can be filled there.
    /// </summary>
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }
}
