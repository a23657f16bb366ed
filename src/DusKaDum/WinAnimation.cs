/*
 * Settles a finished draw. On a server-reported win it plays the win sound, shows the take-win
 * popup when no printer is used and refreshes the draw balance; otherwise any remaining bets are
 * cleared with a loss sound. It then resets printer-mode bets, re-enables ticket cancelling, and
 * requests the next timer, the last results and the win display.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DusKaDum
{
    public class WinAnimation : MonoBehaviour
    {
        public void BraleTraAnimation()
        {
            CheckWin();
        }

        public void CheckWin()
        {
            if (ApiHandler.Instance.GetWinAmountValue() > 0f)
            {
                SoundManager.Instance.BraleTraSound();
                if (UIManager.Instance.m_TakeWinPopUp != null && !ApiHandler.Instance.isPrinterEnabled)
                {
                    UIManager.Instance.m_TakeWinPopUp.SetActive(value: true);
                }
                ApiHandler.Instance.FetchDrawBalance();
            }
            else if (BetManager.Instance.GetTotalBetAmount() > 0f)
            {
                SoundManager.Instance.PlayLooseSound();
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }
            
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                BetManager.Instance.ClearAllBetAndReturnCoins();
                UIManager.Instance.SetButtonInteractable(true);
            }
            UIManager.Instance.cancelTicket.cancelTicketButton.interactable = true;
            ApiHandler.Instance.GetTimer();
            ApiHandler.Instance.FetchLastDrawResults();
            UIManager.Instance.SetTotalWinAmountValue();
        }
    }
}
