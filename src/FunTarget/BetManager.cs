/*
 * Keeps the player's current bets as a singleton. AddBets merges stakes into playerBets per target
 * and pushes each stake onto betOrderStack, so CancelLastBet can undo them newest first and refund
 * coins. CheckPlayerPlacedBets turns playerBets into draws for ApiHandler.CreateBet and snapshots
 * them with StoreRebet, which Rebet later replays after a limit and balance check. The clear
 * methods, DoubleBet and RebuildPreviousBets reshape the list and refresh the UIManager total.
 * Number keys, polled each frame in Update, place bets on betAmountButtons with hold-to-repeat
 * timing, while SetBetGlow swaps chip sprites by button name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace FunTarget
{
    public class BetManager : MonoBehaviour
    {
        [Header("Bet State Sprites")]
        public Sprite m_RedSprite;
        public Sprite m_GreenSprite;

        [Header("Bet Sprites")]
        public Sprite m_One;
        public Sprite m_Five;
        public Sprite m_Ten;
        public Sprite m_Fifty;
        public Sprite m_Hundred;
        public Sprite m_FiveHundred;
        public Sprite m_Thousand;
        public Sprite m_FiveThousand;


        /// <summary>
        /// Unhighlighted chip sprites that ResetButton restores, matched by the same button names.
        /// </summary>
        public Sprite m_DefaultOne;
        public Sprite m_DefaultFive;
        public Sprite m_DefaultTen;
        public Sprite m_DefaultFifty;
        public Sprite m_DefaultHundred;
        public Sprite m_DefaultFiveHundred;
        public Sprite m_DefaultThousand;
        public Sprite m_DefaultFiveThousand;

        /// <summary>
        /// Chip value chosen with SetCurrentBet; Awake starts it at 1.
        /// </summary>
        public float currentBetAmount;

        GameObject previousBetButton;
        public GameObject currentBetButton;
        /// <summary>
        /// The button currently glowing; Awake seeds it with DefaultLastSelectedGlow so the first
        /// SetBetGlow call dims that default button.
        /// </summary>
        GameObject lastSelectedButton;
        BetAmount lastSelectedBet;
        public GameObject DefaultLastSelectedGlow;

        /// <summary>
        /// Targets for keyboard betting: digit keys 1 to 9 map to indices 0 to 8 and key 0 to index
        /// 9, so entries past index 9 cannot be reached by keys.
        /// </summary>
        public BetAmount[] betAmountButtons;
        /// <summary>
        /// AddBets merges stakes so each target normally has one entry here; Rebet and
        /// RebuildPreviousBets append entries without merging.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();
        /// <summary>
        /// Filled by AddPlayerPrevBet, and only briefly by CheckPlayerPlacedBets, which empties it
        /// again before returning.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();
        /// <summary>
        /// Snapshot written by StoreRebet and replayed by Rebet.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();

        public static BetManager Instance { get; private set; }

        /// <summary>
        /// Undo history with one entry per stake passed to AddBets, popped by CancelLastBet;
        /// entries added by Rebet and RebuildPreviousBets are not pushed, so they cannot be undone
        /// one by one.
        /// </summary>
        public Stack<BetData> betOrderStack = new Stack<BetData>();

        private void Awake()
        {
            // A second BetManager destroys its own GameObject and returns before the defaults
            // below are set, leaving the first instance in place.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }
            currentBetAmount = 1;
            lastSelectedButton = DefaultLastSelectedGlow;
           
        }

        // Call this method when a bet button is clicked
        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayButtonClickSound();
            currentBetAmount = value;
        }

        public void SetBetGlow(GameObject button)
        {
            // Choosing the already glowing button skips the reset and just applies the glow again.
            if (lastSelectedButton != null && lastSelectedButton != button)
            {
                // Deselect the old button
                ResetButton(lastSelectedButton);
            }

            // Select the new button
            ApplyGlow(button);
            lastSelectedButton = button;
        }

        // Reset button to non-glow state
        void ResetButton(GameObject button)
        {
            // The scale is reset for any button, but the sprite only changes for the eight known
            // names; any other name keeps its current sprite.
            Image btnImage = button.GetComponent<Image>();


            button.transform.localScale = Vector3.one;

            

            switch (button.name)
            {
                case "Bet1": btnImage.sprite = m_DefaultOne; break;
                case "Bet5": btnImage.sprite = m_DefaultFive; break;
                case "Bet10": btnImage.sprite = m_DefaultTen; break;
                case "Bet50": btnImage.sprite = m_DefaultFifty; break;
                case "Bet100": btnImage.sprite = m_DefaultHundred; break;
                case "Bet500": btnImage.sprite = m_DefaultFiveHundred; break;
                case "Bet1000": btnImage.sprite = m_DefaultThousand; break;
                case "Bet5000": btnImage.sprite = m_DefaultFiveThousand; break;
            }
        }

        // Apply glow effect
        void ApplyGlow(GameObject button)
        {
            Image btnImage = button.GetComponent<Image>();


            // Enlarges the chip by 10 percent; ResetButton sets it back to scale one.
            button.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);

            switch (button.name)
            {
                case "Bet1": btnImage.sprite = m_One; break;
                case "Bet5": btnImage.sprite = m_Five; break;
                case "Bet10": btnImage.sprite = m_Ten; break;
                case "Bet50": btnImage.sprite = m_Fifty; break;
                case "Bet100": btnImage.sprite = m_Hundred; break;
                case "Bet500": btnImage.sprite = m_FiveHundred; break;
                case "Bet1000": btnImage.sprite = m_Thousand; break;
                case "Bet5000": btnImage.sprite = m_FiveThousand; break;
            }
        }

        public void AddBets(BetAmount bet, float betAmount)
        {
            // Matching is by reference to the BetAmount component, so two different components
            // never share an entry.
            BetData existingBet = playerBets.Find(b => b.bet == bet);

            if (existingBet != null)
            {
                // Example: with 5 already on a target, adding 10 makes the entry 15 and pushes a
                // separate 10 entry, so a later cancel removes only the 10.
                existingBet.amount += betAmount;

                // Add NEW cutted bet to the stack
                BetData NewBetData = new BetData
                {
                    bet = bet,
                    amount = betAmount
                };
                betOrderStack.Push(NewBetData);
            }
            else
            {
                // First stake on a target: the same object goes into the list and onto the stack.
                BetData newBet = new BetData
                {
                    bet = bet,
                    amount = betAmount
                };
                playerBets.Add(newBet);
                betOrderStack.Push(newBet);
            }
        }
        public void CancelLastBet()
        {
            if (betOrderStack.Count == 0)
            {
                Debug.Log("No bets to cancel!");
                return;
            }

            // Get the LAST bet that was placed
            BetData lastBet = betOrderStack.Pop();
            SoundManager.Instance.PlayButtonClickSound();
            // Find this bet in player bets list
            BetData existingBet = playerBets.Find(b => b.bet == lastBet.bet);

            if (existingBet != null)
            {
                // Retake coins back to player wallet - BetData version  
                PlayerData.Instance.AddCoins(lastBet.amount);
                Debug.Log($"Returned {lastBet.amount} coins to player. New balance: {PlayerData.Instance.GetTotalCoins()}");

                // Remove the LAST bet amount only
                float cancelledAmount = lastBet.amount;
                existingBet.amount -= cancelledAmount;


                // Keeps the button's own running total in step with the list entry; it is clamped
                // at zero below before the chip object is destroyed.
                lastBet.bet.betAmount -= cancelledAmount;


                // If this bet is now 0, remove it
                if (existingBet.amount <= 0)
                {
                    playerBets.Remove(existingBet);
                    lastBet.bet.betAmount = Mathf.Max(0, lastBet.bet.betAmount);
                    if (lastBet.bet.betAmount <= 0 && lastBet.bet.currentChips != null)
                    {
                        Destroy(lastBet.bet.currentChips.gameObject);
                        lastBet.bet.currentChips = null;
                    }
                }

                // The chip text, button sprite and total display are refreshed whether or not the
                // entry was removed.
                lastBet.bet.SetCurrentBetAmountOnChips();
                lastBet.bet.UpdateButtonSprite();
                UIManager.Instance.SetTotalBetPlacedValue();

                Debug.Log($"Cancelled LAST bet: {lastBet.bet.name} - Amount: {lastBet.amount}");
            }
        }
        
        /// <summary>
        /// Hands every listed stake back through BackBetAmount with the flag set to true, then
        /// empties both the list and the undo stack so CancelLastBet has nothing left to pop.
        /// </summary>
        public void ClearAllBetAndReturnCoins()
        {
            // Return coins to player wallet
            foreach (BetData bet in playerBets)
            {
                bet.bet.BackBetAmount(bet.amount, true);
            }

            playerBets.Clear();
            betOrderStack.Clear(); // Also clear the order stack
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Same walk as ClearAllBetAndReturnCoins but passes false to BackBetAmount and does not
        /// refresh the total display; CheckPlayerPlacedBets calls it when the printer is enabled.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            // Clear bets without returning coins
            foreach (BetData bet in playerBets)
            {
                bet.bet.BackBetAmount(bet.amount, false);
            }

            playerBets.Clear();
            betOrderStack.Clear(); // Also clear the order stack
        }

        public void Rebet()
        {
            // The rebet button is disabled before any check, so it stays off even when the rebet
            // is refused below.
            UIManager.Instance.m_RebetButton.interactable = false;


            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }
            // Calculate total bet amount for previous bets
            float totalPreviousBetAmount = 0f;
            foreach (BetData prevBet in playerRebetsBets)
            {
                totalPreviousBetAmount += prevBet.amount;
                // Per-target cap: the button's current total plus every snapshot stake on that
                // target must not exceed 10000. Example: 9000 on the button and snapshot stakes of
                // 500 and 600 on it give 10100, so the whole rebet is refused.
                if (prevBet.bet.betAmount + playerRebetsBets.Where(b => b.bet == prevBet.bet).Sum(b => b.amount) > 10000)
                {
                    Debug.Log("Bet limit reached, cannot rebet!");
                    return;
                }
            }
            // Check if player has enough coins for previous bets
            if (PlayerData.Instance.GetTotalCoins() < totalPreviousBetAmount)
            {
                // Player doesn't have enough coins for previous bets
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Each snapshot stake is appended as a new entry, charged to the wallet and added to
            // the button total; none are pushed onto betOrderStack.
            foreach (BetData prevBet in playerRebetsBets)
            {
                BetData newBet = new BetData
                {
                    bet = prevBet.bet,
                    amount = prevBet.amount
                };
                playerBets.Add(newBet);

                PlayerData.Instance.SubtractCoins(prevBet.amount);
                prevBet.bet.betAmount += prevBet.amount;
                prevBet.bet.SetCurrentBetAmountOnChips();
                prevBet.bet.UpdateButtonSprite();
            }
            Debug.Log("Rebet successful!");
            UIManager.Instance.StartBetGlow(0.2f);
        }

        /// <summary>
        /// Replaces playerPlacedBets with copies of playerBets; the copies share the BetAmount
        /// references but hold their own amounts, so later changes to playerBets amounts do not
        /// alter them.
        /// </summary>
        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();
            foreach (BetData bet in playerBets)
            {
                BetData prevBet = new BetData();
                prevBet.bet = bet.bet;
                prevBet.amount = bet.amount;
                playerPlacedBets.Add(prevBet);
            }
        }

        /// <summary>
        /// Same copy as AddPlayerPrevBet but into playerRebetsBets, the snapshot that Rebet
        /// replays.
        /// </summary>
        public void StoreRebet()
        {
            playerRebetsBets.Clear();
            foreach (BetData bet in playerBets)
            {
                // Store the bet reference
                BetData rebetData = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount
                };
                playerRebetsBets.Add(rebetData);
            }
        }


        public void DoubleBet()
        {
            if (playerBets.Count == 0)
            {
                return;
            }

            // Amounts are copied first because AddBets below raises the amounts of the live
            // playerBets entries while this loop runs.
            List<BetData> currentBets = new List<BetData>();
            foreach (BetData bet in playerBets)
            {
                BetData currBet = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount
                };
                currentBets.Add(currBet);
            }



            // Example: a target holding 5 gets AddBets(target, 5), so its entry becomes 10 and a
            // stake of 5 is pushed for CancelLastBet.
            foreach (BetData bet in currentBets)
            {
                bet.bet.BackBetAmount(-bet.amount, true);

                // Place double bet
                AddBets(bet.bet, bet.amount);
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }



        /// <summary>
        /// Sums every entry in playerBets; an empty list gives 0.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float betAmount = 0;
            foreach (BetData bet in playerBets)
            {
                betAmount += bet.amount;
            }
            return betAmount;
        }

        public string TotalBetToString()
        {
            // float.ToString uses the current culture, so 15 becomes "15" and a fractional total
            // may use a comma in some locales.
            return GetTotalBetAmount().ToString();
        }

        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();

            // List to collect all draws for the API request
            List<ApiHandler.SimpleDraw> draws = new List<ApiHandler.SimpleDraw>();
            float totalBetAmount = 0;

            // First pass: collect all valid bets and prepare the API draws
            foreach (BetData bet in playerBets)
            {
                // Parse the bet identifier
                string betName = bet.bet.name;
                // The name must split on underscore into exactly two parts, e.g. "Bet_7" gives
                // draw number "7"; any other shape is logged and left out of the draws and the
                // total, though it stays in playerBets.
                string[] parts = betName.Split('_');

                if (parts.Length != 2)
                {
                    Debug.LogWarning($"Invalid bet name format: {betName}");
                    continue;
                }

                string number = parts[1];
                // Store the bet locally
                BetData playerBet = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount,
                };
                playerPlacedBets.Add(playerBet);

                // Add to the draws list for the API
                draws.Add(new ApiHandler.SimpleDraw
                {
                    drawno = number,
                    drawqty = bet.amount,
                    drawtotal = bet.amount,
                    label = bet.amount.ToString()
                });

                totalBetAmount += bet.amount;
            }

            // Send API request with all bets
            ApiHandler.Instance.CreateBet(totalBetAmount.ToString(), draws);
            // The snapshot is taken from playerBets after the request, so bets skipped above for
            // their names are still included in a later Rebet.
            StoreRebet();
            // playerPlacedBets only holds data during the loop above; it is empty once this method
            // returns.
            playerPlacedBets.Clear();
            // With the printer enabled, the placed bets leave the board without any coins going
            // back.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                ClearPlayerBetsAndNoReturnCoins();
            }
        }

        public void RebuildPreviousBets(List<ApiHandler.PreviousBetData> previousBets)
        {

            // Current bets are cleared first, with their coins handed back, before the previous
            // ones are laid out.
            ClearAllBetAndReturnCoins();

            foreach (var prevBet in previousBets)
            {
                string number = prevBet.drawno;
                int drawqty = prevBet.sumDrawQty;

                foreach (var buttonObj in UIManager.Instance.m_BetableButtons)
                {
                    BetAmount betComp = buttonObj.GetComponent<BetAmount>();
                    // Takes the first betable button whose BetAmount name ends with underscore
                    // plus the draw number, so "_7" matches "Bet_7" but not "Bet_17"; a draw with
                    // no matching button is skipped silently.
                    if (betComp != null && betComp.name.EndsWith("_" + number))
                    {
                        // Set bet values
                        float betAmountValue = drawqty;

                        // Add to player's list
                        BetData newBet = new BetData
                        {
                            bet = betComp,
                            amount = betAmountValue,
                        };

                        // Entries added here are not pushed to betOrderStack, and no coins are
                        // subtracted.
                        playerBets.Add(newBet);

                        // Update backend bet tracking
                        betComp.betAmount += betAmountValue;

                        // Update UI
                        betComp.SetCurrentBetAmountOnChips();
                        break;
                    }
                }
            }

            // Update total bet display
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Only logs the value.
        /// </summary>
        public void CheckWin(float winValue)
        {
            print("Checkiing Win Value: " + winValue.ToString());
        }

        [Header("Keyboard Controls")]
        public bool useKeyboard = true;

        [Header("Hold Settings")]
        public bool enableHoldToBet = true;
        public float holdDelay = 0.5f; // How long to hold before continuous betting starts
        public float holdRepeatRate = 0.1f; // How fast continuous betting happens (in seconds)

        /// <summary>
        /// Digit of the key being held (0 to 9), not a button index; -1 means no key is tracked.
        /// </summary>
        private int currentHoldKey = -1;

        void Update()
        {


            // With useKeyboard off no key is read, and any hold state already set stays as it was
            // until keyboard input is enabled again.
            if (!useKeyboard) return;

            HandleKeyboardInput();
            HandleKeyboardHold();
        }

        private void HandleKeyboardInput()
        {
            // Check regular number keys (0-9 on keyboard map to index 1-0)
            for (int keyIndex = 0; keyIndex <= 9; keyIndex++)
            {
                // Relies on Unity's Alpha0 to Alpha9 and Keypad0 to Keypad9 key codes being
                // consecutive, so adding the digit selects the right key.
                int numberKey = (int)KeyCode.Alpha0 + keyIndex; // KeyCode.Alpha0-9 or KeyCode.Keypad0-9
                KeyCode keypadKey = (KeyCode)((int)KeyCode.Keypad0 + keyIndex);

                bool keyPressed = Input.GetKeyDown((KeyCode)numberKey) || Input.GetKeyDown(keypadKey);
                bool keyHeld = Input.GetKey((KeyCode)numberKey) || Input.GetKey(keypadKey);
                bool keyReleased = Input.GetKeyUp((KeyCode)numberKey) || Input.GetKeyUp(keypadKey);

                // Map keyboard key to betAmountButtons index: 1->0, 2->1, 3->2, ..., 0->9
                int buttonIndex = keyIndex == 0 ? 9 : keyIndex - 1; // 0 key = index 9, others: key-1

                // Only the first newly pressed digit in loop order acts each frame; the break
                // skips the remaining digits, including their release checks.
                if (keyPressed)
                {
                    PlaceBetOnNumber(buttonIndex);

                    if (enableHoldToBet)
                    {
                        currentHoldKey = keyIndex;
                        holdTimer = 0f;
                        repeatTimer = 0f;
                        isHolding = false;
                    }
                    break;
                }
                else if (keyReleased && currentHoldKey == keyIndex)
                {
                    // A release of the tracked key clears the hold; releases of other keys are
                    // ignored here.
                    ResetHoldState();
                }
            }
        }

        private void HandleKeyboardHold()
        {
            // Runs after HandleKeyboardInput in the same frame, so a fresh press already has its
            // timers zeroed when it reaches here.
            if (!enableHoldToBet || currentHoldKey == -1) return;

            int numberKey = (int)KeyCode.Alpha0 + currentHoldKey;
            KeyCode keypadKey = (KeyCode)((int)KeyCode.Keypad0 + currentHoldKey);
            bool stillHolding = Input.GetKey((KeyCode)numberKey) || Input.GetKey(keypadKey);

            if (!stillHolding)
            {
                ResetHoldState();
                return;
            }

            // Timing with the defaults: the press bets at once, repeating starts once 0.5 s of
            // hold has built up, then one bet follows every 0.1 s.
            holdTimer += Time.deltaTime;
            if (!isHolding && holdTimer >= holdDelay)
            {
                isHolding = true;
                repeatTimer = 0f;
                Debug.Log($"🎯 Started continuous betting for key {currentHoldKey}");
            }

            if (isHolding)
            {
                repeatTimer += Time.deltaTime;
                if (repeatTimer >= holdRepeatRate)
                {
                    // Apply same mapping for hold repeats
                    int buttonIndex = currentHoldKey == 0 ? 9 : currentHoldKey - 1;
                    PlaceBetOnNumber(buttonIndex);
                    // Resetting to zero drops any overshoot, so each gap is at least
                    // holdRepeatRate, rounded up to whole frames.
                    repeatTimer = 0f;
                }
            }
        }

        private void ResetHoldState()
        {
            currentHoldKey = -1;
            holdTimer = 0f;
            repeatTimer = 0f;
            isHolding = false;
        }

        /// <summary>
        /// Hold timers shared by HandleKeyboardInput and HandleKeyboardHold; ResetHoldState zeroes
        /// them together.
        /// </summary>
        private bool isHolding;
        private float holdTimer = 0f;
        private float repeatTimer = 0f;

        private void PlaceBetOnNumber(int numberIndex)
        {
            // Each refusal below also clears the hold, so holding a key over an out-of-range,
            // null, disabled or hidden button stops repeating until the key is pressed again.
            if (numberIndex < 0 || numberIndex >= betAmountButtons.Length)
            {
                Debug.LogWarning($"Invalid bet number index: {numberIndex}");
                ResetHoldState();
                return;
            }

            BetAmount betButton = betAmountButtons[numberIndex];
            if (betButton == null)
            {
                Debug.LogWarning($"Bet button at index {numberIndex} is null!");
                ResetHoldState();
                return;
            }

            // Check if bet button is enabled first
            if (!betButton.BetButton.interactable)
            {
                // Log numbers are one-based, so index 0 is reported as button 1.
                Debug.Log($"🚫 Bet button {numberIndex + 1} is not interactable! Stopping continuous betting.");
                ResetHoldState();
                return;
            }

            // Check if button is active/visible
            if (!betButton.gameObject.activeInHierarchy)
            {
                Debug.Log($"🚫 Bet button {numberIndex + 1} is not active! Stopping continuous betting.");
                ResetHoldState();
                return;
            }

            // All checks passed - place the bet
            betButton.PlaceBetProgrammatically();
        }

        // Call this when disabling buttons to immediately stop holding
        public void StopAllHolding()
        {
            // Only the press branch in HandleKeyboardInput sets currentHoldKey, so a key still
            // held down stays idle until it is pressed again.
            ResetHoldState();
        }


    }
}
