/*
 * Single shared bet slip for the table. playerBets lists each staked spot with its amount. Spots,
 * the chip selector, and the clear, double and rebet controls all change it. CheckPlayerPlacedBets
 * turns the slip into draw entries for ApiHandler.CreateBet and then snapshots it into
 * playerRebetsBets, which Rebet later replays. RebuildPreviousBets refunds the slip and refills it
 * from server data. The eight group methods add the chip value to every spot in a list set up in
 * the inspector, after one balance check for the whole group.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LuckyCards16
{
    
	public class BetManager : MonoBehaviour
	{
		/// <summary>
		/// Set by the first instance's Awake; later instances destroy themselves.
		/// </summary>
		public static BetManager Instance { get; private set; }

		/// <summary>
		/// Chip value used for each new stake. Awake sets it to 5, and SetCurrentBet changes it.
		/// </summary>
		public float currentBetAmount = 0;
		public List<BetData> playerBets = new List<BetData>();
		/// <summary>
		/// Copy buffer: AddPlayerPrevBet fills it, and CheckPlayerPlacedBets fills it and then
		/// clears it again.
		/// </summary>
		public List<BetData> playerPlacedBets = new List<BetData>();
		/// <summary>
		/// Snapshot of the last submitted slip, replayed by Rebet.
		/// </summary>
		public List<BetData> playerRebetsBets = new List<BetData>();

		/// <summary>
		/// Each group method uses only the bet references in its list as targets. The amount fields
		/// of these entries are not read.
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
        /// Button currently shown enlarged, so the next selection can shrink it back.
        /// </summary>
        private GameObject previousBetButton = null;

        public GameObject currentBetButton;

		void Awake()
		{
			// Only the first instance registers. Any duplicate is destroyed and skips the setup
			// below.
			if (Instance == null)
			{
				Instance = this;
			}
			else
			{
				Destroy(gameObject);
				return;
			}

			// SetCurrentBet plays a click sound, so SoundManager.Instance must already exist when
			// this Awake runs.
			SetCurrentBet(5);
            // currentBetButton must be assigned in the inspector, because ScaleBetButton reads its
            // transform.
            ScaleBetButton(currentBetButton);
        }

        public void SetCurrentBet(float value)
		{
			SoundManager.Instance.PlayButtonClickSound();
            currentBetAmount = value;
		}

		/// <summary>
		/// Merges by spot reference: an existing entry grows, otherwise a new one is added. This
		/// only updates the slip; callers change coins and the spot's betAmount themselves.
		/// </summary>
		public void AddBets(BetAmount bet, float betAmount)
		{
			BetData existingBetData = playerBets.Find(b => b.bet == bet);
			if (existingBetData != null)
			{
				existingBetData.amount += betAmount;
			}
			else
			{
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
            // The old button shrinks only when it differs from the new one, so choosing the same
            // chip twice leaves it enlarged.
            if (previousBetButton != null && previousBetButton != button)
            {
                previousBetButton.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
            }

            button.transform.DOScale(1.1f, 0.5f).SetEase(Ease.InBack);

            previousBetButton = button;
        }

		/// <summary>
		/// Each spot loses its stake. Coins are returned only for non-special spots, and then the
		/// slip and the total display are reset.
		/// </summary>
		public void ClearAllBetAndReturnCoins()
		{
			for (int i = 0; i < playerBets.Count; i++)
			{
				BetData betData = playerBets[i];
				bool retunCoins = !betData.bet.isSpecialBet;
				betData.bet.BackBetAmount(betData.amount, retunCoins);
			}

			playerBets.Clear();
			UIManager.Instance.SetTotalBetPlacedValue();
		}

		/// <summary>
		/// Same unwinding with no refund. It is used after a ticket is printed, when the coins have
		/// already been spent.
		/// </summary>
		public void ClearPlayerBetsAndNoReturnCoins()
		{
			for (int i = 0; i < playerBets.Count; i++)
			{
				BetData betData = playerBets[i];
				betData.bet.BackBetAmount(betData.amount, false);
			}

			playerBets.Clear();
		}

		/// <summary>
		/// The rebet button is disabled first, so it stays off even when the rebet is refused
		/// below.
		/// </summary>
		public void Rebet()
		{
			UIManager.Instance.m_RebetButton.interactable = false;
            if (playerRebetsBets.Count == 0)
			{
				Debug.LogWarning("No previous bets found for rebetting!");
				return;
			}

			// Calculate total amount for rebet
			float totalRebetAmount = 0f;
			// This first pass only validates and totals; no coins or stakes change until both
			// checks pass.
			foreach (BetData betData in playerRebetsBets)
			{
				totalRebetAmount += betData.amount;
				// Sums every snapshot amount for the same spot and adds the live stake. Example: a
				// spot at 9,980 with 30 in the snapshot gives 10,010, and the whole rebet is
				// refused.
				if (betData.bet.betAmount + playerRebetsBets.Where(b => b.bet == betData.bet).Sum(b => b.amount) > 10000)
				{
					Debug.Log("Bet limit reached, cannot rebet!");
					return;
				}
			}

			// Check if player has enough coins

			if (PlayerData.Instance.GetTotalCoins() < totalRebetAmount)
			{
				Debug.Log("Not enough coins to rebet!");
				UIManager.Instance.ShowNotEnoughCoins();
				return;
			}

			// If player has enough coins, proceed with rebet
			foreach (BetData betData in playerRebetsBets)
			{
				// Entries are appended without merging, so a spot already on the slip can end up
				// with a second entry.
				BetData newBetData = new BetData
				{
					bet = betData.bet,
					amount = betData.amount
				};

				playerBets.Add(newBetData);

				// Subtract the coins from player's balance
				if(!betData.bet.isSpecialBet)
                {
					PlayerData.Instance.SubtractCoins(betData.amount);
                }
                betData.bet.betAmount += betData.amount;
                betData.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("Rebet successful!");
		}

		/// <summary>
		/// Copies entries into new BetData objects, so later changes to playerBets amounts do not
		/// reach the copy.
		/// </summary>
		public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();

            foreach (BetData betData in playerBets)
            {
                BetData newBetData = new BetData();

                newBetData.bet = betData.bet;
                newBetData.amount = betData.amount;

                playerPlacedBets.Add(newBetData);
            }
        }

        /// <summary>
        /// Replaces the rebet snapshot with copies of the current slip entries.
        /// </summary>
        public void StoreRebet()
        {
            playerRebetsBets.Clear();

            foreach (BetData betData in playerBets)
            {
                BetData newBetData = new BetData
                {
                    bet = betData.bet,
                    amount = betData.amount
                };

                playerRebetsBets.Add(newBetData);
            }
        }

        /// <summary>
        /// Works from copies because AddBets changes the live entries. Each spot is raised by its
        /// original amount only. Example: a 20 entry becomes 40, and 20 more coins are taken for a
        /// non-special spot.
        /// </summary>
        public void DoubleBet()
        {
            if (playerBets.Count == 0)
            {
                return;
            }

            List<BetData> tempBets = new List<BetData>();

            foreach (BetData betData in playerBets)
            {
                BetData newBetData = new BetData
                {
                    bet = betData.bet,
                    amount = betData.amount
                };

                tempBets.Add(newBetData);
            }

            foreach (BetData betData in tempBets)
            {
                // A negative amount adds the stake back onto the spot and, for non-special spots,
                // takes the same coins. For example, a 20 stake becomes 40 and the balance drops by 20.
                betData.bet.BackBetAmount(-betData.amount, !betData.bet.isSpecialBet);
                AddBets(betData.bet, betData.amount);
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Total of non-special entries only, since special spots are not charged coins.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float totalBet = 0;

            foreach (BetData betData in playerBets)
            {
                if (!betData.bet.isSpecialBet)
                {
                    totalBet += betData.amount;
                }
            }

            return totalBet;
        }

        /// <summary>
        /// Same sum as GetTotalBetAmount, returned as text.
        /// </summary>
        public string TotalBetToString()
        {
            float totalBet = 0;

            foreach (BetData betData in playerBets)
            {
                if (!betData.bet.isSpecialBet)
                {
                    totalBet += betData.amount;
                }
            }

            return totalBet.ToString();
        }

        /// <summary>
        /// Builds the draw list for ApiHandler.CreateBet from every non-special spot whose name has
        /// exactly one underscore. Example: a spot named "Spot_12" sends draw number "12". It then
        /// snapshots the slip for Rebet.
        /// </summary>
        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();
            List<ApiHandler.SimpleDraw> tempBet = new List<ApiHandler.SimpleDraw>();
            // Spots with these names are left out of the request.
            var ignoredNames = new HashSet<string>
            {
                "AllAceBet","AllHeartBet","AllSpadeBet","AllDiamondBet","AllClubsBet",
                "AllJacksBet","AllQueensBet","AllKingsBet"
            };
            float totalBetAmount = 0;

            foreach (BetData betData in playerBets)
            {
                var betName = betData.bet.name;

                if (ignoredNames.Contains(betName))
                {
                    continue;
                }

                // The part after the underscore is the draw number
                string[] parts = betName.Split('_');
                if (parts.Length != 2)
                {
                    Debug.LogWarning("Invalid bet name format: " + betName);
                    continue;
                }

                string drawNo = parts[1];

                BetData newBetData = new BetData
                {
                    bet = betData.bet,
                    amount = betData.amount
                };

                playerPlacedBets.Add(newBetData);

                // Quantity and total both carry the staked amount, and the label is the same
                // amount as text.
                var structSimpleBet = new ApiHandler.SimpleDraw
                {
                    drawno = drawNo,
                    drawqty = betData.amount,
                    drawtotal = betData.amount,
                    label = betData.amount.ToString()
                };
                tempBet.Add(structSimpleBet);
                totalBetAmount += betData.amount;
            }

            // The total counts only the entries that were sent, so skipped names do not add to it.
            ApiHandler.Instance.CreateBet(totalBetAmount.ToString(), tempBet);

            // Saving Bets For hard check game tables with rebets.
            StoreRebet();

            // The copy was only needed while building the request.
            playerPlacedBets.Clear();

            // With a printer the board is emptied without refunds, because the coins were already
            // taken when the bets were placed.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                ClearPlayerBetsAndNoReturnCoins();
            }
        }

        /// <summary>
        /// The refund happens first, so coins from the current slip come back before the server's
        /// bets are shown.
        /// </summary>
        public void RebuildPreviousBets(List<ApiHandler.PreviousBetData> previousBets)
        {
            ClearAllBetAndReturnCoins();

            foreach (var bet in previousBets)
            {
                string drawNo = bet.drawno;
                int qty = bet.sumDrawQty;

                // The first non-special button whose name ends in "_" plus the draw number takes
                // the whole quantity; later matches are ignored. No coins are taken here.
                foreach (var button in UIManager.Instance.m_BetableButtons)
                {
                    var betAmount = button.GetComponent<BetAmount>();
                    if (betAmount != null && !betAmount.isSpecialBet && betAmount.name.EndsWith("_" + drawNo))
                    {
                        float betAmountValue = qty;

                        BetData newBetData = new BetData
                        {
                            bet = betAmount,
                            amount = betAmountValue
                        };

                        playerBets.Add(newBetData);

                        betAmount.betAmount = betAmount.betAmount + betAmountValue;
                        betAmount.SetCurrentBetAmountOnChips();
                        break;
                    }
                }
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Only logs the value.
        /// </summary>
        public void CheckWin(float winValue)
        {
            print("Checkiing Win Value: " + winValue);
        }

        /// <summary>
        /// Pattern shared by all eight group methods. Example: four spots with a chip of 10 need a
        /// balance of at least 40, then each spot gains 10 and each non-special spot costs 10. An
        /// empty list only logs a warning.
        /// </summary>
        public void AllHeartButtonsClicked()
        {
            if (allHeartsBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float totalSpecialBetAmount = allHeartsBets.Count * currentBetAmount;

            // Check if player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalSpecialBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // If player has enough coins, proceed with all heart bet
            foreach (BetData betData in allHeartsBets)
            {
                // Check if the bet already exists in playerBets to merge
                BetData existingBetData = playerBets.Find(b => b.bet == betData.bet);
                if (existingBetData != null)
                {
                    existingBetData.amount += currentBetAmount;
                }
                else
                {
                    BetData newBetData = new BetData
                    {
                        bet = betData.bet,
                        amount = currentBetAmount
                    };

                    playerBets.Add(newBetData);
                }

                // Subtract the coins from player's balance
                if (!betData.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                // The stake is raised directly here rather than through the spot's click handler,
                // so the 10000 check in the click handler does not run for these spots.
                betData.bet.betAmount = betData.bet.betAmount + currentBetAmount;
                betData.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }

        /// <summary>
        /// Same steps as AllHeartButtonsClicked, applied to allSpadesBets.
        /// </summary>
        public void AllSpadesButtonsClicked()
        {
            if (allSpadesBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float totalSpecialBetAmount = allSpadesBets.Count * currentBetAmount;

            // Check if player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalSpecialBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // If player has enough coins, proceed with all spades bet
            foreach (BetData betData in allSpadesBets)
            {
                // Check if the bet already exists in playerBets to merge
                BetData existingBetData = playerBets.Find(b => b.bet == betData.bet);
                if (existingBetData != null)
                {
                    existingBetData.amount += currentBetAmount;
                }
                else
                {
                    BetData newBetData = new BetData
                    {
                        bet = betData.bet,
                        amount = currentBetAmount
                    };

                    playerBets.Add(newBetData);
                }

                // Subtract the coins from player's balance
                if (!betData.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                betData.bet.betAmount = betData.bet.betAmount + currentBetAmount;
                betData.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }

        /// <summary>
        /// Same steps as AllHeartButtonsClicked, applied to allDiamondsBets.
        /// </summary>
        public void AllDiamondsButtonsClicked()
        {
            if (allDiamondsBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float totalSpecialBetAmount = allDiamondsBets.Count * currentBetAmount;

            // Check if player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalSpecialBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // If player has enough coins, proceed with all diamonds bet
            foreach (BetData betData in allDiamondsBets)
            {
                // Check if the bet already exists in playerBets to merge
                BetData existingBetData = playerBets.Find(b => b.bet == betData.bet);
                if (existingBetData != null)
                {
                    existingBetData.amount += currentBetAmount;
                }
                else
                {
                    BetData newBetData = new BetData
                    {
                        bet = betData.bet,
                        amount = currentBetAmount
                    };

                    playerBets.Add(newBetData);
                }

                // Subtract the coins from player's balance
                if (!betData.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                betData.bet.betAmount = betData.bet.betAmount + currentBetAmount;
                betData.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }

        /// <summary>
        /// Same steps as AllHeartButtonsClicked, applied to allClubsBets.
        /// </summary>
        public void AllClubsButtonsClicked()
        {
            if (allClubsBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float totalSpecialBetAmount = allClubsBets.Count * currentBetAmount;

            // Check if player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalSpecialBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // If player has enough coins, proceed with all clubs bet
            foreach (BetData betData in allClubsBets)
            {
                // Check if the bet already exists in playerBets to merge
                BetData existingBetData = playerBets.Find(b => b.bet == betData.bet);
                if (existingBetData != null)
                {
                    existingBetData.amount += currentBetAmount;
                }
                else
                {
                    BetData newBetData = new BetData
                    {
                        bet = betData.bet,
                        amount = currentBetAmount
                    };

                    playerBets.Add(newBetData);
                }

                // Subtract the coins from player's balance
                if (!betData.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                betData.bet.betAmount = betData.bet.betAmount + currentBetAmount;
                betData.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }

        /// <summary>
        /// Same steps as AllHeartButtonsClicked, applied to alJacksBets.
        /// </summary>
        public void AllJacksButtonsClicked()
        {
            if (alJacksBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float totalSpecialBetAmount = alJacksBets.Count * currentBetAmount;

            // Check if player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalSpecialBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // If player has enough coins, proceed with all jacks bet
            foreach (BetData betData in alJacksBets)
            {
                // Check if the bet already exists in playerBets to merge
                BetData existingBetData = playerBets.Find(b => b.bet == betData.bet);
                if (existingBetData != null)
                {
                    existingBetData.amount += currentBetAmount;
                }
                else
                {
                    BetData newBetData = new BetData
                    {
                        bet = betData.bet,
                        amount = currentBetAmount
                    };

                    playerBets.Add(newBetData);
                }

                // Subtract the coins from player's balance
                if (!betData.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                betData.bet.betAmount = betData.bet.betAmount + currentBetAmount;
                betData.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }

        /// <summary>
        /// Same steps as AllHeartButtonsClicked, applied to allQuuensBets.
        /// </summary>
        public void AllQueensButtonsClicked()
        {
            if (allQuuensBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float totalSpecialBetAmount = allQuuensBets.Count * currentBetAmount;

            // Check if player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalSpecialBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // If player has enough coins, proceed with all queens bet
            foreach (BetData betData in allQuuensBets)
            {
                // Check if the bet already exists in playerBets to merge
                BetData existingBetData = playerBets.Find(b => b.bet == betData.bet);
                if (existingBetData != null)
                {
                    existingBetData.amount += currentBetAmount;
                }
                else
                {
                    BetData newBetData = new BetData
                    {
                        bet = betData.bet,
                        amount = currentBetAmount
                    };

                    playerBets.Add(newBetData);
                }

                // Subtract the coins from player's balance
                if (!betData.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                betData.bet.betAmount = betData.bet.betAmount + currentBetAmount;
                betData.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }

        /// <summary>
        /// Same steps as AllHeartButtonsClicked, applied to allKingsBets.
        /// </summary>
        public void AllKingsButtonsClicked()
        {
            if (allKingsBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float totalSpecialBetAmount = allKingsBets.Count * currentBetAmount;

            // Check if player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalSpecialBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // If player has enough coins, proceed with all kings bet
            foreach (BetData betData in allKingsBets)
            {
                // Check if the bet already exists in playerBets to merge
                BetData existingBetData = playerBets.Find(b => b.bet == betData.bet);
                if (existingBetData != null)
                {
                    existingBetData.amount += currentBetAmount;
                }
                else
                {
                    BetData newBetData = new BetData
                    {
                        bet = betData.bet,
                        amount = currentBetAmount
                    };

                    playerBets.Add(newBetData);
                }

                // Subtract the coins from player's balance
                if (!betData.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                betData.bet.betAmount = betData.bet.betAmount + currentBetAmount;
                betData.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("All Hearts bet placed successfully! Current Bet Amount: " + currentBetAmount);
        }

        /// <summary>
        /// Same steps as AllHeartButtonsClicked, applied to allAcesBets, with no closing log.
        /// </summary>
        public void AllAcesButtonsClicked()
        {
            if (allAcesBets.Count == 0)
            {
                Debug.LogWarning("No previous All Hearts bets found!");
                return;
            }

            float totalSpecialBetAmount = allAcesBets.Count * currentBetAmount;

            // Check if player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalSpecialBetAmount)
            {
                Debug.Log("Not enough coins to place All Hearts bet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // If player has enough coins, proceed with all aces bet
            foreach (BetData betData in allAcesBets)
            {
                // Check if the bet already exists in playerBets to merge
                BetData existingBetData = playerBets.Find(b => b.bet == betData.bet);
                if (existingBetData != null)
                {
                    existingBetData.amount += currentBetAmount;
                }
                else
                {
                    BetData newBetData = new BetData
                    {
                        bet = betData.bet,
                        amount = currentBetAmount
                    };

                    playerBets.Add(newBetData);
                }

                // Subtract the coins from player's balance
                if (!betData.bet.isSpecialBet)
                {
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                }
                betData.bet.betAmount = betData.bet.betAmount + currentBetAmount;
                betData.bet.SetCurrentBetAmountOnChips();
            }
        }
    }

    /// <summary>
    /// One slip entry: a spot and the amount staked on it. Serializable so the lists show in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }

}
