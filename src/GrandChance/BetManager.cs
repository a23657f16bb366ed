using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GrandChance
{
    // BetData class to store bet and amount
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }
    /// <summary>
    /// Singleton that keeps the open stakes (playerBets), the copy saved for rebet and the copy of
    /// the last bets sent.
    /// </summary>
    public class BetManager : MonoBehaviour
    {
        public static BetManager Instance { get; private set; }

        public List<BetData> playerBets = new List<BetData>();

        public List<BetData> playerPlacedBets = new List<BetData>();

        public List<BetData> playerRebetsBets = new List<BetData>();

        public float currentBetAmount;

        private GameObject previousBetButton;  // Track the previous button selected

        public GameObject currentBetButton;

        private void Awake()
        {
            if (Instance == null) Instance = this;
            else
            {
                Destroy(gameObject);
                return;
            }

            // Sets the default chip value to 5; this also plays the click sound, so SoundManager
            // has to exist before this Awake runs.
            SetCurrentBet(5);
            ScaleBetButton(currentBetButton);
        }

        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayButtonClickSound(); //play sound

            this.currentBetAmount = value;
        }

        // Method to add a bet (bet object added to the manager for streaming)
        public void AddBets(BetAmount bet, float betAmount)
        {
            // Check if the bet already exists in the player's bets
            BetData existingBetData = playerBets.Find(b => b.bet == bet);

            if (existingBetData != null)
            {
                // If the bet already exists, just update the amount
                existingBetData.amount += betAmount;
            }
            else
            {
                // If the bet doesn't exist, add a new one to the list
                BetData newBetData = new BetData
                {
                    bet = bet,
                    amount = betAmount
                };
                playerBets.Add(newBetData);
            }
        }

        public void ScaleBetButton(GameObject button)
        {
            // If there was a previously selected button, reset its scale
            if (previousBetButton != null && previousBetButton != button)
            {
                previousBetButton.transform.DOScale(1f, 0.2f).SetEase(Ease.InBack);
            }

            // Scale up the new button
            button.transform.DOScale(1.1f, 0.5f).SetEase(Ease.OutBack);

            // Update the previous button reference
            previousBetButton = button;
        }

        // Method to clear out bets and return coins
        public void ClearAllBetAndReturnCoins()
        {
            // Loop through stored bets to return coins
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData pb = playerBets[i];
                pb.bet.BackBetAmount(pb.amount, true);  // Return coins to player
            }

            // Clear the list of bets after processing
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Removes chips and stakes that have already been sent, without a refund, because those
        /// coins were spent on the ticket.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            // Loop through stored bets without returning coins
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData pb = playerBets[i];
                pb.bet.BackBetAmount(pb.amount, false);  // Remove bet without returning coins
            }

            // Clear the list of bets after processing
            playerBets.Clear();
        }

        // Method to rebet
        public void Rebet()
        {
            //diable the rebut button
            UIManager.Instance.m_RebetButton.interactable = false;

            if (playerRebetsBets.Count == 0)  // Use BetData list
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }

            float totalRebetCost = 0;
            foreach (var previousBetData in playerRebetsBets)  // Iterate over BetData
            {
                totalRebetCost += previousBetData.amount;  // Use amount from BetData
                if (previousBetData.bet.betAmount + playerRebetsBets.Where(b => b.bet == previousBetData.bet).Sum(b => b.amount) > 10000)
                {
                    Debug.Log("Bet limit reached, cannot rebet!");
                    return;
                }
            }

            // Check if the player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalRebetCost)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();  // Show a fly-away message if not enough coins
                return;
            }

            foreach (var previousBetData in playerRebetsBets)  // Iterate over BetData
            {
                var newBetData = new BetData
                {
                    bet = previousBetData.bet,
                    amount = previousBetData.amount
                };

                // Adds new entries instead of merging, so a digit that is already staked can get a
                // second entry in playerBets.
                playerBets.Add(newBetData);
                PlayerData.Instance.SubtractCoins(previousBetData.amount);
                previousBetData.bet.betAmount += previousBetData.amount;
                previousBetData.bet.SetCurrentBetAmountOnChips();
            }

            // Give feedback that the rebet was successful
            Debug.Log("Rebet successful!");
        }


        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();

            foreach (BetData betData in playerBets)
            {
                var tempBet = new BetData();
                tempBet.bet = betData.bet;
                tempBet.amount = betData.amount;

                playerPlacedBets.Add(tempBet);
            }
        }

        public void StoreRebet()
        {
            playerRebetsBets.Clear();
            foreach (BetData betData in playerBets)
            {
                var savedBet = new BetData
                {
                    bet = betData.bet,    // reference to the BetAmount
                    amount = betData.amount // store current amount
                };
                playerRebetsBets.Add(savedBet);
            }
        }

        public void DoubleBet()
        {
            if (playerBets.Count == 0)
            {
                return;
            }

            // Clone bets before modifying the collection
            var currentBets = new List<BetData>();
            // Works from copies because AddBets changes the amounts in playerBets; looping over
            // the live list would double the values again.
            foreach (var bet in playerBets)
            {
                var clonedBetData = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount
                };
                currentBets.Add(clonedBetData);
            }

            // Now double the bets based on the clones
            foreach (var bet in currentBets)
            {
                // A negative amount adds the stake to the digit and takes the same coins off the
                // player; there is no coin check first.
                bet.bet.BackBetAmount(-bet.amount, true);  // Increase the bet and deduct coins
                AddBets(bet.bet, bet.amount);              // Add to player's bets again
            }

            // Update the total bet UI
            UIManager.Instance.SetTotalBetPlacedValue();

        }

        // Method to get the total amount of bets placed
        public float GetTotalBetAmount()
        {
            float totalBetAmount = 0f;
            foreach (BetData bet in playerBets)
            {
                totalBetAmount += bet.amount;
            }
            return totalBetAmount;
        }

        // Method to convert total bet amount to string
        public string TotalBetToString()
        {
            // Return the total bet amount as a string
            return GetTotalBetAmount().ToString();
        }

        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();

            // Create list to hold draw numbers and bet quantities
            List<ApiHandler.SimpleDraw> betQuantities = new List<ApiHandler.SimpleDraw>();
            float totalBetValue = 0;

            // Iterate through all the player's bets
            foreach (BetData betData in playerBets)
            {
                // The digit is read from the GameObject name, which must be in the form
                // "Prefix_N", for example "Bet_7" giving "7".
                string betObjectName = betData.bet.name;

                // Split the bet name by underscore '_'
                string[] betNameParts = betObjectName.Split('_');

                // Ensure that there are exactly two parts
                if (betNameParts.Length != 2)
                {
                    Debug.LogWarning("Invalid bet name format: " + betObjectName);
                    continue; // Skip this bet if the name format is wrong
                }

                // Extract the number after the underscore
                string betNumberString = betNameParts[1];

                // Add the bet to the player's history
                BetData tempBet = new BetData
                {
                    bet = betData.bet,
                    amount = betData.amount
                };

                playerPlacedBets.Add(tempBet);

                // Add directly, assuming every betData already matches a valid drawno
                betQuantities.Add(new ApiHandler.SimpleDraw
                {
                    drawno = betNumberString,
                    drawqty = betData.amount,
                    drawtotal = betData.amount,
                    label = betData.amount.ToString()
                });

                totalBetValue += betData.amount;
            }


            // Send the bet data to the backend
            ApiHandler.Instance.CreateBet(totalBetValue.ToString(), betQuantities);

            // Store rebet data and clear player placed bets
            StoreRebet();
            playerPlacedBets.Clear();

            if (ApiHandler.Instance.isPrinterEnabled)
                ClearPlayerBetsAndNoReturnCoins();
        }


        public void RebuildPreviousBets(List<ApiHandler.PreviousBetData> previousBets)
        {
            // Clear existing bets

            ClearAllBetAndReturnCoins();

            foreach (var bet in previousBets)
            {
                string drawNo = bet.drawno;
                int totalAmount = bet.sumDrawQty;


                // Find the corresponding BetAmount component by its name suffix
                foreach (var betButton in UIManager.Instance.m_BetableButtons)
                {
                    BetAmount betAmount = betButton.GetComponent<BetAmount>();

                    // Matching on the name suffix alone means "_1" would also match a name ending
                    // in "_11".
                    if (betAmount != null && betAmount.name.EndsWith("_" + drawNo))
                    {
                        float amountValue = totalAmount;

                        // Create new BetData and add to playerBets
                        var newBetData = new BetData
                        {
                            bet = betAmount,
                            amount = amountValue
                        };
                        playerBets.Add(newBetData);
                        betAmount.betAmount += amountValue;

                        // Update the chips display
                        betAmount.SetCurrentBetAmountOnChips();

                        break; // Stop searching once matched
                    }
                }
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }
        public void CheckWin(float winValue)
        {
            print("Checkiing Win Value: " + winValue.ToString());
        }
    }
}
