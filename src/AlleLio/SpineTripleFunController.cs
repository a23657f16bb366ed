/*
 * Plays the wheel's result animation and then settles the round. Other code must put the result
 * into targetAnimation and targetAnimation_SingleNum before PlayTargetAnimation runs.
 * PlayTargetAnimation plays the Spine clip of that name once, and its completion handler shows the
 * digits, starts the centre sprite loop and calls Win. Win updates sound, messages, buttons and
 * API requests, then clears both result strings so the next spin needs a new result.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using TMPro;
namespace AlleLio
{
    public class SpineTripleFunController : MonoBehaviour
    {
        [Header("Spine Animation")]
        public SkeletonGraphic spineAnimation;

        [Header("Trigger Button")]
        public Button startButton;
        [Header("Animation Settings")]
        public string targetAnimation = "0";
        public string targetAnimation_SingleNum = "0";
        public GameObject m_MiddleAnimParent;
        public TextMeshProUGUI m_ResultNumber;
        public TextMeshProUGUI m_ResultOnWheelNumber1;
        public TextMeshProUGUI m_ResultOnWheelNumber2;
        public TextMeshProUGUI m_ResultOnWheelNumber3;
        public Image m_MiddleAnim;
        public Sprite[] m_MiddleSprite;
        public Image m_MiddleCircleGlow;
        public Sprite[] m_MiddleCircleGlowSprite;
        /// <summary>
        /// Set when a bet is on the table as the spin starts, and consumed once by Win to offer a
        /// rebet.
        /// </summary>
        bool showRebet = false;
        Coroutine middleSpritesRoutine;

        void Start()
        {
            if (startButton != null)
            {
                startButton.onClick.AddListener(PlayTargetAnimation);
            }
            m_MiddleAnimParent.SetActive(false);
            // Cleared so the start button does nothing until a result has been assigned.
            targetAnimation = "";
        }

        public void PlayTargetAnimation()
        {
            // Checked before anything is reset, so a click with no result leaves the previous
            // display intact.
            if (string.IsNullOrEmpty(targetAnimation))
            {
                Debug.LogWarning("Target animation name is empty. Cannot play animation.");
                return;
            }
            m_ResultOnWheelNumber1.text = "";
            m_ResultOnWheelNumber2.text = "";
            m_ResultOnWheelNumber3.text = "";
            m_ResultNumber.text = "";
            m_MiddleAnimParent.SetActive(false);
            SoundManager.Instance.PlayWheelRotateSound();

            if (BetManager.Instance.GetTotalBetAmount() > 0)
            {
                showRebet = true;
            }

            // Buttons stay disabled until Win, which re-enables them only when the printer is
            // enabled.
            UIManager.Instance.SetButtonInteractable(false);

            if (spineAnimation == null)
            {
                Debug.LogWarning("Spine animation not assigned.");
                return;
            }

            if (string.IsNullOrEmpty(targetAnimation))
            {
                Debug.LogWarning("Target animation name is empty.");
                return;
            }

            UIManager.Instance.m_BottomMessageBox.text = "FOR AMUSEMENT ONLY NO CASH VALUE.";
            // Track 0, no loop: the result clip replaces whatever is playing and fires Complete
            // once.
            var track = spineAnimation.AnimationState.SetAnimation(0, targetAnimation, false);
            // Remove any existing listener to prevent duplicate calls
            track.Complete -= OnAnimationComplete;
            track.Complete += OnAnimationComplete;
        }

        /// <summary>
        /// Runs until stopped, changing sprites every 0.3 s. The glow uses the index after it has
        /// advanced, so it shows the next frame's position. With 3 sprites the middle shows 0,1,2
        /// while the glow shows 1,2,0, so the glow array needs at least as many entries as
        /// m_MiddleSprite.
        /// </summary>
        private IEnumerator CycleMiddleSprites()
        {
            int index = 0;
            while (true)
            {
                if (m_MiddleSprite.Length > 0)
                {
                    m_MiddleAnim.sprite = m_MiddleSprite[index];
                    index = (index + 1) % m_MiddleSprite.Length;
                }

                if (m_MiddleCircleGlowSprite.Length > 0)
                {
                    m_MiddleCircleGlow.sprite = m_MiddleCircleGlowSprite[index];
                }

                yield return new WaitForSeconds(0.3f);
            }
        }

        public void DisableCenterAnim()
        {
            m_MiddleAnimParent.SetActive(false);
        }

        public void SetInitialAnim(string rewardCode)
        {
            if (spineAnimation == null)
            {
                Debug.LogWarning("Spine animation not assigned.");
                return;
            }

            // Example: reward code "747" plays the clip "D747". No completion handler is attached,
            // so this only sets the wheel's pose.
            string animName = "D" + rewardCode;
            spineAnimation.AnimationState.SetAnimation(0, animName, false);
        }

        private void OnAnimationComplete(Spine.TrackEntry trackEntry)
        {
            m_MiddleAnimParent.SetActive(true);
            m_ResultNumber.text = targetAnimation;

            string targetAnimation_D = targetAnimation; // e.g. "747"
            // Each character must be a digit or int.Parse throws. A shorter string fills the
            // missing digits with 0, so "12" gives index3 0.
            int index1 = targetAnimation_D.Length > 0 ? int.Parse(targetAnimation_D[0].ToString()) : 0;
            int index2 = targetAnimation_D.Length > 1 ? int.Parse(targetAnimation_D[1].ToString()) : 0;
            int index3 = targetAnimation_D.Length > 2 ? int.Parse(targetAnimation_D[2].ToString()) : 0;
            int singleIndex = targetAnimation_SingleNum.Length > 0 ? int.Parse(targetAnimation_SingleNum[0].ToString()) : 0;
            // The wheel labels are reversed: for "123", Number1 shows 3, Number2 shows 2 and
            // Number3 shows 1.
            m_ResultOnWheelNumber1.text = index3.ToString();
            m_ResultOnWheelNumber2.text = index2.ToString();
            m_ResultOnWheelNumber3.text = index1.ToString();
            UIManager.Instance.SetWinValueGlow(index1, index2, index3, singleIndex);
            // Stopping the old loop keeps two cycles from fighting over the same images.
            if (middleSpritesRoutine != null) StopCoroutine(middleSpritesRoutine);
            middleSpritesRoutine = StartCoroutine(CycleMiddleSprites());
            // After one second, undoes the roulette zoom if it is still on.
            StartCoroutine(DelayedRestore());
            Win();
        }

        private IEnumerator DelayedRestore()
        {
            yield return new WaitForSeconds(1f);

            if (UIManager.Instance.isZoomedOn)
            {
                UIManager.Instance.funTripleChanceAnim.RestoreRouletteScaleAnimation();
            }
        }

        public void Win()
        {
            if (showRebet)
            {
                UIManager.Instance.ActiveReBet();
                showRebet = false;
            }
            // A fresh timer is requested only when ApiHandler has not frozen it.
            if (ApiHandler.Instance.isTimerFrozen == false)
            {
                ApiHandler.Instance.GetTimer();
            }

            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                SoundManager.Instance.BraleTraSound();
                // Invoke looks the method up by name, so renaming SetTakePopUp silently stops the
                // popup, which appears 1.8 s after the win sound.
                Invoke("SetTakePopUp", 1.8f);
                UIManager.Instance.m_BottomMessageBox.text = "Congratulations!!! You Win.";
            }
            else
            {
                UIManager.Instance.m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=1";
                // The lose sound plays only if something was bet; an empty table gets only the
                // prompt.
                if (BetManager.Instance.GetTotalBetAmount() > 0)
                {
                    SoundManager.Instance.PlayLooseSound();
                }
            }

            if (ApiHandler.Instance.isPrinterEnabled)
            {
                UIManager.Instance.SetButtonInteractable(true);
            }

            UIManager.Instance.isWinAnimCompleted = true;
            UIManager.Instance.SetTotalWinAmountValue();
            ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
            UIManager.Instance.isBetAccepted = false;
            // Clearing both strings makes PlayTargetAnimation refuse to run until the next result
            // is set.
            targetAnimation = "";
            targetAnimation_SingleNum = "";
        }

        public void SetTakePopUp()
        {
            // The take popup shows only when no printer is enabled, but the draw balance is
            // fetched either way.
            if (UIManager.Instance.m_TakeWinPopUp != null && ApiHandler.Instance.isPrinterEnabled == false)
            {
                UIManager.Instance.m_TakeWinPopUp.SetActive(true);

            }
            ApiHandler.Instance.FetchDrawBalance();
        }
    }
}
