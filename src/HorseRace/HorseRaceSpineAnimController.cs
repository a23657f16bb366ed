/*
 * Runs one race animation and then moves the game on to the next round. PlayTargetAnimation
 * disables the buttons, schedules the stand and run sounds, and plays targetAnimation once on
 * track 0. When that entry completes, Win stops the wheel sound, and UpdateGameState re-enables
 * controls, refreshes timer, results and next draw time, hides the horse animation object and
 * plays a win or loss sound. All shared state lives in the UIManager, ApiHandler, BetManager and
 * SoundManager singletons.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

namespace HorseRace
{
    public class HorseRaceSpineAnimController : MonoBehaviour
    {
        [Header("Spine Animation")]
        public SkeletonGraphic spineAnimation;

        [Header("Animation Settings")]
        public string targetAnimation = "0";

        // Unity life-cycle
        public void Start()
        {
        }

        /// <summary>
        /// Button callback to play the configured animation.
        /// </summary>
        public void PlayTargetAnimation()
        {
            // Invoke finds these methods by name, so renaming PlayAtStand or PlayRunSound stops
            // the sounds without an error. They are scheduled before the checks below, so they
            // fire even when no animation plays.
            Invoke("PlayAtStand", 0.7f);
            Invoke("PlayRunSound", 7f);

            // The buttons stay non-interactable until UpdateGameState runs after the animation
            // completes.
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

            // Looping is off, so Complete fires once, when the animation ends.
            TrackEntry entry = spineAnimation.AnimationState.SetAnimation(0, targetAnimation, false);

            // Removing before adding keeps OnAnimationComplete from being attached twice to the
            // same entry.
            entry.Complete -= OnAnimationComplete;
            entry.Complete += OnAnimationComplete;
        }

        public void PlayAtStand()
        {
            SoundManager.Instance.PlayHorseAtStandSound();
        }
        public void PlayRunSound()
        {
            SoundManager.Instance.PlayHorseRun();
        }

        private void OnAnimationComplete(TrackEntry trackEntry)
        {
            Debug.LogError("Animation finished: " + trackEntry.Animation.Name);
            Win();
        }

        public void Win()
        {
            HandleWinSounds();
            UpdateGameState();
        }

        private void HandleWinSounds()
        {
            SoundManager.Instance.StopWheelRotateSound();
        }

        private void UpdateGameState()
        {
            // With the printer enabled, bets are cleared with their coins returned and the buttons
            // come back at once; without it they stay disabled at this point.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                BetManager.Instance.ClearAllBetAndReturnCoins();
                UIManager.Instance.SetButtonInteractable(true);
            }
            UIManager.Instance.infoPanel.CancelTicketButton.interactable = true;

            ApiHandler.Instance.GetTimer();
            ApiHandler.Instance.FetchLastDrawResults();
            UIManager.Instance.SetTotalWinAmountValue();
            ApiHandler.Instance.FetchNextDrawTime(); // Start next round

            // Reset horse animation state
            UIManager.Instance.m_HorseAnimGameObject.SetActive(false);

            // Play appropriate sound based on results
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                SoundManager.Instance.BraleTraSound();
                if (UIManager.Instance.m_TakeWinPopUp != null && ApiHandler.Instance.isPrinterEnabled == false)
                {
                    UIManager.Instance.m_TakeWinPopUp.SetActive(true);
                }
                ApiHandler.Instance.FetchDrawBalance();
            }
            else if (BetManager.Instance.GetTotalBetAmount() > 0)
            {
                SoundManager.Instance.PlayLooseSound();
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }
        }
    }
}
