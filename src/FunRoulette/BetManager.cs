/*
 * Keeps the player's roulette bets as BetData entries, one per table spot, and moves them between
 * three lists: playerBets for the round being built, playerPlacedBets as a short-lived copy, and
 * playerRebetsBets for the round that Rebet can place again. Spot clicks go through
 * UpdateBetAmount, which adds to the stake already on a spot, while SetBetAmountExact overwrites
 * the stake when earlier bets are restored. CheckPlayerPlacedBets turns playerBets into one draw
 * per number for ApiHandler.CreateBet and then saves the round for rebetting. The class also
 * tracks the picked chip value and its glow, cancels one spot or the whole table, and writes a
 * hover hint for each spot on the board.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using Newtonsoft.Json;
using UnityEngine.UI;
using Firebase.Database;

namespace FunRoulette
{
    public class BetManager : MonoBehaviour
    {

        /// <summary>
        /// Stake of the chip currently picked. It is the amount for the next click on a spot. Awake
        /// sets it to 1, and DoubleBet changes it only while its loop runs.
        /// </summary>
        public float currentBetAmount;
        public static BetManager Instance { get; private set; }
        /// <summary>
        /// Bets of the round being built. UpdateBetAmount and SetBetAmountExact keep at most one
        /// entry per BetAmount, but Rebet appends its copies without looking for an existing entry.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();

        /// <summary>
        /// Scratch copy of playerBets, filled by AddPlayerPrevBet and CheckPlayerPlacedBets and
        /// read by StoreRebet. CheckPlayerPlacedBets empties it again once the round is sent.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();

        /// <summary>
        /// Last round kept for Rebet. Only StoreRebet rebuilds it, using copies with their own
        /// betValues lists, so later changes to playerBets entries leave it as it was.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();
        /// <summary>
        /// Glow that counts as selected before any chip is picked. Awake copies it into
        /// lastSelectedGlow, so the first SetBetGlow call with another glow switches it off.
        /// </summary>
        public GameObject DefaultLastSelectedGlow;
        private GameObject lastSelectedGlow;
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // A second BetManager destroys its whole GameObject and returns, so it neither
                // replaces Instance nor resets the defaults below.
                Destroy(gameObject);
                return;
            }

            // A chip of 1 is picked until SetCurrentBet is called.
            currentBetAmount = 1f;
            lastSelectedGlow = DefaultLastSelectedGlow;
        }

        public void SetCurrentBet(float value)
        {
            // The click sound plays only while the printer flag is off; the stake changes either
            // way.
            if (!ApiHandler.Instance.isPrinterEnabled)
                SoundManager.Instance.PlayButtonClickSound();
            currentBetAmount = value;
        }
        public void UpdateBetAmount(BetAmount bet, float betAmount)
        {
            // Spots are matched by reference to the BetAmount, so two clicks on one spot grow a
            // single entry: 5 then 10 leaves one entry of 15.
            var existingBet = playerBets.Find(b => b.bet == bet);
            if (existingBet != null)
            {
                existingBet.amount += betAmount;
                return;
            }
            else
            {
                // A new entry copies the spot's BetValues into a list of its own, so later changes
                // to the spot's list do not reach the stored bet.
                BetData bet1 = new BetData
                {
                    bet = bet,
                    amount = betAmount,
                    betValues = new List<float>(bet.BetValues)
                };
                playerBets.Add(bet1);
            }
        }
        public void SetBetGlow(GameObject glow)
        {
            // Switching to a different glow turns the old one off first. Picking the same glow
            // again only applies it again.
            if (lastSelectedGlow != null && lastSelectedGlow != glow)
            {
                ResetButton(lastSelectedGlow);  // Reset the previous button
            }

            ApplyGlow(glow);  // Apply glow to the new button
            lastSelectedGlow = glow;  // Update last selected button
        }

        /// <summary>
        /// Only objects named Glow_1 to Glow_8 are switched off; a glow with any other name stays
        /// as it is.
        /// </summary>
        void ResetButton(GameObject glow)
        {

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

        /// <summary>
        /// Only objects named Glow_1 to Glow_8 are switched on, so a glow with any other name never
        /// lights, although SetBetGlow still records it as the last one.
        /// </summary>
        void ApplyGlow(GameObject glow)
        {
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


        /// <summary>
        /// Hands every stake back through its spot with true as the second argument, which is the
        /// only difference from ClearPlayerBetsAndNoReturnCoins. It then empties the list and
        /// refreshes the total shown. The rebet round is left untouched.
        /// </summary>
        public void ClearAllBetAndReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                var bet = playerBets[i];
                bet.bet.BackBetAmount(bet.amount, true);
            }
            playerBets.Clear();


            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Same walk as ClearAllBetAndReturnCoins, but it passes false to BackBetAmount before
        /// emptying playerBets and refreshing the total.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                var bet = playerBets[i];
                bet.bet.BackBetAmount(bet.amount, false);
            }
            playerBets.Clear();


            UIManager.Instance.SetTotalBetPlacedValue();
        }

        public void Rebet()
        {
            // The button is disabled before any check, so it stays off even when there is nothing
            // to rebet or too few coins.
            UIManager.Instance.m_RebetButton.interactable = false;
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }
            UIManager.Instance.GlowBetOk(true);
            // The whole stored round must be affordable at once. With stakes of 10 and 25 and only
            // 30 coins, the total of 35 fails and nothing is placed.
            float totalRebetAmount = 0f;
            foreach (BetData betdata in playerRebetsBets)
            {
                totalRebetAmount += betdata.amount;
            }

            if (PlayerData.Instance.GetTotalCoins() < totalRebetAmount)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Each stored bet is appended as a fresh copy, its stake is taken from the coins and
            // added to the spot's own betAmount, and the chips on that spot are redrawn.
            foreach (BetData betdata in playerRebetsBets)
            {
                BetData bet1 = new BetData
                {
                    bet = betdata.bet,
                    amount = betdata.amount,
                    betValues = new List<float>(betdata.betValues)
                };
                playerBets.Add(bet1);

                // Update player coins
                PlayerData.Instance.SubtractCoins(betdata.amount);

                betdata.bet.betAmount += betdata.amount;
                betdata.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("Rebet successful!");


        }
        /// <summary>
        /// Replaces the rebet round with copies of playerPlacedBets. It has to run while that list
        /// still holds the round, as CheckPlayerPlacedBets and SetPreviousBetData both do.
        /// </summary>
        public void StoreRebet()
        {
            playerRebetsBets.Clear();
            foreach (BetData betdata in playerPlacedBets)
            {
                BetData bet1 = new BetData
                {
                    bet = betdata.bet,
                    amount = betdata.amount,
                    betValues = new List<float>(betdata.betValues)
                };
                playerRebetsBets.Add(bet1);
            }
        }

        /// <summary>
        /// Works from a snapshot because AddBet changes the playerBets entries while this loop
        /// runs. Each spot takes its own stake again through its own add path, with that stake as
        /// the chip, so the coins, the 5000 limit and the chips on the spot hold as for a click;
        /// the picked chip is put back after.
        /// </summary>
        public void DoubleBet()
        {
            if (playerBets.Count == 0)
            {
                return;
            }

            // The snapshot holds only each spot and its stake, because the second loop reads only
            // those two fields.
            List<BetData> newBets = new List<BetData>();
            foreach (BetData betdata in playerBets)
            {
                BetData bet1 = new BetData
                {
                    bet = betdata.bet,
                    amount = betdata.amount
                };
                newBets.Add(bet1);
            }

            float pickedBetAmount = currentBetAmount;
            foreach (BetData betdata in newBets)
            {
                currentBetAmount = betdata.amount;
                betdata.bet.AddBet();
            }
            currentBetAmount = pickedBetAmount;
            // Total is refreshed once, after every spot has been added to.
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Sum of the stakes in playerBets; it is 0 when the list is empty.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float totalBetAmount = 0;
            foreach (BetData betdata in playerBets)
            {
                totalBetAmount += betdata.amount;
            }
            return totalBetAmount;
        }

        public string TotalBetToString()
        {
            // Uses float's default ToString, which follows the current culture; for example, 25
            // becomes "25".
            return GetTotalBetAmount().ToString();
        }

        /// <summary>
        /// Rebuilds playerPlacedBets as copies of playerBets, each with its own betValues list,
        /// dropping whatever the list held before.
        /// </summary>
        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();
            foreach (BetData betdata in playerBets)
            {
                BetData bet1 = new BetData
                {
                    bet = betdata.bet,
                    amount = betdata.amount,
                    betValues = new List<float>(betdata.betValues)
                };
                playerPlacedBets.Add(bet1);
            }
        }

        /// <summary>
        /// Submits the round. It copies playerBets into playerPlacedBets, splits each stake evenly
        /// over the numbers it covers, sends the total and the draws to ApiHandler.CreateBet,
        /// stores the round for Rebet and clears the scratch list. playerBets itself is not emptied
        /// here.
        /// </summary>
        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();

            List<string> betDescriptions = new List<string>();
            List<ApiHandler.SimpleDraw> draws = new List<ApiHandler.SimpleDraw>();

            // Fill playerPlacedBets
            foreach (BetData betdata in playerBets)
            {
                BetData bet1 = new BetData
                {
                    bet = betdata.bet,
                    amount = betdata.amount,
                    betValues = new List<float>(betdata.betValues)
                };
                playerPlacedBets.Add(bet1);

                // Numbers & qty
                int betCount = betdata.betValues.Count;
                // Each number gets an equal share: a stake of 10 on four numbers gives 2.5 per
                // number. A bet with no numbers gets 0 and adds no draws.
                float qtyPerBet = betCount > 0 ? betdata.amount / betCount : 0;

                // Format values (00 and numbers)
                List<string> numberStrings = new List<string>();
                foreach (float val in betdata.betValues)
                {
                    // In betValues, 37 is written as "00". Other values use float ToString, so 5
                    // becomes "5".
                    if (Mathf.Approximately(val, 37f))
                        numberStrings.Add("00");
                    else
                        numberStrings.Add(val.ToString());
                }
                string numbersCombined = string.Join("-", numberStrings);
                // For example, numbers 1, 2, 4 and 5 with a stake of 10 give "1-2-4-5x2.5". The
                // joined list is only logged below.
                betDescriptions.Add($"{numbersCombined}x{qtyPerBet}");

                // Build SimpleDraw for each individual number
                foreach (float val in betdata.betValues)
                {
                    // One draw per number, using the per-number share as both quantity and total
                    // and the bet's whole number list as label. The stake of 10 above becomes four
                    // draws of 2.5, each labelled "1-2-4-5".
                    ApiHandler.SimpleDraw simpleDraw = new ApiHandler.SimpleDraw
                    {
                        drawno = Mathf.Approximately(val, 37f) ? "00" : ((int)val).ToString(),
                        drawqty = qtyPerBet, // same qty per number
                        drawtotal = qtyPerBet,
                        label = numbersCombined // all numbers of this bet
                    };
                    draws.Add(simpleDraw);
                }

            }

            string formattedBets = string.Join(",", betDescriptions);
            Debug.Log("Formatted Bets: " + formattedBets);

            // Send all data

            ApiHandler.Instance.CreateBet(TotalBetToString(), draws);
            // StoreRebet reads playerPlacedBets, so it must run before the clear on the next line.
            StoreRebet(); // for rebet

            playerPlacedBets.Clear();
        }


        /// <summary>
        /// Restores an earlier stake on one spot. It overwrites the spot's playerBets entry, sets
        /// the spot's own betAmount, and then copies playerBets through playerPlacedBets into the
        /// rebet round, so Rebet can place it again. A null chip is logged and ignored.
        /// </summary>
        public void SetPreviousBetData(BetAmount chip, float amount)
        {
            if (chip == null)
            {
                Debug.LogWarning("⚠️ SetPreviousBetData: BetAmount is null.");
                return;
            }

            // Add to playerBets list (target UI)
            SetBetAmountExact(chip, amount);

            // Add to chip's internal storage (visual)
            chip.betAmount = amount; // This will update the chip's displayed amount
            chip.SetCurrentBetAmountOnChips();

            Debug.LogError($"✅ SetPreviousBetData → {chip.name}, Amount: {amount}");

            AddPlayerPrevBet();

            StoreRebet();
        }


        /// <summary>
        /// Unlike UpdateBetAmount, this replaces the stake: an entry of 15 set to 40 becomes 40,
        /// not 55.
        /// </summary>
        public void SetBetAmountExact(BetAmount bet, float betAmount)
        {
            var existingBet = playerBets.Find(b => b.bet == bet);

            if (existingBet != null)
            {
                existingBet.amount = betAmount; // 🔥 overwrite
            }
            else
            {
                BetData newBet = new BetData
                {
                    bet = bet,
                    amount = betAmount,
                    betValues = new List<float>(bet.BetValues)
                };
                playerBets.Add(newBet);
            }
        }

        /// <summary>
        /// Spot chosen for CancelSpecificBet. SetLastSelectedBet sets it, and one cancel clears it.
        /// </summary>
        private BetAmount lastSelectedBet;

        public void SetLastSelectedBet(BetAmount bet)
        {
            lastSelectedBet = bet;
        }

        /// <summary>
        /// Gives back the spot's full betAmount with true, zeroes it, redraws its chips and removes
        /// every playerBets entry for that spot. With no spot selected nothing happens, so a second
        /// call in a row does nothing.
        /// </summary>
        public void CancelSpecificBet()
        {
            if (lastSelectedBet != null)
            {
                // Remove from player bets
                lastSelectedBet.BackBetAmount(lastSelectedBet.betAmount, true);

                lastSelectedBet.betAmount = 0;
                lastSelectedBet.SetCurrentBetAmountOnChips();
                playerBets.RemoveAll(b => b.bet == lastSelectedBet);

                lastSelectedBet = null; // Clear reference

                UIManager.Instance.SetTotalBetPlacedValue();
            }
        }

        /// <summary>
        /// Only logs the value passed in.
        /// </summary>
        public void CheckWin(float winValue)
        {
            print("Checkiing Win Value: " + winValue.ToString());
        }


        /// <summary>
        /// Parses an HTML-style hex string with Unity's ColorUtility and returns the colour it
        /// produced.
        /// </summary>
        private Color HexToColor(string hex)
        {
            Color color;
            ColorUtility.TryParseHtmlString(hex, out color);
            return color;
        }


        /// <summary>
        /// Picks the hint text and colour from the hovered object's name. A name that is not listed
        /// empties the text but keeps the last colour.
        /// </summary>
        public void HoverMessageBox(GameObject gameObject)
        {
            TextMeshProUGUI bottomMessageBox2 = UIManager.Instance.m_BottomMessageBox;

            switch (gameObject.name)
            {
                // 🎯 Straight Up Bets
                case "MBet_1":
                case "MBet_2":
                case "MBet_3":
                case "MBet_4":
                case "MBet_5":
                case "MBet_6":
                case "MBet_7":
                case "MBet_8":
                case "MBet_9":
                case "MBet_10":
                case "MBet_11":
                case "MBet_12":
                case "MBet_13":
                case "MBet_14":
                case "MBet_15":
                case "MBet_16":
                case "MBet_17":
                case "MBet_18":
                case "MBet_19":
                case "MBet_20":
                case "MBet_21":
                case "MBet_22":
                case "MBet_23":
                case "MBet_24":
                case "MBet_25":
                case "MBet_26":
                case "MBet_27":
                case "MBet_28":
                case "MBet_29":
                case "MBet_30":
                case "MBet_31":
                case "MBet_32":
                case "MBet_33":
                case "MBet_34":
                case "MBet_35":
                case "MBet_36":
                    bottomMessageBox2.text = "This is Straight Bet Win Points = Bet x 36";
                    bottomMessageBox2.color = HexToColor("#E53935");
                    break;

                // 🎯 Column Bets
                case "Bet_2to1(1)":
                case "Bet_2to1(2)":
                case "Bet_2to1(3)":
                    bottomMessageBox2.text = "This is Column Bet Win Points = Bet x 3";
                    bottomMessageBox2.color = HexToColor("#E53935");
                    break;

                // 🎯 Square Bets
                case "MLBet_Row_14":
                case "MLBet_Row_15":
                case "MLBet_Row_16":
                case "MLBet_Row_17":
                case "MLBet_Row_18":
                case "MLBet_Row_19":
                case "MLBet_Row_20":
                case "MLBet_Row_21":
                case "MLBet_Row_22":
                case "MLBet_Row_23":
                case "MLBet_Row_24":
                case "MLBet_Row_38":
                case "MLBet_Row_39":
                case "MLBet_Row_40":
                case "MLBet_Row_41":
                case "MLBet_Row_42":
                case "MLBet_Row_43":
                case "MLBet_Row_44":
                case "MLBet_Row_45":
                case "MLBet_Row_46":
                case "MLBet_Row_47":
                case "MLBet_Row_48":
                    bottomMessageBox2.text = "This is Square Bet Win Points = Bet x 9";
                    bottomMessageBox2.color = HexToColor("#0103e1");
                    break;

                // 🎯 Split Bets
                case "MLBet_Row_2":
                case "MLBet_Row_3":
                case "MLBet_Row_4":
                case "MLBet_Row_5":
                case "MLBet_Row_6":
                case "MLBet_Row_7":
                case "MLBet_Row_8":
                case "MLBet_Row_9":
                case "MLBet_Row_10":
                case "MLBet_Row_11":
                case "MLBet_Row_12":
                case "MLBet_Row_26":
                case "MLBet_Row_27":
                case "MLBet_Row_28":
                case "MLBet_Row_29":
                case "MLBet_Row_30":
                case "MLBet_Row_31":
                case "MLBet_Row_32":
                case "MLBet_Row_33":
                case "MLBet_Row_34":
                case "MLBet_Row_35":
                case "MLBet_Row_36":
                case "MLBet_Row_50":
                case "MLBet_Row_51":
                case "MLBet_Row_52":
                case "MLBet_Row_53":
                case "MLBet_Row_54":
                case "MLBet_Row_55":
                case "MLBet_Row_56":
                case "MLBet_Row_57":
                case "MLBet_Row_58":
                case "MLBet_Row_59":
                case "MLBet_Row_60":
                    bottomMessageBox2.text = "This is Split Bet Win Points = Bet x 18";
                    bottomMessageBox2.color = HexToColor("#2979FF");
                    break;

                // 🎯 Line Bets
                case "MLBet_Row_62":
                case "MLBet_Row_63":
                case "MLBet_Row_64":
                case "MLBet_Row_65":
                case "MLBet_Row_66":
                case "MLBet_Row_67":
                case "MLBet_Row_68":
                case "MLBet_Row_69":
                case "MLBet_Row_70":
                case "MLBet_Row_71":
                case "MLBet_Row_72":
                    bottomMessageBox2.text = "This is Line Bet Win points = Bet x 6";
                    bottomMessageBox2.color = HexToColor("#2979FF");
                    break;


                // 🎯 Five Number Bet
                case "MLBet_Row_61":
                    bottomMessageBox2.text = "This is Five Number Bet Win Points = Bet x 7";
                    bottomMessageBox2.color = HexToColor("#E53935");
                    break;

                // These single row spots are listed on their own because their wording or
                // multiplier differs from the groups above.
                case "MLBet_Row_1":
                    bottomMessageBox2.text = "This is Split Bet Win Points bet x 18";
                    bottomMessageBox2.color = HexToColor("#2979FF");
                    break;
                case "MLBet_Row_13":
                    bottomMessageBox2.text = "This is Straight Bet Win Points = Bet x 12";
                    bottomMessageBox2.color = HexToColor("#E53935");
                    break;
                case "MLBet_Row_25":
                    bottomMessageBox2.text = "This is Straight Bet Win Points = Bet x 12";
                    bottomMessageBox2.color = HexToColor("#E53935");
                    break;
                case "MLBet_Row_37":
                    bottomMessageBox2.text = "This is Straight Bet Win Points = Bet x 12";
                    bottomMessageBox2.color = HexToColor("#E53935");
                    break;
                case "MLBet_Row_49":
                    bottomMessageBox2.text = "This is Split Bet Win Points = Bet x 18";
                    bottomMessageBox2.color = HexToColor("#2979FF");
                    break;
                // 🎯 Dozen Bets
                case "Bet_1to12":
                case "Bet_2to12":
                case "Bet_3to12":
                    bottomMessageBox2.text = "This is Dozen Bet Win Points = Bet x 3";
                    bottomMessageBox2.color = HexToColor("#E53935");
                    break;

                case "Bet_1to18":
                    bottomMessageBox2.text = "This is 1 to 18 Bet Win Points = Bet x 2";
                    bottomMessageBox2.color = HexToColor("#E53935");
                    break;
                case "Bet_Even":
                    bottomMessageBox2.text = "This is Even Bet Win Points = Bet x 2";
                    bottomMessageBox2.color = HexToColor("#E53935");
                    break;
                case "Bet_AllRed":
                    bottomMessageBox2.text = "This is Red Bet Win Points = Bet x 2";
                    bottomMessageBox2.color = HexToColor("#E53935");
                    break;
                case "Bet_Black":
                    bottomMessageBox2.text = "This is Black Bet Win Points = Bet x 2";
                    bottomMessageBox2.color = HexToColor("#2979FF");
                    break;
                case "Bet_Odd":
                    bottomMessageBox2.text = "This is Odd Bet Win Points = Bet x 2";
                    bottomMessageBox2.color = HexToColor("#2979FF");
                    break;
                case "Bet_19to36":
                    bottomMessageBox2.text = "This is 19 to 36 Bet Win Points = Bet x 2";
                    bottomMessageBox2.color = HexToColor("#2979FF");
                    break;
                // H1 Split Bets
                case "H1Bet_Row_1":
                case "H1Bet_Row_2":
                case "H1Bet_Row_3":
                case "H1Bet_Row_4":
                case "H1Bet_Row_5":
                case "H1Bet_Row_6":
                case "H1Bet_Row_7":
                case "H1Bet_Row_8":
                case "H1Bet_Row_9":
                case "H1Bet_Row_10":
                case "H1Bet_Row_11":
                case "H1Bet_Row_12":
                // H2 Split Bets
                case "H2Bet_Row_1":
                case "H2Bet_Row_2":
                case "H2Bet_Row_3":
                case "H2Bet_Row_4":
                case "H2Bet_Row_5":
                case "H2Bet_Row_6":
                case "H2Bet_Row_7":
                case "H2Bet_Row_8":
                case "H2Bet_Row_9":
                case "H2Bet_Row_10":
                case "H2Bet_Row_11":
                case "H2Bet_Row_12":
                    bottomMessageBox2.text = "This is Split Bet Win Points = Bet x 18";
                    bottomMessageBox2.color = HexToColor("#2979FF");
                    break;

                case "BLBet_Row_1":
                case "BLBet_Row_2":
                case "BLBet_Row_3":
                case "BLBet_Row_4":
                case "BLBet_Row_5":
                case "BLBet_Row_6":
                case "BLBet_Row_7":
                case "BLBet_Row_8":
                case "BLBet_Row_9":
                case "BLBet_Row_10":
                case "BLBet_Row_11":
                case "BLBet_Row_12":
                    bottomMessageBox2.text = "This is Street Bet Win Points = Bet x 12";
                    bottomMessageBox2.color = HexToColor("#E53935");
                    break;

                default:
                    bottomMessageBox2.text = "";
                    break;
            }
        }



    }


    /// <summary>
    /// Serializable, so Unity can store and show these entries in the inspector lists. Each entry
    /// is one stake on one spot, together with the numbers that spot covers.
    /// </summary>
    [Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
        /// <summary>
        /// The value 37 in this list is sent and shown as "00".
        /// </summary>
        public List<float> betValues = new List<float>(); // actual numbers for this bet
    }
}
