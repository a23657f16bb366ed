/*
 * Represents one bettable number on the table. Clicking it moves the selected chip value from the
 * player's coins onto this spot, and right-clicking returns the whole spot to the coins. A chip
 * object under chipsParrent shows the running amount. Each change is mirrored into BetManager's
 * playerBets list, and the table total is refreshed through UIManager. A static field remembers
 * the last spot clicked so that its highlight child can be switched off when another spot is used.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AlreRo
{
public class BetAmount : MonoBehaviour, IPointerClickHandler
{
    public float betAmount;
    public GameObject BetButtonGlow;
    public Button BetButton;
    public Transform chipsParrent;
    internal ChipsGrand currentChips; // Instance of the current ChipsGrand prefab

    /// <summary>
    /// Shared by all instances: the spot that last received a bet, used to switch off its first
    /// child once another spot is clicked while it holds nothing.
    /// </summary>
    private static BetAmount activeBetAmount;

    private void Start()
    {
        BetButton.onClick.AddListener(OnBetButtonClicked);
    }

    // Detect right-click directly on the object
    public void OnPointerClick(PointerEventData eventData)
    {
        // Right-clicks are ignored while the button is not interactable, so clearing follows the
        // same lock as placing.
        if (eventData.button == PointerEventData.InputButton.Right && BetButton.interactable)
        {
            OnRightClickClearBet();
        }
    }

    /// <summary>
    /// Refunds the full amount, drops this spot's entry from playerBets, then zeroes it. With
    /// nothing bet, the right-click does nothing.
    /// </summary>
    private void OnRightClickClearBet()
    {
        if (betAmount > 0)
        {
            SoundManager.Instance.PlayButtonClickSound();
            PlayerData.Instance.AddCoins(betAmount);

            BetData matchedBet = BetManager.Instance.playerBets.Find(b => b.bet == this);
            if (matchedBet != null)
            {
                BetManager.Instance.playerBets.Remove(matchedBet);
            }

            betAmount = 0;
            // With betAmount at zero this destroys the chip and refreshes the total.
            SetCurrentBetAmountOnChips();
            Debug.Log("Bet cleared via right-click");
        }
    }

    private void OnBetButtonClicked()
    {
        UIManager.Instance.StopBetWinGlow();

        float totalCoins = PlayerData.Instance.GetTotalCoins();
        float betAmountToAdd = BetManager.Instance.currentBetAmount;

        // Coins are checked before the per-spot cap. A spot holding 9,995 with a chip of 10 is
        // refused because 10,005 is over 10,000, even when coins suffice.
        if (totalCoins < betAmountToAdd)
        {
            Debug.Log("❌ Not enough coins!");
            
            UIManager.Instance.ShowNotEnoughCoins();
            return;
        }
       else if (betAmount + betAmountToAdd > 10000)
        {
            Debug.Log("❌ Bet exceeds 10,000 limit!");
            return;
        }

        SoundManager.Instance.PlayButtonClickSound();

        // A chip value of zero passes both checks but changes nothing apart from playing the click
        // sound.
        if (betAmountToAdd > 0)
        {
            // Add bet and deduct coins
            BetManager.Instance.AddBets(this, betAmountToAdd);
            PlayerData.Instance.SubtractCoins(betAmountToAdd);
            betAmount += betAmountToAdd;

            SetCurrentBetAmountOnChips();

            // Activate the first child of this object
            if (transform.childCount > 0)
            {
                transform.GetChild(0).gameObject.SetActive(true);
            }

            // Deactivate the first child of the previous bet amount object
            if (activeBetAmount != null && activeBetAmount != this)
            {
                if (activeBetAmount.betAmount <= 0 && activeBetAmount.transform.childCount > 0)
                {
                    activeBetAmount.transform.GetChild(0).gameObject.SetActive(false);
                }
            }

            // Track this as the active card
            activeBetAmount = this;
        }
    }

    // Safely pick and destroy chip prefab if needed
    public void SetCurrentBetAmountOnChips()
    {
        // A chip is created on demand before the amount is checked, so a zero amount creates a
        // chip and destroys it straight away.
        if (currentChips == null)
        {
            currentChips = Instantiate(UIManager.Instance.chipsPrefab, chipsParrent);
        }

        if (betAmount <= 0)
        {
            Destroy(currentChips.gameObject);
            currentChips = null;
        }

        if (betAmount > 0)
        {
            currentChips.chipsValueText.text = betAmount.ToString();
        }

        UIManager.Instance.SetTotalBetPlacedValue();
    }

    // Back Bet
    public void BackBetAmount(float betAmount, bool addCoins = true)
    {
        // Subtracts from the spot and, when addCoins is true, refunds the coins. A negative
        // betAmount therefore raises the spot and charges the coins, which DoubleBet relies on. At
        // zero or below, the chip is destroyed directly and the highlight turned off, without
        // going through SetCurrentBetAmountOnChips.
        this.betAmount -= betAmount;
        if (addCoins)
        {
            PlayerData.Instance.AddCoins(betAmount);
        }

        if (this.betAmount <= 0)
        {
            if (transform.childCount > 0)
            {
                transform.GetChild(0).gameObject.SetActive(false);
            }
            Destroy(currentChips.gameObject);
            currentChips = null;
        }
        else
        {
            SetCurrentBetAmountOnChips();
            if (transform.childCount > 0)
            {
                transform.GetChild(0).gameObject.SetActive(true);
            }
        }
    }
}
}
