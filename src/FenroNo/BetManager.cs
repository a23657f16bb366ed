/*
 * Tracks the player's stakes on betable outcomes, animates the chip-value buttons, and turns
 * placed stakes into a bet request for ApiHandler. playerBets is the live list. AddBets merges
 * stakes per outcome and keeps the newest at the end, where CancelLastBet removes it. DoubleBet,
 * Rebet and RebuildPreviousBets also change this list. CheckPlayerPlacedBets sends each entry to
 * ApiHandler.CreateBet as a draw, then StoreRebet copies the list into playerRebetsBets, which
 * Rebet later replays. A single instance is reached through Instance.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FenroNo
{
    public class BetManager : MonoBehaviour
    {
        /// <summary>
        /// Live stake entries. AddBets keeps one entry per outcome, but Rebet and
        /// RebuildPreviousBets append without merging, so the same outcome can appear more than
        /// once.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();
        /// <summary>
        /// Copies made by AddPlayerPrevBet; CheckPlayerPlacedBets fills it and clears it again
        /// before returning.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();
        public List<BetData> playerRebetsBets = new List<BetData>(); // Single rebet

        /// <summary>
        /// Chip value chosen through SetCurrentBet; Awake starts it at 1.
        /// </summary>
        public float currentBetAmount;

        /// <summary>
        /// Last button enlarged by ScaleBetButton. It is tracked apart from selectedBetButton,
        /// which belongs to the click and hover handlers.
        /// </summary>
        private GameObject previousBetButton;
        public GameObject currentBetButton;
        /// <summary>
        /// Button enlarged by the last click; hover handlers leave it at its enlarged scale.
        /// </summary>
        private GameObject selectedBetButton;

        public static BetManager Instance { get; private set; }

        [Header("Bet Buttons")]
        public GameObject[] betButtons;

        void Awake()
        {
            // The first BetManager to wake becomes Instance; any later one destroys its own
            // GameObject.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                // Returning here keeps a duplicate from adding a second set of listeners to the
                // shared bet buttons.
                return;
            }

            // SetCurrentBet plays the click sound, so SoundManager.Instance must already exist
            // when this Awake runs. currentBetButton must be assigned, or ScaleBetButton fails on
            // button.transform.
            SetCurrentBet(1);
            ScaleBetButton(currentBetButton);

            foreach (GameObject button in betButtons)
            {
                AddButtonEvents(button);
            }
        }

        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayButtonClickSound();
            currentBetAmount = value;
        }

        /// <summary>
        /// Merges into an existing entry for the same outcome, so two stakes of 5 on one outcome
        /// become one entry of 10, and moves that entry to the end, where CancelLastBet looks.
        /// </summary>
        public void AddBets(BetAmount bet, float betAmount)
        {
            BetData existingBetData = playerBets.Find(b => b.bet == bet);
            if (existingBetData != null)
            {
                existingBetData.amount += betAmount;
                playerBets.Remove(existingBetData);
                playerBets.Add(existingBetData);
                return;
            }

            BetData betData = new BetData
            {
                bet = bet,
                amount = betAmount
            };

            playerBets.Add(betData);
        }

        /// <summary>
        /// Shrinks the previously enlarged button back to 1 over 0.2 s and grows the given one to
        /// 1.1 over 0.5 s. Passing the same button twice skips the shrink, so it stays enlarged.
        /// </summary>
        public void ScaleBetButton(GameObject button)
        {
            if (previousBetButton != null && previousBetButton != button)
            {
                previousBetButton.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
            }

            button.transform.DOScale(1.1f, 0.5f).SetEase(Ease.InOutBack);
            previousBetButton = button;
        }

        /// <summary>
        /// Reuses an existing EventTrigger if the button has one and appends hover entries to it.
        /// Each call adds another pair of entries, so it should run once per button.
        /// </summary>
        private void AddButtonEvents(GameObject buttonObj)
        {
            EventTrigger trigger = buttonObj.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = buttonObj.AddComponent<EventTrigger>();
            }

            // PointerEnter (Hover)
            EventTrigger.Entry pointerEnter = new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerEnter
            };
            // Hover grows the button to 1.1 unless it is the selected one, which is already
            // enlarged.
            pointerEnter.callback.AddListener((eventData) =>
            {
                if (selectedBetButton != buttonObj)
                {
                    buttonObj.transform.DOScale(1.1f, 0.2f).SetEase(Ease.Linear);
                }
            });
            trigger.triggers.Add(pointerEnter);

            // PointerExit (Unhover)
            EventTrigger.Entry pointerExit = new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerExit
            };
            pointerExit.callback.AddListener((eventData) =>
            {
                if (selectedBetButton != buttonObj)
                {
                    buttonObj.transform.DOScale(1f, 0.2f).SetEase(Ease.Linear);
                }
            });
            trigger.triggers.Add(pointerExit);

            // OnClick
            Button button = buttonObj.GetComponent<Button>();
            if (button != null)
            {
                // This listener only plays the click sound and updates scale and selection; it
                // does not change currentBetAmount.
                button.onClick.AddListener(() =>
                {
                    SoundManager.Instance.PlayButtonClickSound();
                    OnBetButtonClicked(buttonObj);
                });
            }
        }

        private void OnBetButtonClicked(GameObject clickedButton)
        {
            // Resets every non-null bet button to scale 1, then enlarges only the clicked one, so
            // at most one button stays enlarged after a click.
            foreach (var button in betButtons)
            {
                if (button != null)
                {
                    button.transform.DOScale(1f, 0.2f).SetEase(Ease.Linear);
                }
            }

            clickedButton.transform.DOScale(1.1f, 0.2f).SetEase(Ease.Linear);
            selectedBetButton = clickedButton;
        }

        public void ClearAllBetAndReturnCoins()
        {
            // Each entry is passed back with a flag that is true only for non-special bets. The
            // total-bet label is refreshed after the list is emptied.
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData betData = playerBets[i];
                bool addToDynamicCoinsHolder = !betData.bet.isSpecialBet;
                betData.bet.BackBetAmount(betData.amount, addToDynamicCoinsHolder);
            }

            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        public void ClearPlayerBetsAndNoReturnCoins()
        {
            // Passes false as the flag for every entry, empties the list, and does not refresh the
            // total-bet label.
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData betData = playerBets[i];
                betData.bet.BackBetAmount(betData.amount, false);
            }

            playerBets.Clear();
        }

        // ------------------- Rebet Logic (Single Rebet) -------------------

        public void Rebet()
        {
            // The rebet button is disabled before any check, so it stays disabled even when the
            // rebet is refused.
            UIManager.Instance.m_RebetButton.interactable = false;

            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }

            float totalCost = 0f;
            foreach (BetData rebetData in playerRebetsBets)
            {
                totalCost += rebetData.amount;
                // Per outcome, the chips already on it plus every stored rebet amount for it must
                // stay at or below 5000. For example, 4900 on the table plus a stored 200 gives
                // 5100, which aborts the whole rebet before any coins are touched.
                if (rebetData.bet.betAmount + playerRebetsBets.Where(b => b.bet == rebetData.bet).Sum(b => b.amount) > 5000)
                {
                    Debug.Log("Bet limit reached, cannot rebet!");
                    return;
                }
            }

            // totalCost sums every stored amount, special ones included, but the loop below
            // subtracts coins only for non-special bets.
            if (PlayerData.Instance.GetTotalCoins() < totalCost)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (BetData rebetData in playerRebetsBets)
            {
                // Entries are appended directly rather than through AddBets, so they are not
                // merged with stakes already on the same outcome.
                BetData newBetData = new BetData
                {
                    bet = rebetData.bet,
                    amount = rebetData.amount
                };

                playerBets.Add(newBetData);

                if (!rebetData.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(rebetData.amount);
                }

                rebetData.bet.betAmount += rebetData.amount;
                rebetData.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("Rebet successful!");
        }

        /// <summary>
        /// Fresh BetData copies are needed because AddBets changes amounts on existing objects;
        /// sharing them would let later stakes alter this snapshot.
        /// </summary>
        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();
            foreach (var match in playerBets)
            {
                BetData newBetData = new BetData();
                newBetData.bet = match.bet;
                newBetData.amount = match.amount;
                playerPlacedBets.Add(newBetData);
            }
        }

        public void StoreRebet()
        {
            // Replaces the previous rebet set entirely, so only the latest placed round can be
            // replayed; copies keep it independent of later edits to playerBets.
            playerRebetsBets.Clear();
            foreach (var match in playerBets)
            {
                BetData newBetData = new BetData
                {
                    bet = match.bet,
                    amount = match.amount
                };
                playerRebetsBets.Add(newBetData);
            }
        }

        public void DoubleBet()
        {
            if (playerBets.Count == 0)
            {
                return;
            }

            // Works on copies because AddBets removes and re-adds entries in playerBets, which
            // would break a foreach over that same list.
            List<BetData> tempBetDataList = new List<BetData>();
            foreach (BetData betData in playerBets)
            {
                BetData newBetData = new BetData
                {
                    bet = betData.bet,
                    amount = betData.amount
                };
                tempBetDataList.Add(newBetData);
            }

            foreach (BetData betData in tempBetDataList)
            {
                // Passes the negated stake, then AddBets adds the same amount again, so an entry
                // of 10 becomes 20. AddBets moves each entry to the end in the original order, so
                // after the loop the order is unchanged.
                betData.bet.BackBetAmount(-betData.amount, !betData.bet.isSpecialBet);
                AddBets(betData.bet, betData.amount);
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Special bets are left out of this total, while CheckPlayerPlacedBets includes them in
        /// the amount it sends.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float totalBetAmount = 0f;
            foreach (BetData betData in playerBets)
            {
                if (!betData.bet.isSpecialBet)
                {
                    totalBetAmount += betData.amount;
                }
            }

            return totalBetAmount;
        }

        public string TotalBetToString()
        {
            float totalBetAmount = GetTotalBetAmount();
            return totalBetAmount.ToString();
        }

        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();
            List<ApiHandler.SimpleDraw> draws = new List<ApiHandler.SimpleDraw>();
            float totalBetAmount = 0f;

            foreach (BetData bet in playerBets)
            {
                string betName = bet.bet.name;
                // Bet object names must be exactly two underscore-separated parts, the second
                // being the draw number. For example, a suffix "07" trims to "7" and is sent as
                // draw "7". A suffix of only zeros trims to an empty string, fails TryParse, and
                // that entry is skipped and not sent.
                string[] subText = betName.Split('_');

                if (subText.Length != 2)
                {
                    Debug.LogWarning("Invalid bet name format: " + betName);
                    continue;
                }

                if (!int.TryParse(subText[1].TrimStart('0'), out int drawNoInt))
                {
                    Debug.LogWarning("Invalid number in bet name: " + betName);
                    continue;
                }

                string drawNoString = drawNoInt.ToString();
                BetData newBetData = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount
                };
                playerPlacedBets.Add(newBetData);

                // The stake fills the quantity, the total and the label.
                draws.Add(new ApiHandler.SimpleDraw
                {
                    drawno = drawNoString,
                    drawqty = bet.amount,
                    drawtotal = bet.amount,
                    label = bet.amount.ToString()
                });

                totalBetAmount += bet.amount;
            }

            ApiHandler.Instance.CreateBet(totalBetAmount.ToString(), draws);
            // The rebet set is taken after the request is sent and before the optional clear
            // below, so it still holds the stakes just placed.
            StoreRebet();
            playerPlacedBets.Clear();

            // When the printer is enabled, stakes are cleared with the false flag and the
            // total-bet label is not refreshed here.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                ClearPlayerBetsAndNoReturnCoins();
            }
        }

        /// <summary>
        /// Removes the entry of the outcome bet on last; since AddBets merges, that entry can hold
        /// stakes from several clicks, all refunded together.
        /// </summary>
        public void CancelLastBet()
        {
            if (playerBets.Count == 0)
            {
                Debug.Log("No bets to cancel.");
                return;
            }

            // Get the last bet
            BetData lastBetData = playerBets[playerBets.Count - 1];

            // Return the coins to UI
            lastBetData.bet.BackBetAmount(lastBetData.amount, !lastBetData.bet.isSpecialBet);

            // Remove it from the list
            playerBets.RemoveAt(playerBets.Count - 1);

            // Update total bet UI
            UIManager.Instance.SetTotalBetPlacedValue();

            Debug.Log("Cancelled last bet on: " + lastBetData.bet.name);
        }

        public void RebuildPreviousBets(List<ApiHandler.PreviousBetData> previousBets)
        {
            // Existing stakes are cleared first, with the flag true for non-special bets, so the
            // rebuilt set replaces them rather than adding to them.
            ClearAllBetAndReturnCoins();

            foreach (var item in previousBets)
            {
                string drawNo = item.drawno;
                int drawQty = item.sumDrawQty;

                // Only non-special buttons can match. The first match wins because of the break;
                // an item with no matching button is dropped with no log. For example, drawno "7"
                // with sumDrawQty 30 adds an entry of 30 to the button ending in "_7".
                foreach (var btnObj in UIManager.Instance.m_BetableButtons)
                {
                    BetAmount betAmount = btnObj.GetComponent<BetAmount>();
                    if (betAmount != null && !betAmount.isSpecialBet)
                    {
                        // Match on the "_<drawNo>" suffix so "05" is not mistaken for "_5"
                        if (betAmount.name.EndsWith("_" + drawNo))
                        {
                            float x = drawQty;
                            BetData newBetData = new BetData
                            {
                                bet = betAmount,
                                amount = x
                            };

                            playerBets.Add(newBetData);
                            betAmount.betAmount += x;
                            betAmount.SetCurrentBetAmountOnChips();
                            break;
                        }
                    }
                }
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }
    }

    /// <summary>
    /// Pairs one betable outcome with a stake; Serializable so Unity can show lists of it in the
    /// Inspector.
    /// </summary>
    [Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }
}
