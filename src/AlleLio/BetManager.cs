/*
 * Acts as the shared bet ledger. It keeps the round's stakes as BetData entries (cell plus amount)
 * in playerBets, the chip value each stake uses, and the copies needed to rebet. Cells call
 * AddBets while staking. The clearing methods undo each entry on its cell through BackBetAmount
 * and then empty the list. CheckPlayerPlacedBets turns each entry into a draw for
 * ApiHandler.CreateBet, copies the entries into playerPlacedBets and then into playerRebetsBets
 * via StoreRebet, so Rebet can restake them in a later round. After each list change, it refreshes
 * the UI total and the arrow highlights.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlleLio {
    /// <summary>
    /// One stake record. Its amount may be only part of its cell's betAmount when the cell has
    /// several entries.
    /// </summary>
    [Serializable]
    public class BetData {
        public BetAmount bet;
        public float amount;
    }
    public class BetManager : MonoBehaviour {
        /// <summary>
        /// Set by the first instance to wake. Any later instance destroys itself.
        /// </summary>
        public static BetManager Instance { get; private set; }
        /// <summary>
        /// Stakes for the current round. AddBets merges them by cell, but Rebet appends, so a cell
        /// can appear more than once.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();
        /// <summary>
        /// Short-lived copy of playerBets. It is filled just before StoreRebet reads it and is
        /// emptied afterwards.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();
        public List<BetData> playerRebetsBets = new List<BetData>();
        /// <summary>
        /// Chip value each stake uses. Awake sets it to 1 and SetCurrentBet changes it.
        /// </summary>
        public float currentBetAmount = 0;
        private GameObject lastSelectedButton;
        public GameObject DefaultLastSelectedGlow;
        private GameObject lastSelectedGlow;
        private BetAmount lastSelectedBet;
        /// <summary>
        /// Returns after destroying a duplicate so the duplicate doesn't reset the chip value or
        /// glow.
        /// </summary>
        private void Awake() {
            if (Instance == null) Instance = this;
            else {
                Destroy(gameObject);
                return;
            }
            currentBetAmount = 1;
            this.lastSelectedGlow = DefaultLastSelectedGlow;
        }
        public void SetCurrentBet(float value) {
            SoundManager.Instance.PlayButtonClickSound();
            this.currentBetAmount = value;
        }
        /// <summary>
        /// Merges by cell. A cell with an entry of 20 that gets 10 ends with one entry of 30. This
        /// method doesn't touch coins or the cell's own field.
        /// </summary>
        public void AddBets(BetAmount bet, float betAmount) {
            BetData existingBet = playerBets.Find(b => b.bet == bet);
            if (existingBet != null) {
                existingBet.amount += betAmount;
            }
            else {
                BetData newBet = new BetData {
                    bet = bet,
                    amount = betAmount
                };
                playerBets.Add(newBet);
            }
        }
        /// <summary>
        /// Switches off the previous glow unless it is the same object, starting from the default
        /// set in Awake. Both helpers act only on objects named Glow_1 through Glow_8, so other
        /// objects are left as they are.
        /// </summary>
        public void SetBetGlow(GameObject glow) {
            if (lastSelectedGlow != null && lastSelectedGlow != glow) {
                ResetButton(lastSelectedGlow);
            }

            ApplyGlow(glow);
            lastSelectedGlow = glow;
        }
        private void ResetButton(GameObject glow) {
            switch (glow.name) {
                case "Glow_1":
                    glow.SetActive(false);
                    break;
                case "Glow_2":
                    glow.SetActive(false);
                    break;
                case "Glow_3":
                    glow.SetActive(false);
                    break;
                case "Glow_4":
                    glow.SetActive(false);
                    break;
                case "Glow_5":
                    glow.SetActive(false);
                    break;
                case "Glow_6":
                    glow.SetActive(false);
                    break;
                case "Glow_7":
                    glow.SetActive(false);
                    break;
                case "Glow_8":
                    glow.SetActive(false);
                    break;
            }
        }

        private void ApplyGlow(GameObject glow) {
            switch (glow.name) {
                case "Glow_1":
                    glow.SetActive(true);
                    break;
                case "Glow_2":
                    glow.SetActive(true);
                    break;
                case "Glow_3":
                    glow.SetActive(true);
                    break;
                case "Glow_4":
                    glow.SetActive(true);
                    break;
                case "Glow_5":
                    glow.SetActive(true);
                    break;
                case "Glow_6":
                    glow.SetActive(true);
                    break;
                case "Glow_7":
                    glow.SetActive(true);
                    break;
                case "Glow_8":
                    glow.SetActive(true);
                    break;
            }
        }
        /// <summary>
        /// The entries for a cell add up to its total, so undoing each entry brings every cell to
        /// zero and refunds the coins.
        /// </summary>
        public void ClearAllBetAndReturnCoins() {
            for (int i = 0; i < playerBets.Count; i++) {
                BetData data = playerBets[i];
                data.bet.BackBetAmount(data.amount, true);
            }
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
            ArrowBets.RefreshAllHighlights();
        }
        /// <summary>
        /// Same as the refunding clear, but the coins stay spent. This runs after a bet is placed
        /// with the printer enabled.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins() {
            for (int i = 0; i < playerBets.Count; i++) {
                BetData data = playerBets[i];
                data.bet.BackBetAmount(data.amount, false);
            }
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
            ArrowBets.RefreshAllHighlights();
        }
        /// <summary>
        /// The rebet button is disabled first, even if the rebet then fails. The total is checked
        /// against the coins before any change, so either all the stored stakes are restaked or
        /// none are.
        /// </summary>
        public void Rebet() {
            UIManager.Instance.m_RebetButton.interactable = false;
            if (playerRebetsBets.Count == 0) {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }
            float totalRebetAmount = 0;
            foreach (BetData data in playerRebetsBets) {
                totalRebetAmount += data.amount;
            }

            if (PlayerData.Instance.GetTotalCoins() < totalRebetAmount) {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (BetData data in playerRebetsBets) {
                // Fresh entries are created so later merges into playerBets don't alter the stored
                // rebet list.
                BetData rebetEntry = new BetData {
                    bet = data.bet,
                    amount = data.amount
                };
                playerBets.Add(rebetEntry);
                PlayerData.Instance.SubtractCoins(data.amount);
                data.bet.betAmount += data.amount;
                data.bet.SetCurrentBetAmountOnChips();
            }

            ArrowBets.RefreshAllHighlights();
            Debug.Log("Rebet successful!");
        }
        /// <summary>
        /// Reads playerPlacedBets, so it must run after that list is filled and before it is
        /// cleared, as CheckPlayerPlacedBets does.
        /// </summary>
        public void StoreRebet() {
            playerRebetsBets.Clear();
            foreach (BetData data in playerPlacedBets) {
                BetData newRebetData = new BetData {
                    bet = data.bet,
                    amount = data.amount
                };
                playerRebetsBets.Add(newRebetData);
            }
        }
        /// <summary>
        /// The first loop checks every cell before anything changes. With cells at 2000 and 3000,
        /// the 3000 cell would reach 6000, so nothing is doubled. The amounts are copied first so
        /// the merges AddBets makes into playerBets can't change what is being doubled.
        /// </summary>
        public void DoubleBet() {
            if (playerBets.Count == 0) return;
            List<BetData> previousBets = new List<BetData>();
            foreach (BetData data in playerBets) {
                if (data.bet.betAmount * 2 > 5000) {
                    UIManager.Instance.ShowMaxBetReached();
                    return;
                }
                BetData pastBetData = new BetData {
                    bet = data.bet,
                    amount = data.amount
                };
                previousBets.Add(pastBetData);
            }

            foreach (BetData data in previousBets) {
                // A negative return adds the amount back to the cell and takes the same coins, so
                // 50 becomes 100 and 50 coins are spent. The caller checks the coins and the loop
                // above the 5000 cap.
                data.bet.BackBetAmount(-data.amount, true);
                AddBets(data.bet, data.amount);
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }
        public float GetTotalBetAmount() {
            float total = 0f;
            foreach (BetData data in playerBets) {
                total += data.amount;
            }
            return total;
        }
        public string TotalBetToString() {
            return GetTotalBetAmount().ToString();
        }
        public void AddPlayerPrevBet() {
            playerPlacedBets.Clear();
            foreach (BetData data in playerBets) {
                BetData prevBetData = new BetData();
                prevBetData.bet = data.bet;
                prevBetData.amount = data.amount;
                playerPlacedBets.Add(prevBetData);
            }
        }
        /// <summary>
        /// Cuts the four-character "Bet_" prefix set by the cell's naming, so "Bet_07" becomes
        /// "07". Quantity and total are the amount cut to an int, so 12.5 becomes 12.
        /// </summary>
        public void CheckPlayerPlacedBets() {
            playerPlacedBets.Clear();
            List<string> drawLines = new List<string>();
            List<ApiHandler.SimpleDraw> simpleDraws = new List<ApiHandler.SimpleDraw>();
            foreach (BetData data in playerBets) {
                BetData serializableData = new BetData();
                string rawName = data.bet.name.Substring(4); // This removes the first 4 characters and keeps the rest of the string
                serializableData.bet = data.bet;
                serializableData.amount = data.amount;
                playerPlacedBets.Add(serializableData);
                drawLines.Add($"{rawName.ToLower()}x{data.amount}");
                simpleDraws.Add(new ApiHandler.SimpleDraw {
                    drawno = rawName,
                    qty = (int)data.amount,
                    drawtotal = (int)data.amount
                });
            }

            string result = string.Join(",", drawLines);
            // Sends the bet, then saves it for rebet. With the printer enabled, it clears the
            // cells without a refund, because the coins are already spent.
            ApiHandler.Instance.CreateBet(TotalBetToString(), simpleDraws);
            StoreRebet();
            playerPlacedBets.Clear();
            if (ApiHandler.Instance.isPrinterEnabled) {
                ClearPlayerBetsAndNoReturnCoins();
            }
        }
        /// <summary>
        /// Restores a stake on a cell without taking coins, keeping the cell field and the entry in
        /// step.
        /// </summary>
        public void SetPreviousBetData(BetAmount chip, float amount) {
            if (chip == null) {
                Debug.LogWarning("⚠️ SetPreviousBetData: chip is null.");
                return;
            }

            AddBets(chip, amount);
            chip.betAmount += amount;
            chip.SetCurrentBetAmountOnChips();
        }
        public void SetLastSelectedBet(BetAmount bet) {
            this.lastSelectedBet = bet;
        }
        /// <summary>
        /// Undoes only the cell most recently staked through AddBet. It refunds the cell's whole
        /// total and drops every entry for that cell, so Rebet duplicates go too.
        /// </summary>
        public void CancelSpecificBet() {
            if (lastSelectedBet != null) {
                // Return to player and set value to zero
                lastSelectedBet.BackBetAmount(lastSelectedBet.betAmount, true);
                lastSelectedBet.betAmount = 0;
                lastSelectedBet.SetCurrentBetAmountOnChips();

                // Remove When undone
                playerBets.RemoveAll(b => b.bet == lastSelectedBet);

                this.lastSelectedBet = null;
                UIManager.Instance.SetTotalBetPlacedValue();
                ArrowBets.RefreshAllHighlights();
            }
        }
        /// <summary>
        /// Only logs the value. It doesn't change any bets or coins.
        /// </summary>
        public void CheckWin(float winValue) {
            print("Checkiing Win Value: " + winValue.ToString());
        }
    }
}
