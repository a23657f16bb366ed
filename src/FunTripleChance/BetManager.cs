/*
 * Tracks the player's chip bets for a round as BetData entries and keeps two copies: one built
 * when bets are submitted, and one kept for rebetting the last submitted round. Chip objects are
 * BetAmount components, which hold their own on-chip amount and handle refunds through
 * BackBetAmount. Clearing, cancelling, doubling and rebetting change playerBets and then refresh
 * the total-bet display and the arrow highlights. CheckPlayerPlacedBets turns playerBets into draw
 * records for ApiHandler.CreateBet and then calls StoreRebet, so a later Rebet replays that round.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FunTripleChance
{
    public class BetManager : MonoBehaviour
    {
        public static BetManager Instance { get; private set; }

        /// <summary>
        /// Bets for the current round, with at most one entry per chip when they are added through
        /// AddBets.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();
        /// <summary>
        /// Scratch copy of submitted bets that StoreRebet reads; CheckPlayerPlacedBets empties it
        /// again once the copy is taken.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();
        /// <summary>
        /// Bets from the last submitted round, replayed by Rebet.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();
        public float currentBetAmount;

        GameObject lastSelectedButton;
        BetAmount lastSelectedBet;

        public GameObject DefaultLastSelectedGlow;
        GameObject lastSelectedGlow;


        private void Awake()
        {
            // Singleton: a second instance destroys its own GameObject and returns before the
            // defaults below are set.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            // Default chip value before SetCurrentBet is called.
            currentBetAmount = 1;
            lastSelectedGlow = DefaultLastSelectedGlow;
        }


        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayButtonClickSound();
            currentBetAmount = value;
        }


        public void AddBets(BetAmount bet, float betAmount)
        {
            // Bets on the same chip are merged, so placing 5 then 10 on one chip leaves a single
            // entry of 15.
            BetData existingBet = playerBets.Find(b => b.bet == bet);

            if (existingBet != null)
            {
                existingBet.amount += betAmount;
            }
            else
            {
                BetData newBetData = new BetData { bet = bet, amount = betAmount };
                playerBets.Add(newBetData);
            }
        }


        public void SetBetGlow(GameObject glow)
        {
            // Switches off the previous glow only when a different one is chosen, so selecting the
            // same glow twice leaves it on.
            if (lastSelectedGlow != null && lastSelectedGlow != glow)
            {
                ResetButton(lastSelectedGlow);
            }
            ApplyGlow(glow);
            lastSelectedGlow = glow;
        }

        void ResetButton(GameObject glow)
        {
            // Only objects named Glow_1 to Glow_8 are switched off; any other name is left as it
            // is.
            switch (glow.name)
            {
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

        void ApplyGlow(GameObject glow)
        {
            // As in ResetButton, only objects named Glow_1 to Glow_8 are switched on.
            switch (glow.name)
            {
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
        public void ClearAllBetAndReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData betData = playerBets[i];
                // The true flag is passed so each chip's amount goes back to the player;
                // ClearPlayerBetsAndNoReturnCoins below passes false instead.
                betData.bet.BackBetAmount(betData.amount, true);
            }
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
            ArrowBets.RefreshAllHighlights();
        }
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData betData = playerBets[i];
                betData.bet.BackBetAmount(betData.amount,false);
            }
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
            ArrowBets.RefreshAllHighlights();
        }

        public void Rebet()
        {
            // The button is disabled before the checks, so it stays off even when there is nothing
            // to rebet or too few coins.
            UIManager.Instance.m_RebetButton.interactable = false;
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }

            // Calculate total bet amount
            float totalBetAmount = 0;
            foreach (var rebetData in playerRebetsBets)
            {
                totalBetAmount += rebetData.amount;
            }

            // Check if player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Apply bets and subtract coins
            foreach (var rebetData in playerRebetsBets)
            {
                // Entries are appended directly rather than merged through AddBets, so a chip that
                // already has a bet in playerBets gets a second entry, and GetTotalBetAmount
                // counts both.
                BetData betData = new BetData { bet = rebetData.bet, amount = rebetData.amount };
                playerBets.Add(betData);
                PlayerData.Instance.SubtractCoins(rebetData.amount);
                // ✅ Update bet chip UI
                rebetData.bet.betAmount += rebetData.amount;
                rebetData.bet.SetCurrentBetAmountOnChips();
               
            }
            ArrowBets.RefreshAllHighlights();

            Debug.Log("Rebet successful!");
        }

        public void StoreRebet()
        {
            // Each entry is copied into a new BetData, so later changes to the current round's
            // amounts do not alter the stored round.
            playerRebetsBets.Clear();
            foreach (var betData in playerPlacedBets)
            {
                BetData newBet = new BetData { bet = betData.bet, amount = betData.amount };
                playerRebetsBets.Add(newBet);              
            }
        }

        public void DoubleBet()
        {
            if (playerBets.Count == 0) return;

            // The loop below works on copies, so AddBets changing playerBets does not alter the
            // list being enumerated.
            List<BetData> betsToProcess = new List<BetData>();

            foreach (var betData in playerBets)
            {
                BetData newBet = new BetData { bet = betData.bet, amount = betData.amount };
                betsToProcess.Add(newBet);

            }
            foreach (var bet in betsToProcess)
            {
                bet.bet.BackBetAmount(-bet.amount,true);
                // Adds the same amount again to the chip's existing entry, so a bet of 5 becomes
                // 10.
                AddBets(bet.bet, bet.amount);
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        public float GetTotalBetAmount()
        {
            float total = 0;
            foreach (var bets in playerBets)
            {
                total += bets.amount;
            }
            return total;
        }

        public string TotalBetToString()
        {
            // Uses float.ToString with the current culture, so a total of 2.5 may appear with a
            // comma in some locales.
            return GetTotalBetAmount().ToString();
        }

        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();

            foreach (var bet in playerBets)
            {
                BetData betData = new BetData();
                betData.bet = bet.bet;
                betData.amount = bet.amount;
                playerPlacedBets.Add(betData);
            }
        }

        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();

            List<string> formattedBetsList = new List<string>();
            List<ApiHandler.SimpleDraw> drawList = new List<ApiHandler.SimpleDraw>();

            foreach (var bet in playerBets)
            {
                BetData betData = new BetData();
                // The draw number is the chip's GameObject name after its first four characters; a
                // name shorter than four characters makes Substring throw.
                string drawNo = bet.bet.name.Substring(4);
                betData.bet = bet.bet;
                betData.amount = bet.amount;

                // Add to playerPlacedBets
                playerPlacedBets.Add(betData);

                // Format: drawno x amount
                string formattedBet = $"{drawNo.ToLower()}x{bet.amount}";
                formattedBetsList.Add(formattedBet);

                ApiHandler.SimpleDraw draw = new ApiHandler.SimpleDraw
                {
                    drawno = drawNo,
                    drawqty = (int)bet.amount,
                    drawtotal = (int)bet.amount
                };

                drawList.Add(draw);
            }

            // Built only for the log line below; the API receives drawList.
            string formattedBets = string.Join(",", formattedBetsList);

            Debug.Log("Formatted Bets: " + formattedBets);

            // Send bets to API
            ApiHandler.Instance.CreateBet(TotalBetToString(), drawList);
            // StoreRebet runs before playerPlacedBets is cleared, because it copies from that
            // list.
            StoreRebet();
            playerPlacedBets.Clear();
            // When the printer is enabled, the current round is cleared right away without giving
            // the coins back, since they were spent on the submitted bet.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                ClearPlayerBetsAndNoReturnCoins();
            }
        }
        public void SetPreviousBetData(BetAmount chip, float amount)
        {
            if (chip == null)
            {
                Debug.LogWarning("⚠️ SetPreviousBetData: chip is null.");
                return;
            }

            AddBets(chip, amount);
            // Unlike AddBets alone, this also raises the chip's own amount and refreshes its
            // label, so the chip and playerBets stay in step.
            chip.betAmount += amount;
            chip.SetCurrentBetAmountOnChips();
        }
        public void SetLastSelectedBet(BetAmount bet)
        {
            lastSelectedBet = bet;
        }

        public void CancelSpecificBet()
        {
            if (lastSelectedBet != null)
            {
                // The chip's whole amount is refunded, its count is set to zero, and every
                // playerBets entry for that chip is removed.
                lastSelectedBet.BackBetAmount(lastSelectedBet.betAmount, true);
                lastSelectedBet.betAmount = 0;
                lastSelectedBet.SetCurrentBetAmountOnChips();
                playerBets.RemoveAll(b => b.bet == lastSelectedBet);
                // Cleared so that a second cancel does nothing until another bet is selected.
                lastSelectedBet = null;
                UIManager.Instance.SetTotalBetPlacedValue();
                ArrowBets.RefreshAllHighlights();
            }
        }


        public void CheckWin(float winValue)
        {
            // Only logs the value; no coins or bets are changed here.
            print("Checkiing Win Value: "+ winValue.ToString());
        }
    }

    /// <summary>
    /// Marked Serializable so the BetData lists can be serialized by Unity and shown in the
    /// Inspector.
    /// </summary>
    [Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }
}
