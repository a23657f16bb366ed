/*
 * Keeps the player's bets for the current round, and the operations on them, in a scene singleton.
 * playerBets holds one entry per spot, merged by AddBets, and BetAmount components change both
 * their own amount and this list. Before a round is sent, CheckPlayerPlacedBets turns the bets
 * into draws for ApiHandler and copies them into playerRebetsBets, which Rebet later replays.
 * DoubleBet, ClearAllBetAndReturnCoins and RebuildPreviousBets change all spots at once. Spot
 * numbers are read from the part of each BetAmount object's name after its underscore.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlreRo
{
using static ApiHandler;


/// <summary>
/// A spot and the amount on it. The stored lists are built from new instances, so later changes to
/// playerBets entries do not alter them.
/// </summary>
[System.Serializable]
public class BetData
{
    public BetAmount bet;
    public float amount;


}
public class BetManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first BetManager to wake. Any later one destroys its game object and skips setup.
    /// </summary>
    public static BetManager Instance { get; private set; }
    public float currentBetAmount; // Stores the latest selected bet
    private GameObject previousBetButton;
    public GameObject currentBetButton; // Default bet button
    public List<BetData> playerBets = new List<BetData>(); // Tracks the player's bets
    public List<BetData> playerPlacedBets = new List<BetData>(); // Backs the player's coins
    public List<BetData> playerRebetsBets = new List<BetData>(); // Rebet the player's coins



    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
        {
            Destroy(gameObject);
            return;
        }

        // Starts with a chip value of 5 and highlights the default chip button. SetCurrentBet
        // plays the click sound, so SoundManager.Instance must already exist when this runs.
        SetCurrentBet(5f);
        ScaleBetButton(currentBetButton);
    }

    // Set the current bet amount when a bet button is clicked
    public void SetCurrentBet(float value)
    {
        SoundManager.Instance.PlayButtonClickSound();
        currentBetAmount = value;
    }

    /// <summary>
    /// Merges by spot: a second bet on the same BetAmount adds to its entry, so a spot appears at
    /// most once as long as every addition goes through here.
    /// </summary>
    public void AddBets(BetAmount bet, float betAmount)
    {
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
    /// Hides the previous chip button's object and shows the chosen one. Passing the same button
    /// twice keeps it shown.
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
    /// Refunds every spot through BackBetAmount, then empties the list and refreshes the total.
    /// </summary>
    public void ClearAllBetAndReturnCoins()
    {
        for (int i = 0; i < playerBets.Count; i++)
        {
            BetData bet = playerBets[i];
            bet.bet.BackBetAmount(bet.amount); // add the bet coins back to the player
        }
        playerBets.Clear();
        UIManager.Instance.SetTotalBetPlacedValue();
    }

    /// <summary>
    /// Takes every spot's amount off the table without a refund, as CheckPlayerPlacedBets does when
    /// printing is on. The total label is not refreshed here.
    /// </summary>
    public void ClearPlayerBetsAndNoReturnCoins()
    {
        for (int i = 0; i < playerBets.Count; i++)
        {
            BetData bet = playerBets[i];
            bet.bet.BackBetAmount(bet.amount, false); // remove the bet without returning coins
        }
        playerBets.Clear();
    }


    /// <summary>
    /// Replays the last stored round; the rebet button is disabled even when it returns early. The
    /// cap is checked only for spots that already hold a bet, so a stored 6,000 on a spot that now
    /// has 5,000 stops the whole rebet. Coins are checked against the sum of all stored amounts, so
    /// either every spot is replayed or none is.
    /// </summary>
    public void Rebet()
    {
        UIManager.Instance.m_RebetButton.interactable = false;
        if (playerRebetsBets.Count == 0)
        {
            Debug.LogWarning("No previous bets found for rebetting!");
            return;
        }

        // Calculate total bet amount
        float totalBetNeeded = 0;
        foreach (var bet in playerRebetsBets)
        {
            totalBetNeeded += bet.amount;
            BetData existingBet = playerBets.Find(b => b.bet == bet.bet);
            if (existingBet != null && existingBet.amount + bet.amount > 10000)
            {
                Debug.Log("Bet limit reached, cannot rebet!");
                return;
            }
        }

        // Check if player has enough coins for all bets
        if (PlayerData.Instance.GetTotalCoins() < totalBetNeeded)
        {
            Debug.Log("Not enough coins to rebet!");
            UIManager.Instance.ShowNotEnoughCoins();
            return;
        }

        // Rebet all bets
        foreach (var bet in playerRebetsBets)
        {
            // Merges into the spot's entry, or adds a new BetData to avoid reference issues
            AddBets(bet.bet, bet.amount);
            // Each replayed amount is charged, added to the spot's own amount and shown on its
            // chip.
            PlayerData.Instance.SubtractCoins(bet.amount);
            bet.bet.betAmount += bet.amount;
            bet.bet.SetCurrentBetAmountOnChips();
        }

        // Show confirmation
        Debug.Log("Rebet successful!");
    }

    /// <summary>
    /// Copies playerBets into playerPlacedBets as new BetData objects. The spots themselves are
    /// shared; only the amounts are copied.
    /// </summary>
    public void AddPlayerPrevBet()
    {
        playerPlacedBets.Clear();
        foreach (var placedBets in playerBets)
        {
            BetData bet = new BetData();
            bet.bet = placedBets.bet;
            bet.amount = placedBets.amount;
            playerPlacedBets.Add(bet);
        }
    }

    /// <summary>
    /// Replaces the rebet list with copies of the current bets, so that clearing playerBets
    /// afterwards leaves it intact.
    /// </summary>
    public void StoreRebet()
    {
        playerRebetsBets.Clear();
        foreach (var previousBet in playerBets)
        {
            BetData bet = new BetData
            {
                bet = previousBet.bet,
                amount = previousBet.amount,
            };
            playerRebetsBets.Add(bet);
        }
    }

    /// <summary>
    /// Doubles each spot. Passing a negative amount to BackBetAmount adds the amount again and
    /// subtracts the coins. The caller checks the coins; nothing is doubled when a spot would pass
    /// 10000.
    /// </summary>
    public void DoubleBet()
    {
        if (playerBets.Count == 0)
        {
            return;
        }

        // Copies are taken and every spot is checked against the cap before any is changed, so a
        // refusal leaves all spots as they were. With spots of 5,000 and 6,000, the second fails
        // and neither is doubled.
        List<BetData> newBets = new List<BetData>();

        for (int i = 0; i < playerBets.Count; i++)
        {
            if (playerBets[i].amount * 2 > 10000)
            {
                Debug.Log("Bet limit reached, cannot double!");
                return;
            }
            BetData bet = new BetData
            {
                bet = playerBets[i].bet,
                amount = playerBets[i].amount
            };
            newBets.Add(bet);
        }

        for (int i = 0; i < newBets.Count; i++)
        {
            BetData bet = newBets[i];
            // With 50 on a spot, BackBetAmount(-50) raises it to 100 and charges 50 coins, and
            // AddBets brings its entry from 50 to 100.
            bet.bet.BackBetAmount(-bet.amount);
            AddBets(bet.bet, bet.amount);
        }
        UIManager.Instance.SetTotalBetPlacedValue();
    }



    /// <summary>
    /// Sums the amounts in playerBets; an empty list gives 0.
    /// </summary>
    public float GetTotalBetAmount()
    {
        float total = 0;
        foreach (BetData bet in playerBets)
        {
            total += bet.amount;
        }
        return total;
    }

    public string TotalBetToString()
    {
        return GetTotalBetAmount().ToString();
    }



    /// <summary>
    /// Turns each bet into a draw whose number is the part of the name after the underscore, so a
    /// spot named "Bet_7" becomes draw "7". Names that do not split into exactly two parts are
    /// logged and left out of the draws and the total. StoreRebet below still copies them.
    /// Quantity, total and label all carry the amount.
    /// </summary>
    public void CheckPlayerPlacedBets()
    {
        playerPlacedBets.Clear();

        List<SimpleDraw> simpleDraws = new List<SimpleDraw>();
        float totalBet = 0f;

        foreach (var playerBet in playerBets)
        {
            string buttonName = playerBet.bet.name;
            string[] parts = buttonName.Split('_');

            if (parts.Length != 2)
            {
                Debug.LogWarning("Invalid bet name format: " + buttonName);
                continue;
            }

            string drawno = parts[1];
            // Store a copy of the bet in playerPlacedBets
            BetData bet = new BetData { bet = playerBet.bet, amount = playerBet.amount };
            playerPlacedBets.Add(bet);

            // Create the draws manually
            simpleDraws.Add(new SimpleDraw
            {
                drawno = drawno,
                drawqty = playerBet.amount,
                drawtotal = playerBet.amount,
                label = playerBet.amount.ToString()
            });

            totalBet += playerBet.amount;
        }

       // The total is sent as the string of the summed float. With printing enabled the table is
       // then cleared without a refund, because the coins were already taken when the chips were
       // placed.
       ApiHandler.Instance.CreateBet(totalBet.ToString(), simpleDraws);

        StoreRebet();
        playerPlacedBets.Clear();

            if (ApiHandler.Instance.isPrinterEnabled)
            {
                ClearPlayerBetsAndNoReturnCoins();
            }
        
        
    }

    /// <summary>
    /// Clears and refunds the current table. Then, for each previous draw, it finds the first
    /// bettable button whose name ends in an underscore plus that number, and adds the draw
    /// quantity to it; "_1" does not match a name ending in "_11". Entries are appended to
    /// playerBets directly rather than merged through AddBets.
    /// </summary>
    public void RebuildPreviousBets(List<ApiHandler.PreviousBetData> previousBets)
    {
        ClearAllBetAndReturnCoins();

        foreach (var previousBet in previousBets)
        {
            string drawNo = previousBet.drawno;
            int drawQty = previousBet.sumDrawQty;

            // Find the button with matching number among the betable buttons
            foreach (Button button in UIManager.Instance.m_BetableButtons)
            {
                BetAmount betAmount = button.GetComponent<BetAmount>();
                if (betAmount != null && betAmount.name.EndsWith("_" + drawNo))
                {
                    float amount = drawQty;

                    // Create new bet
                    BetData newBet = new BetData { bet = betAmount, amount = amount };
                    playerBets.Add(newBet);

                    // Update UI
                    betAmount.betAmount += amount;
                    betAmount.SetCurrentBetAmountOnChips();

                    break;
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
        print("Checkiing Win Value: " + winValue.ToString());
        
    }


}
}
