/*
 * Tracks the player's stakes on a betting board as BetData entries, each pairing a BetAmount cell
 * with an amount, and moves them through placement, submission and replay. Stakes enter playerBets
 * through AddBets, the bulk "All..." button handlers, Rebet, DoubleBet or RebuildPreviousBets; the
 * bulk handlers and Rebet charge coins through PlayerData, raise each cell's own betAmount and
 * refresh its chips. CheckPlayerPlacedBets turns the numbered stakes into ApiHandler draw entries
 * and sends them as a normal or advance bet. It then snapshots playerBets into playerRebetsBets
 * for a later Rebet and empties playerBets without refunding. The class keeps one static Instance
 * and calls the UIManager, PlayerData, SoundManager and ApiHandler singletons directly, so those
 * must exist when its methods run.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
namespace BraleTra
{
    /// <summary>
    /// Row and column line totals are summed from the cells' betAmount values, not from playerBets,
    /// and written to the TextMeshPro labels by the PrintAll...GrandTotal methods.
    /// </summary>
    public class BetManager : MonoBehaviour
    {
        /// <summary>
        /// The current round's unsent stakes. AddBets and the bulk handlers merge by cell, so they
        /// keep one entry per cell, but Rebet and RebuildPreviousBets append without merging, so a
        /// cell can appear more than once.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();
        /// <summary>
        /// Filled by AddPlayerPrevBet and by CheckPlayerPlacedBets; CheckPlayerPlacedBets clears it
        /// again before it returns.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();
        /// <summary>
        /// Copy of the last submitted playerBets, taken by StoreRebet and replayed by Rebet.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();

        /// <summary>
        /// Set by the first BetManager to run Awake; later instances destroy their own GameObject.
        /// </summary>
        public static BetManager Instance { get; private set; }



        /// <summary>
        /// Chip value added to every cell by the bulk handlers and used in their coin checks; set
        /// through SetCurrentBet, 10 at start.
        /// </summary>
        public float currentBetAmount;
        /// <summary>
        /// The chip highlight object that ScaleBetButton last activated, so the next call can hide
        /// it.
        /// </summary>
        GameObject previousBetButton;
        /// <summary>
        /// Highlight shown for the starting chip in Awake; it must be assigned, because
        /// ScaleBetButton calls SetActive on it.
        /// </summary>
        public GameObject currentBetButton;

        /// <summary>
        /// Cell groups behind the bulk buttons; the handlers read only the bet field of these
        /// entries. allBottom1 to allBottom4 feed the Hearts, Clubs, Diamonds and Spades handlers.
        /// </summary>
        [Header("All Special Bets")]
        public List<BetData> allBottom1 = new List<BetData>();
        /// <summary>
        /// Placed by AllClubsButtonsClicked and totalled into m_Bottom2Text.
        /// </summary>
        public List<BetData> allBottom2 = new List<BetData>();
        /// <summary>
        /// Placed by AllDiamondsButtonsClicked and totalled into m_Bottom3Text.
        /// </summary>
        public List<BetData> allBottom3 = new List<BetData>();
        /// <summary>
        /// Placed by AllSpadesButtonsClicked and totalled into m_Bottom4Text.
        /// </summary>
        public List<BetData> allBottom4 = new List<BetData>();

        /// <summary>
        /// allLeft1 to allLeft3 feed the Jacks, Queens and Kings handlers and have line labels;
        /// allLeft4 feeds AllAcesButtonsClicked and has no label or total method.
        /// </summary>
        [Space]

        public List<BetData> allLeft1 = new List<BetData>();
        public List<BetData> allLeft2 = new List<BetData>();
        public List<BetData> allLeft3 = new List<BetData>();
        public List<BetData> allLeft4 = new List<BetData>();
        /// <summary>
        /// The colour, parity and whole-board groups have their own handlers but no line label and
        /// no clicked flag.
        /// </summary>
        [Space]
        public List<BetData> allRed = new List<BetData>();
        public List<BetData> allBlack = new List<BetData>();
        public List<BetData> allOdd = new List<BetData>();
        public List<BetData> allEven = new List<BetData>();

        /// <summary>
        /// Every cell placed by AllBetsButtonClicked.
        /// </summary>
        public List<BetData> allBets = new List<BetData>();


        /// <summary>
        /// Line total labels; a total of zero or less is shown as an empty string.
        /// </summary>
        [Space (20)]
        public TextMeshProUGUI m_Left1Text;
        public TextMeshProUGUI m_Left2Text;
        public TextMeshProUGUI m_Left3Text;


        public TextMeshProUGUI m_Bottom1Text;
        public TextMeshProUGUI m_Bottom2Text;
        public TextMeshProUGUI m_Bottom3Text;
        public TextMeshProUGUI m_Bottom4Text;



        /// <summary>
        /// Each flag is set true by its handler after a placement passes the coin check; no method
        /// in this class sets any of them back to false.
        /// </summary>
        [HideInInspector] public bool isBottom1Clicked;
        [HideInInspector] public bool isBottom2Clicked;
        [HideInInspector] public bool isBottom3Clicked;
        [HideInInspector] public bool isBottom4Clicked;
        [HideInInspector] public bool isLeft1Clicked;
        [HideInInspector] public bool isLeft2Clicked;
        [HideInInspector] public bool isLeft3Clicked;


        



        /// <summary>
        /// Only the first BetManager to wake is kept as Instance; a later one destroys its
        /// GameObject and returns before it touches any state. The kept one starts at a stake of 10
        /// and shows currentBetButton. SetCurrentBet plays a sound through SoundManager.Instance,
        /// so that singleton must already exist when this runs.
        /// </summary>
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

            SetCurrentBet(10f);
            ScaleBetButton(currentBetButton);
        }

        /// <summary>
        /// Selecting a chip stores its value and, if UIManager is in remove mode, calls
        /// ToggleRemoveMode. The toggle is reached only while isRemoveMode is set, and the null
        /// check lets this run from Awake before UIManager exists.
        /// </summary>
        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayButtonClickSound();
            currentBetAmount = value;

            if (UIManager.Instance != null && UIManager.Instance.isRemoveMode)
            {
                UIManager.Instance.ToggleRemoveMode();
            }
        }

        /// <summary>
        /// Merges a stake into playerBets by cell reference; for example, 10 then 20 on the same
        /// cell gives a single entry of 30. It does not charge coins, change the cell's betAmount
        /// or refresh chips, so the caller must do those.
        /// </summary>
        public void AddBets(BetAmount bet, float betAmount)
        {

            // Check if the same bet already exists
            BetData existingBet = playerBets.Find(b => b.bet == bet);

            if (existingBet != null)
            {
                // Update the bet amount instead of adding a new entry
                existingBet.amount += betAmount;
            }
            else
            {
                // Add a new bet if it doesn't exist
                BetData newBet = new BetData { bet = bet, amount = betAmount };
                playerBets.Add(newBet);
            }
        }

        /// <summary>
        /// Keeps only one chip highlight visible: the previous one is hidden unless it is the same
        /// object, then the given one is shown and remembered.
        /// </summary>
        public void ScaleBetButton(GameObject button)
        {
            if (previousBetButton != null && previousBetButton != button)
            {
                previousBetButton.SetActive(false);
            }

            button.SetActive(true);
            previousBetButton = button;
        }

        /// <summary>
        /// Undoes the round's stakes. Each entry is handed back to its cell through BackBetAmount,
        /// asking for a coin return only for non-special cells, and the list is cleared afterwards.
        /// Clearing must come after the loop, because the loop reads each entry's amount.
        /// </summary>
        public void ClearAllBetAndReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData currentBet = playerBets[i];


                bool givePlayerCoins = !(currentBet.bet.isSpecialBet);
                currentBet.bet.BackBetAmount(currentBet.amount, givePlayerCoins);

            }

            playerBets.Clear();
            // Refreshes the total only after the list is empty, so the shown value reflects the
            // cleared stakes.
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Same walk as ClearAllBetAndReturnCoins, but the return flag is always false and the UI
        /// total is not refreshed. CheckPlayerPlacedBets calls it after sending a bet, so coins
        /// already charged stay spent.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData currentBet = playerBets[i];
                currentBet.bet.BackBetAmount(currentBet.amount, false);

            }

            playerBets.Clear();
        }


        /// <summary>
        /// Replays the last submitted stakes on top of the current ones. The button is disabled
        /// first, so it stays off even when the replay is empty or rejected below.
        /// </summary>
        public void Rebet()
        {
            UIManager.Instance.m_RebetButton.interactable = false;
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }
            // sumOfBets adds every stored amount, special cells included, and feeds the coin check
            // below.
            float sumOfBets = 0;
            foreach (BetData previousBet in playerRebetsBets)
            {
                sumOfBets += previousBet.amount;
                // For each stored entry, the cell's current betAmount plus every stored amount for
                // that cell must not exceed 10000. For example, a cell at 9990 with one stored
                // entry of 20 gives 10010, so the whole rebet is abandoned before anything
                // changes.
                if (previousBet.bet.betAmount + playerRebetsBets.Where(b => b.bet == previousBet.bet).Sum(b => b.amount) > 10000)
                {
                    Debug.Log("Bet limit reached, cannot rebet!");
                    return;
                }
            }

            // The coin check multiplies by advanceDrawTotal, floored at 1: stored stakes of 50
            // with advanceDrawTotal 3 need at least 150 coins.
            if (PlayerData.Instance.GetTotalCoins() < sumOfBets * Mathf.Max(1, UIManager.Instance.advanceDrawTotal))
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            // Each stored entry is appended as a new BetData rather than merged, so a cell already
            // in playerBets gets a second entry.
            foreach (BetData previousBet in playerRebetsBets)
            {
                // Reapply the previous bet
                BetData newBet = new BetData
                {
                    bet = previousBet.bet,
                    amount = previousBet.amount
                };

                playerBets.Add(newBet);

                if (!previousBet.bet.isSpecialBet)
                {
                    // Only the single stored amount is subtracted, for non-special cells only.
                    PlayerData.Instance.SubtractCoins(previousBet.amount);
                }
                // The cell's running total is raised so that its chips and the line totals include
                // the replayed stake.
                previousBet.bet.betAmount += previousBet.amount;
                // Update the UI
                previousBet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("Rebet successful!");
        }

        /// <summary>
        /// Replaces playerPlacedBets with fresh BetData copies of playerBets. Later changes to
        /// amounts in playerBets do not reach the copies, but each copy still points to the same
        /// BetAmount cell.
        /// </summary>
        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();
            foreach (BetData previousBet in playerBets)
            {
                BetData newBet = new BetData();
                newBet.bet = previousBet.bet;
                newBet.amount = previousBet.amount;

                playerPlacedBets.Add(newBet);
            }
        }

        /// <summary>
        /// Replaces playerRebetsBets with copies of every playerBets entry, including ones that
        /// CheckPlayerPlacedBets skips when sending. It must run before playerBets is cleared, or
        /// the snapshot would be empty.
        /// </summary>
        public void StoreRebet()
        {
            playerRebetsBets.Clear();
            foreach (BetData previousBet in playerBets)
            {
                BetData newBet = new BetData
                {
                    bet = previousBet.bet,
                    amount = previousBet.amount
                };
                playerRebetsBets.Add(newBet);
            }
        }
        /// <summary>
        /// Stakes the current bets again. Each entry's amount is passed negated to BackBetAmount,
        /// then AddBets adds it to the first playerBets entry for that cell, so a 20 stake becomes
        /// 40. If Rebet left two entries on one cell, both amounts land on the first. No coin check
        /// is made here.
        /// </summary>
        public void DoubleBet()
        {
            if (playerBets.Count == 0) return;

            List<BetData> betsCopy = new List<BetData>(); // Create a copy to prevent modification issues

            // Copy bets into a new list
            foreach (BetData previousBet in playerBets)
            {
                    BetData newBet = new BetData
                {
                    bet = previousBet.bet,
                    amount = previousBet.amount
                };
                betsCopy.Add(newBet);
            }

            // Apply double bet
            foreach (BetData betData in betsCopy)
            {
                // The negated stake is passed, taking coins unless the cell is special. What that
                // does to coins and the cell's own total is decided by BackBetAmount.
                betData.bet.BackBetAmount(-betData.amount, !betData.bet.isSpecialBet);
                // Each cell in the copy already has an entry in playerBets, so AddBets only raises
                // that entry's amount and adds nothing to the list.
                AddBets(betData.bet, betData.amount);
            }

            UIManager.Instance.SetTotalBetPlacedValue(); // Update UI
        }

        /// <summary>
        /// Counts only non-special cells: 30 on a normal cell and 50 on a special cell total 30.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float Sum = 0;
            foreach (BetData previousBet in playerBets)
            {
                if (!previousBet.bet.isSpecialBet)
                {
                    Sum += previousBet.amount;
                }

            }

            return Sum;
        }
        /// <summary>
        /// Uses float.ToString with the current culture's default format.
        /// </summary>
        public string TotalBetToString()
        {
            return GetTotalBetAmount().ToString();
        }

        /// <summary>
        /// Sends the round's numbered stakes to the server and ends the round. Cells are filtered
        /// by GameObject name, not by isSpecialBet. The sent total and entries come only from the
        /// stakes that pass both filters.
        /// </summary>
        public void CheckPlayerPlacedBets(bool isAdvanceDraw)
        {
            playerPlacedBets.Clear(); // Clear before adding new ones
            List<ApiHandler.SimpleDraw> simpleBets = new List<ApiHandler.SimpleDraw>();

            // Stakes on cells with these exact names are left out of the request and the total.
            HashSet<string> specialBetNames = new HashSet<string>
            {
                "AllAceBet", "AllHeartBet", "AllSpadeBet", "AllDiamondBet",
                "AllClubsBet", "AllJacksBet", "AllQueensBet", "AllKingsBet"
            };


            float totalBetValue = 0;
            foreach (BetData bet in playerBets)
            {
                string name = bet.bet.name;

                // Skip special bets
                if (specialBetNames.Contains(name)) continue;

                // Split name into two parts: [0] First word, [1] The number (Ticket value)
                string[] parts = name.Split('_');

                if (parts.Length != 2)
                {
                    Debug.LogWarning($"Invalid bet name format: {name}");
                    continue;
                }

                string betNumber = parts[1]; // Ticket value

                BetData temp = new BetData();
                temp.bet = bet.bet;
                temp.amount = bet.amount;

                // playerPlacedBets briefly mirrors what is sent; it is cleared again at the end of
                // this method.
                playerPlacedBets.Add(temp);
                // The stake goes into qty, drawtotal and label. For a 30-coin stake on "Cell_7",
                // the entry is drawno "7", qty 30, drawtotal 30, label "30".
                simpleBets.Add(new ApiHandler.SimpleDraw { drawno = betNumber, qty = bet.amount, drawtotal = bet.amount, label = bet.amount.ToString() });
                // totalBetValue includes only sent stakes, so skipped special or malformed cells
                // do not count.
                totalBetValue += bet.amount;
            }
            // The same total string and entry list go to either call; the flag only chooses which
            // ApiHandler request is made.
            if (isAdvanceDraw)
            {
                ApiHandler.Instance.CreateAdvanceBet(totalBetValue.ToString(), simpleBets);
            }
            else
            {
                ApiHandler.Instance.CreateNormalBet(totalBetValue.ToString(), simpleBets);
            }
            // The snapshot comes before the clear, because ClearPlayerBetsAndNoReturnCoins empties
            // playerBets.
            StoreRebet();

            playerPlacedBets.Clear();
            // No coins are returned here; the stakes stay spent after submission.
            ClearPlayerBetsAndNoReturnCoins();
        }

        /// <summary>
        /// Restores stakes from server records. It first clears and refunds the current round.
        /// Then, for each record, it stakes sumDrawQty on the first non-special button whose name
        /// ends in "_" plus drawno, so drawno "7" matches "Cell_7" but not "Cell_17".
        /// </summary>
        public void RebuildPreviousBets(List<ApiHandler.PreviousBetData> previousBets)
        {
            ClearAllBetAndReturnCoins();

            foreach (ApiHandler.PreviousBetData previousBet in previousBets)
            {
                string drawNo = previousBet.drawno;
                // sumDrawQty is an int and is used as the float stake unchanged.
                int qty = previousBet.sumDrawQty;

                // Find matching button in the UI
                foreach (Button button in UIManager.Instance.m_BetableButtons)
                {
                    BetAmount betAmount = button.GetComponent<BetAmount>();

                    // A record with no matching button adds nothing and is dropped silently.
                    if (betAmount != null && !betAmount.isSpecialBet && betAmount.name.EndsWith("_" + drawNo))
                    {
                        float trueAmount = qty;

                        BetData tempData = new BetData();
                        tempData.bet = betAmount;
                        tempData.amount = trueAmount;

                        // Appended without merging, so repeated drawno values give separate
                        // entries; no coins are charged here.
                        playerBets.Add(tempData);

                        betAmount.betAmount += trueAmount;
                        betAmount.SetCurrentBetAmountOnChips();
                        // Only the first matching button gets the stake.
                        break;
                    }
                }
            }

            UIManager.Instance.SetTotalBetPlacedValue(); // Update Total Bet
        }

        /// <summary>
        /// Only logs the value; it changes no state.
        /// </summary>
        public void CheckWin(float winValue)
        {

            print("Checkiing Win Value: " + winValue);
        }

        /// <summary>
        /// Sums the cells' running betAmount, not the BetData amount fields, so the label shows
        /// everything on those cells, including stakes placed through other buttons or Rebet.
        /// </summary>
        public void PrintAllBottom1GrandTotal()
        {
            float grandTotal = 0; // Variable to store total

            foreach (BetData betData in allBottom1)
            {
                grandTotal += betData.bet.betAmount; // Sum all bet amounts
            }

            Debug.Log($"[ALL HEARTS - Bottom1] Grand Total: {grandTotal}"); // Print the total
            // A total of zero or less blanks the label instead of showing "0".
            m_Bottom1Text.text = grandTotal > 0 ? grandTotal.ToString() : "";
        }
        /// <summary>
        /// Same running-total sum over allBottom2, written to m_Bottom2Text.
        /// </summary>
        public void PrintAllBottom2GrandTotal()
        {
            float grandTotal = 0; // Variable to store total

            foreach (BetData betData in allBottom2)
            {
                grandTotal += betData.bet.betAmount; // Sum all bet amounts
            }

            Debug.Log($"[ALL HEARTS - Bottom2] Grand Total: {grandTotal}"); // Print the total
            m_Bottom2Text.text = grandTotal > 0 ? grandTotal.ToString() : "";
        }
        /// <summary>
        /// Same running-total sum over allBottom3, written to m_Bottom3Text.
        /// </summary>
        public void PrintAllBottom3GrandTotal()
        {
            float grandTotal = 0; // Variable to store total

            foreach (BetData betData in allBottom3)
            {
                grandTotal += betData.bet.betAmount; // Sum all bet amounts
            }

            Debug.Log($"[ALL HEARTS - Bottom3] Grand Total: {grandTotal}"); // Print the total
            m_Bottom3Text.text = grandTotal > 0 ? grandTotal.ToString() : "";
        }
        /// <summary>
        /// Same running-total sum over allBottom4, written to m_Bottom4Text.
        /// </summary>
        public void PrintAllBottom4GrandTotal()
        {
            float grandTotal = 0; // Variable to store total

            foreach (BetData betData in allBottom4)
            {
                grandTotal += betData.bet.betAmount; // Sum all bet amounts
            }

            Debug.Log($"[ALL HEARTS - Bottom4] Grand Total: {grandTotal}"); // Print the total
            m_Bottom4Text.text = grandTotal > 0 ? grandTotal.ToString() : "";
        }
        /// <summary>
        /// Same running-total sum over allLeft1, written to m_Left1Text.
        /// </summary>
        public void PrintAllLeft1GrandTotal()
        {
            float grandTotal = 0; // Variable to store total

            foreach (BetData betData in allLeft1)
            {
                grandTotal += betData.bet.betAmount; // Sum all bet amounts
            }

            Debug.Log($"[ALL HEARTS - Left1] Grand Total: {grandTotal}"); // Print the total
            m_Left1Text.text = grandTotal > 0 ? grandTotal.ToString() : "";
        }
        /// <summary>
        /// Same running-total sum over allLeft2, written to m_Left2Text.
        /// </summary>
        public void PrintAllLeft2GrandTotal()
        {
            float grandTotal = 0; // Variable to store total

            foreach (BetData betData in allLeft2)
            {
                grandTotal += betData.bet.betAmount; // Sum all bet amounts
            }

            Debug.Log($"[ALL HEARTS - Left2] Grand Total: {grandTotal}"); // Print the total
            m_Left2Text.text = grandTotal > 0 ? grandTotal.ToString() : "";
        }
        /// <summary>
        /// Same running-total sum over allLeft3, written to m_Left3Text.
        /// </summary>
        public void PrintAllLeft3GrandTotal()
        {
            float grandTotal = 0; // Variable to store total

            foreach (BetData betData in allLeft3)
            {
                grandTotal += betData.bet.betAmount; // Sum all bet amounts
            }

            Debug.Log($"[ALL HEARTS - Left3] Grand Total: {grandTotal}"); // Print the total
            m_Left3Text.text = grandTotal > 0 ? grandTotal.ToString() : "";
        }



        /// <summary>
        /// Blanks all seven line labels; the cells' betAmount values and the clicked flags are left
        /// unchanged.
        /// </summary>
        public void ClearAllLineTotalText()
        {
            m_Left1Text.text = "";
            m_Left2Text.text = "";
            m_Left3Text.text = "";
            m_Bottom1Text.text = "";
            m_Bottom2Text.text = "";
            m_Bottom3Text.text = "";
            m_Bottom4Text.text = "";
        }


        /// <summary>
        /// Stakes currentBetAmount on every cell in allBottom1 in one step, or on none: the coin
        /// check runs before any change. It merges by cell into playerBets, charges non-special
        /// cells, raises each cell's betAmount, refreshes its chips, then sets the flag and the
        /// line total.
        /// </summary>
        public void AllHeartButtonsClicked()
        {
            if (allBottom1.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            // Needed coins are count times stake times max(1, advanceDrawTotal): 13 cells at 10
            // with advanceDrawTotal 2 need 260, though the loop charges only 10 per non-special
            // cell.
            float expectedAmount = allBottom1.Count * currentBetAmount * Mathf.Max(1, UIManager.Instance.advanceDrawTotal);

            if (PlayerData.Instance.GetTotalCoins() < expectedAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (BetData bet in allBottom1)
            {
                // If allBottom1 lists the same cell twice, that cell gets the stake twice.
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Update amount
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                bet.bet.betAmount += currentBetAmount;
                // Update the UI
                bet.bet.SetCurrentBetAmountOnChips();
            }
            isBottom1Clicked = true;
            Debug.Log($"All Hearts bet placed successfully! Current Bet Amount: {currentBetAmount}");
            // Runs after all cells are raised, so the label includes this placement.
            PrintAllBottom1GrandTotal();

        }
        /// <summary>
        /// Same all-or-nothing placement over allBottom2, setting isBottom2Clicked and
        /// m_Bottom2Text.
        /// </summary>
        public void AllClubsButtonsClicked()
        {
            if (allBottom2.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float expectedAmount = allBottom2.Count * currentBetAmount * Mathf.Max(1, UIManager.Instance.advanceDrawTotal);

            if (PlayerData.Instance.GetTotalCoins() < expectedAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (BetData bet in allBottom2)
            {
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Update amount
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                bet.bet.betAmount += currentBetAmount;
                // Update the UI
                bet.bet.SetCurrentBetAmountOnChips();
            }
            isBottom2Clicked = true;
            Debug.Log($"All Hearts bet placed successfully! Current Bet Amount: {currentBetAmount}");
            PrintAllBottom2GrandTotal();

        }

        /// <summary>
        /// Same all-or-nothing placement over allBottom3, setting isBottom3Clicked and
        /// m_Bottom3Text.
        /// </summary>
        public void AllDiamondsButtonsClicked()
        {
            if (allBottom3.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float expectedAmount = allBottom3.Count * currentBetAmount * Mathf.Max(1, UIManager.Instance.advanceDrawTotal);

            if (PlayerData.Instance.GetTotalCoins() < expectedAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (BetData bet in allBottom3)
            {
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Update amount
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                bet.bet.betAmount += currentBetAmount;
                // Update the UI
                bet.bet.SetCurrentBetAmountOnChips();
            }
            isBottom3Clicked = true;
            Debug.Log($"All Hearts bet placed successfully! Current Bet Amount: {currentBetAmount}");
            PrintAllBottom3GrandTotal();

        }

        /// <summary>
        /// Same all-or-nothing placement over allBottom4, setting isBottom4Clicked and
        /// m_Bottom4Text.
        /// </summary>
        public void AllSpadesButtonsClicked()
        {
            if (allBottom4.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float expectedAmount = allBottom4.Count * currentBetAmount * Mathf.Max(1, UIManager.Instance.advanceDrawTotal);

            if (PlayerData.Instance.GetTotalCoins() < expectedAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (BetData bet in allBottom4)
            {
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Update amount
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }
                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                bet.bet.betAmount += currentBetAmount;
                // Update the UI
                bet.bet.SetCurrentBetAmountOnChips();
            }
            isBottom4Clicked = true;
            Debug.Log($"All Hearts bet placed successfully! Current Bet Amount: {currentBetAmount}");
            PrintAllBottom4GrandTotal();

        }

        /// <summary>
        /// Same all-or-nothing placement over allLeft1, setting isLeft1Clicked and m_Left1Text.
        /// </summary>
        public void AllJacksButtonsClicked()
        {
            if (allLeft1.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float expectedAmount = allLeft1.Count * currentBetAmount * Mathf.Max(1, UIManager.Instance.advanceDrawTotal);

            if (PlayerData.Instance.GetTotalCoins() < expectedAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (BetData bet in allLeft1)
            {
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Update amount
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                bet.bet.betAmount += currentBetAmount;
                // Update the UI
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log($"All Hearts bet placed successfully! Current Bet Amount: {currentBetAmount}");
            isLeft1Clicked = true;
            PrintAllLeft1GrandTotal();

        }

        /// <summary>
        /// Same all-or-nothing placement over allLeft2, setting isLeft2Clicked and m_Left2Text.
        /// </summary>
        public void AllQueensButtonsClicked()
        {
            if (allLeft2.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float expectedAmount = allLeft2.Count * currentBetAmount * Mathf.Max(1, UIManager.Instance.advanceDrawTotal);

            if (PlayerData.Instance.GetTotalCoins() < expectedAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (BetData bet in allLeft2)
            {
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Update amount
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                bet.bet.betAmount += currentBetAmount;
                // Update the UI
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log($"All Hearts bet placed successfully! Current Bet Amount: {currentBetAmount}");
            isLeft2Clicked = true;
            PrintAllLeft2GrandTotal();

        }

        /// <summary>
        /// Same all-or-nothing placement over allLeft3, setting isLeft3Clicked and m_Left3Text.
        /// </summary>
        public void AllKingsButtonsClicked()
        {
            if (allLeft3.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float expectedAmount = allLeft3.Count * currentBetAmount * Mathf.Max(1, UIManager.Instance.advanceDrawTotal);

            if (PlayerData.Instance.GetTotalCoins() < expectedAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (BetData bet in allLeft3)
            {
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Update amount
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }
                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                bet.bet.betAmount += currentBetAmount;
                // Update the UI
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log($"All Hearts bet placed successfully! Current Bet Amount: {currentBetAmount}");
            isLeft3Clicked = true;
            PrintAllLeft3GrandTotal();

        }

        /// <summary>
        /// Same coin check and per-cell placement over allLeft4. No flag or line label is updated,
        /// only each cell's chips.
        /// </summary>
        public void AllAcesButtonsClicked()
        {
            if (allLeft4.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float expectedAmount = allLeft4.Count * currentBetAmount * Mathf.Max(1, UIManager.Instance.advanceDrawTotal);

            if (PlayerData.Instance.GetTotalCoins() < expectedAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (BetData bet in allLeft4)
            {
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Update amount
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                bet.bet.betAmount += currentBetAmount;
                // Update the UI
                bet.bet.SetCurrentBetAmountOnChips();
            }

        }

        /// <summary>
        /// Same coin check and per-cell placement over allRed; only cell chips and playerBets
        /// change.
        /// </summary>
        public void AllRedButtonsClicked()
        {
            if (allRed.Count == 0)
            {
                Debug.LogWarning("No previous All Red bets found!");
                return;
            }

            float expectedAmount = allRed.Count * currentBetAmount * Mathf.Max(1, UIManager.Instance.advanceDrawTotal);

            if (PlayerData.Instance.GetTotalCoins() < expectedAmount)
            {
                Debug.Log("Not enough coins to place All Red bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (BetData bet in allRed)
            {
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Update amount
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                bet.bet.betAmount += currentBetAmount;
                // Update the UI
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log($"All Red bet placed successfully! Current Bet Amount: {currentBetAmount}");

        }

        /// <summary>
        /// Same coin check and per-cell placement over allBlack; only cell chips and playerBets
        /// change.
        /// </summary>
        public void AllBlackButtonClicked()
        {
            if (allBlack.Count == 0)
            {
                Debug.LogWarning("No previous All Black bets found!");
                return;
            }

            float expectedAmount = allBlack.Count * currentBetAmount * Mathf.Max(1, UIManager.Instance.advanceDrawTotal);

            if (PlayerData.Instance.GetTotalCoins() < expectedAmount)
            {
                Debug.Log("Not enough coins to place All Black bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (BetData bet in allBlack)
            {
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Update amount
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                bet.bet.betAmount += currentBetAmount;
                // Update the UI
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log($"All Black bet placed successfully! Current Bet Amount: {currentBetAmount}");

        }

        /// <summary>
        /// Same coin check and per-cell placement over allOdd; only cell chips and playerBets
        /// change.
        /// </summary>
        public void AllOddButtonClicked()
        {
            if (allOdd.Count == 0)
            {
                Debug.LogWarning("No previous All Odd bets found!");
                return;
            }

            float expectedAmount = allOdd.Count * currentBetAmount * Mathf.Max(1, UIManager.Instance.advanceDrawTotal);

            if (PlayerData.Instance.GetTotalCoins() < expectedAmount)
            {
                Debug.Log("Not enough coins to place All Odd bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (BetData bet in allOdd)
            {
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Update amount
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }
                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                bet.bet.betAmount += currentBetAmount;
                // Update the UI
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log($"All Odd bet placed successfully! Current Bet Amount: {currentBetAmount}");

        }

        /// <summary>
        /// Same coin check and per-cell placement over allEven; only cell chips and playerBets
        /// change.
        /// </summary>
        public void AllEvenButtonClicked()
        {
            if (allEven.Count == 0)
            {
                Debug.LogWarning("No previous All Even bets found!");
                return;
            }

            float expectedAmount = allEven.Count * currentBetAmount * Mathf.Max(1, UIManager.Instance.advanceDrawTotal);

            if (PlayerData.Instance.GetTotalCoins() < expectedAmount)
            {
                Debug.Log("Not enough coins to place All Even bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (BetData bet in allEven)
            {
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Update amount
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                if (!bet.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                bet.bet.betAmount += currentBetAmount;
                // Update the UI
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log($"All Even bet placed successfully! Current Bet Amount: {currentBetAmount}");

        }

        /// <summary>
        /// Stakes currentBetAmount on every cell in allBets. For example, 36 cells at 5 with no
        /// advance draw need 180 coins before anything is placed.
        /// </summary>
        public void AllBetsButtonClicked()
        {
            if (allBets.Count == 0)
            {
                Debug.LogWarning("No previous All Bets found!");
                return;
            }

            float expectedAmount = allBets.Count * currentBetAmount * Mathf.Max(1, UIManager.Instance.advanceDrawTotal);

            if (PlayerData.Instance.GetTotalCoins() < expectedAmount)
            {
                Debug.Log("Not enough coins to place All Bets!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (BetData bet in allBets)
            {
                BetData existingBet = playerBets.Find(b => b.bet == bet.bet);

                if (existingBet != null)
                {
                    existingBet.amount += currentBetAmount; // Update amount
                }
                else
                {
                    BetData newBet = new BetData
                    {
                        bet = bet.bet,
                        amount = currentBetAmount
                    };
                    playerBets.Add(newBet);
                }

                if (!bet.bet.isSpecialBet)
                {
                    // Special cells in allBets are staked and raised but not charged.
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                bet.bet.betAmount += currentBetAmount;
                // Update the UI
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log($"All Bets placed successfully! Current Bet Amount: {currentBetAmount}");
        }
    }
}
