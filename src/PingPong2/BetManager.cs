/*
 * Keeps the round's bets in a scene-wide singleton. playerBets holds the live stakes. AddBets
 * merges repeat clicks into one entry per button, while Rebet and RebuildPreviousBets append extra
 * entries. When CheckPlayerPlacedBets submits the bets to ApiHandler, StoreRebet snapshots them
 * into playerRebetsBets for the next Rebet. The operations update each BetAmount's own stake and
 * chip and PlayerData's coins alongside these lists, and addedChips lets CancelLastBet undo one
 * chip at a time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PingPong2
{
    public class BetManager : MonoBehaviour
    {
        public static BetManager Instance { get; private set; }

        public List<BetData> playerBets = new List<BetData>();
        /// <summary>
        /// Filled by AddPlayerPrevBet and CheckPlayerPlacedBets; CheckPlayerPlacedBets empties it
        /// again after submitting.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();
        /// <summary>
        /// Copy of playerBets taken at submission, which Rebet replays in a later round.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();
        // Each chip added through AddBets since the last clear, in order, for undo.
        private List<BetData> addedChips = new List<BetData>();
        /// <summary>
        /// Chip value each bet-button click adds; it is 10 after Awake.
        /// </summary>
        public float currentBetAmount;

        public GameObject currentBetButton;

        /// <summary>
        /// Each bet-size button's colour before its first highlight, kept so it can be restored
        /// later.
        /// </summary>
        private Dictionary<GameObject, Color> originalButtonColors = new Dictionary<GameObject, Color>();
        private GameObject previousBetButton;

        void Awake()
        {
            // A second instance destroys its whole GameObject and skips initialisation, leaving
            // the first as Instance.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            // SetCurrentBet also plays the click sound through SoundManager.Instance, so that
            // singleton is used during this Awake.
            SetCurrentBet(10f); // Default bet: 10

            ScaleBetButton(currentBetButton);
        }

        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayButtonClickSound();

            currentBetAmount = value;
        }

        /// <summary>
        /// Merges into the first entry for the same button, so repeated clicks grow one entry.
        /// Every chip is also logged on its own for undo.
        /// </summary>
        public void AddBets(BetAmount bet, float betAmount)
        {
            addedChips.Add(new BetData { bet = bet, amount = betAmount });
            BetData existingBet = playerBets.Find(b => b.bet == bet);
            if (existingBet != null)
            {
                existingBet.amount += betAmount;
            }
            else
            {
                BetData newBet = new BetData { bet = bet, amount = betAmount };
                playerBets.Add(newBet);
            }
        }



        /// <summary>
        /// Highlights the chosen bet-size button and restores the previously highlighted one to its
        /// stored colour. Buttons without an Image are skipped.
        /// </summary>
        public void ScaleBetButton(GameObject button)
        {
            if (!originalButtonColors.ContainsKey(button))
            {
                Image btnImage = button.GetComponent<Image>();
                if (btnImage != null)
                {
                    originalButtonColors[button] = btnImage.color;
                }
            }

            if (previousBetButton != null && previousBetButton != button)
            {
                if (originalButtonColors.TryGetValue(previousBetButton, out Color originalColor))
                {
                    Image prevImage = previousBetButton.GetComponent<Image>();
                    if (prevImage != null)
                    {
                        prevImage.color = originalColor;
                    }
                }
            }

            Image currentImage = button.GetComponent<Image>();
            if (currentImage != null && ColorUtility.TryParseHtmlString("#FED700", out Color moldColor))
            {
                currentImage.color = moldColor;
            }

            previousBetButton = button;
        }


        public void ClearAllBetAndReturnCoins()
        {
            // Backs out every entry through its button, which also shrinks or removes the chip;
            // non-special bets are refunded. Duplicate entries for one button are each backed out
            // in turn.
            for (int i = 0; i < playerBets.Count; i++)
            {
                var betData = playerBets[i];
                bool shouldReturnCoins = !betData.bet.isSpecialBet;
                betData.bet.BackBetAmount(betData.amount, shouldReturnCoins);
            }
            playerBets.Clear();
            addedChips.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        public void ClearPlayerBetsAndNoReturnCoins()
        {
            // Same unwinding without refunds, for stakes whose coins are already spent on a
            // submitted bet. The total label is not refreshed here.
            for (int i = 0; i < playerBets.Count; i++)
            {
                var betData = playerBets[i];
                betData.bet.BackBetAmount(betData.amount, false);
            }
            playerBets.Clear();
            addedChips.Clear();
        }

        public void Rebet()
        {
            // The button is disabled before any check, so it stays off even when the rebet is
            // refused.
            UIManager.Instance.m_RebetButton.interactable = false;

            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }

            float totalCost = 0;
            // Every snapshot entry is checked before anything is charged. For example, 4000
            // already on a button plus 1200 in the snapshot for that button exceeds 5000, so the
            // whole rebet is abandoned. totalCost also counts special-bet entries, although they
            // are not charged below.
            foreach (BetData bet in playerRebetsBets)
            {
                totalCost += bet.amount;
                if (bet.bet.betAmount + playerRebetsBets.Where(b => b.bet == bet.bet).Sum(b => b.amount) > 5000)
                {
                    Debug.Log("Bet limit reached, cannot rebet!");
                    return;
                }
            }

            if (PlayerData.Instance.GetTotalCoins() < totalCost)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Entries are appended, not merged, and are not logged in addedChips. CancelLastBet
            // therefore cancels them as whole bets once no logged chip remains.
            foreach (BetData bet in playerRebetsBets)
            {
                BetData newBet = new BetData { bet = bet.bet, amount = bet.amount };
                playerBets.Add(newBet);
                if (bet.bet.isSpecialBet == false)
                {
                    PlayerData.Instance.SubtractCoins(bet.amount);
                }
                bet.bet.betAmount += bet.amount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("Rebet successful!");
        }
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

        public void StoreRebet()
        {
            playerRebetsBets.Clear();
            // New BetData objects are needed because AddBets and CancelLastBet change amounts in
            // place, which would otherwise rewrite the snapshot.
            foreach (BetData bet in playerBets)
            {
                BetData newBet = new BetData { bet = bet.bet, amount = bet.amount };
                playerRebetsBets.Add(newBet);
            }
        }

        public void DoubleBet()
        {
            if (playerBets.Count == 0)
            {
                return;
            }

            // The amounts are copied first because AddBets raises the live entries while the loop
            // runs.
            List<BetData> betsToDouble = new List<BetData>();

            foreach (BetData bet in playerBets)
            {
                BetData newBet = new BetData { bet = bet.bet, amount = bet.amount };
                betsToDouble.Add(newBet);
            }

            foreach (BetData bet in betsToDouble)
            {
                // A negative amount raises the button's stake, and for normal bets AddCoins gets a
                // negative value, taking the coins again. For example, an entry of 30 becomes 60
                // on both the button and in playerBets, with a 30 chip logged for undo.
                bet.bet.BackBetAmount(-bet.amount, !bet.bet.isSpecialBet);

                AddBets(bet.bet, bet.amount);
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Sums only non-special entries.
        /// </summary>
        public float GetTotalBetAmount()
        {

            float totalAmount = 0;
            foreach (BetData bet in playerBets)
            {
                if (bet.bet.isSpecialBet == false)
                {
                    totalAmount += bet.amount;
                }
            }
            return totalAmount;
        }

        public string TotalBetToString()
        {
            return GetTotalBetAmount().ToString();
        }

        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();

            List<ApiHandler.SimpleDraw> drawsArray = new List<ApiHandler.SimpleDraw>();
            float totalBetAmount = 0f;

            // Each button name must split on underscores into exactly two parts, the second
            // numeric. Leading zeros are dropped, so "Red_05" is sent as draw number "5". Other
            // names are skipped with a warning and left out of the total.
            foreach (BetData bet in playerBets)
            {
                string betName = bet.bet.name;
                string[] parts = betName.Split('_');

                if (parts.Length != 2)
                {
                    Debug.LogWarning("Invalid bet name format: " + betName);
                    continue;
                }

                string numberPart = parts[1].TrimStart('0');
                if (!int.TryParse(numberPart, out int numberOnly))
                {
                    Debug.LogWarning("Invalid number in bet name: " + betName);
                    continue;
                }

                string numberText = numberOnly.ToString();

                BetData newBet = new BetData { bet = bet.bet, amount = bet.amount };
                playerPlacedBets.Add(newBet);

                drawsArray.Add(new ApiHandler.SimpleDraw
                {
                    drawno = numberText, // ✅ fixed number, no padding
                    drawqty = bet.amount,
                    drawtotal = bet.amount,
                    label = bet.amount.ToString()
                });

                totalBetAmount += bet.amount;
            }

            // The request is sent even when every entry was skipped, in which case the total is
            // "0".
            ApiHandler.Instance.CreateBet(totalBetAmount.ToString(), drawsArray);
            StoreRebet();
            playerPlacedBets.Clear();

            // With the printer enabled, stakes are cleared at once without refunds; otherwise they
            // stay on the table.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                ClearPlayerBetsAndNoReturnCoins();
            }
        }


        public void CancelLastBet()
        {
            if (playerBets.Count == 0)
            {
                Debug.Log("No bets to cancel.");
                return;
            }

            // Get the last placed chip, or the last placed bet whole when no chip was added since
            // a clear
            BetData lastChip = addedChips.Count > 0 ? addedChips[addedChips.Count - 1] : null;
            BetData lastBet = lastChip != null ? playerBets.Find(b => b.bet == lastChip.bet) : playerBets[playerBets.Count - 1];
            // Example: chips of 10 and then 20 on one button make its entry 30. Cancelling takes
            // off the 20, leaving 10 on both the entry and the chip. With no chip logged, the last
            // entry is cancelled in full.
            float cancelAmount = lastChip != null ? lastChip.amount : lastBet.amount;
            if (lastChip != null)
                addedChips.RemoveAt(addedChips.Count - 1);

            // Return the bet amount
            lastBet.bet.BackBetAmount(cancelAmount, !lastBet.bet.isSpecialBet);

            // Take it off the playerBets list, dropping the entry once nothing is left
            lastBet.amount -= cancelAmount;
            if (lastBet.amount <= 0)
                playerBets.Remove(lastBet);

            // Update UI
            UIManager.Instance.SetTotalBetPlacedValue();

            Debug.Log("Cancelled last bet on: " + lastBet.bet.name);
        }

        public void RebuildPreviousBets(System.Collections.Generic.List<ApiHandler.PreviousBetData> previousBets)
        {
            // Existing stakes are refunded first. The rebuilt stakes are not charged to
            // PlayerData.
            ClearAllBetAndReturnCoins();

            foreach (var prevBet in previousBets)
            {
                string drawNo = prevBet.drawno; // example: "05"
                int drawQty = prevBet.sumDrawQty; // total amount

                foreach (var button in UIManager.Instance.m_BetableButtons)
                {
                    var betAmount = button.GetComponent<BetAmount>();

                    if (betAmount != null && !betAmount.isSpecialBet)
                    {
                        string buttonId = button.name; // Example: "Red_05"

                        // Matches by suffix on the raw draw number, so "05" finds "Red_05" but not
                        // "Red_5". Only the first matching non-special button receives the amount.
                        if (buttonId.EndsWith("_" + drawNo))
                        {
                            float amount = drawQty;

                            // Add the bet to playerBets list
                            BetData newBet = new BetData { bet = betAmount, amount = amount };
                            playerBets.Add(newBet);
                            betAmount.betAmount += amount;

                            // Update the chips UI
                            betAmount.SetCurrentBetAmountOnChips();

                            break; // Stop checking after matching button
                        }
                    }
                }
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }


    }


    /// <summary>
    /// One stake: the button it sits on and its amount. Marked Serializable so the lists show in
    /// the Inspector.
    /// </summary>
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }
}
