/*
 * Drives the wheel's Spine animation for a draw, then settles the round when the animation ends.
 * Settling means the win or lose sound, the take-win popup, bet clearing and refreshed draw data
 * through ApiHandler, BetManager and UIManager. PlayTargetAnimation starts the spin and locks the
 * betting buttons. The track's Complete event then leads through DelayedRestore to Win. Whether
 * betting reopens there or later depends on printer mode.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using TMPro;
using UnityEngine.UI;

namespace AlreRo
{
    public class SpineWheelController : MonoBehaviour
    {
        [Header("Spine Animation")]
        public SkeletonGraphic spineAnimation;
        private bool showRebet = false;

        [Header("Animation Settings")]
        public string targetAnimation = "0";

        public void PlayTargetAnimation()
        {
            // Invoke finds the method by its name, so renaming Test silences the wheel sound; the
            // sound starts half a second after this call.
            Invoke("Test", 0.5f);

            if (BetManager.Instance.GetTotalBetAmount() > 0)
                showRebet = true;

            UIManager.Instance.SetButtonInteractable(false);

            if (spineAnimation == null)
            {
                Debug.LogWarning("Spine animation not assigned.");
                return;
            }

            if (string.IsNullOrEmpty(targetAnimation))
            {
                Debug.LogError("Target animation name is empty.");
                return;
            }

            // Track 0 with loop set to false, so Complete fires once, at the end. Removing the
            // handler before adding it leaves exactly one handler on the entry.
            var track = spineAnimation.AnimationState.SetAnimation(0, targetAnimation, false);
            track.Complete -= OnAnimationComplete;
            track.Complete += OnAnimationComplete;
        }

        public void Test()
        {
            //Sound
            SoundManager.Instance.PlayWheelRotateSound();
        }

        public void SetInitialAnim(string rewardCode)
        {
            if (spineAnimation == null)
            {
                Debug.LogWarning("Spine animation not assigned.");
                return;
            }

            // A reward code of "7" selects the animation "D7". No Complete handler is attached, so
            // this pose does not run the Win sequence.
            string winningAnimationName = "D" + rewardCode;
            Debug.LogError("Setting initial animation to: " + winningAnimationName);
            spineAnimation.AnimationState.SetAnimation(0, winningAnimationName, false);
        }

        private void OnAnimationComplete(TrackEntry trackEntry)
        {
            Debug.LogError("Animation finished: " + trackEntry.Animation.Name);
            DelayedRestore();
        }

        private void DelayedRestore()
        {
            // The winning bet button starts flashing before the sounds, popup and state updates in
            // Win run.
            UIManager.Instance.SetWinValueGlow();
            Win();
        }

        public void Win()
        {
            HandleWinSounds();
            HandleBoosterDisplay();
            UpdateGameState();
        }

        private void HandleWinSounds()
        {
            // The effects source is stopped before the win or lose clip starts; stopping it
            // afterwards would cut that clip off.
            SoundManager.Instance.StopWheelRotateSound();

            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                SoundManager.Instance.BraleTraSound();

                if (UIManager.Instance.m_TakeWinPopUp != null && !ApiHandler.Instance.isPrinterEnabled)
                    UIManager.Instance.m_TakeWinPopUp.SetActive(true);

                ApiHandler.Instance.FetchDrawBalance();
            }
            else
            {
                // When nothing is won, the lose sound plays only if bets were on the table, and
                // those bets are cleared without returning coins.
                if (BetManager.Instance.GetTotalBetAmount() > 0)
                {
                    SoundManager.Instance.PlayLooseSound();
                    BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                }
            }

        }

        private void HandleBoosterDisplay()
        {
        }

        private void UpdateGameState()
        {
            // Printer mode has no take step, so bets are cleared with coins returned and betting
            // reopens here. In take mode SetTotalWinAmountValue decides whether to reopen.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                BetManager.Instance.ClearAllBetAndReturnCoins();
                UIManager.Instance.SetButtonInteractable(true);
            }

            // Ticket cancelling is reopened. The timer, last results and next draw time are then
            // requested for the next round.
            UIManager.Instance.infoPanel.CancelTicketButton.interactable = true;
            ApiHandler.Instance.GetTimer();
            ApiHandler.Instance.FetchLastDrawResults();
            ApiHandler.Instance.FetchNextDrawTime();
            UIManager.Instance.SetTotalWinAmountValue();
        }
    }
}
