/*
 * Plays a win reveal: every object in objectsToAnimate is shrunk and restored in turn with a tick
 * sound, then the first targetIndex objects are pulsed again, then the sprite for targetIndex pops
 * in, holds for five seconds and shrinks away. Win runs as soon as the pop-in starts and settles
 * the round through shared singletons for sound, UI, bets and API refreshes. The sequence starts
 * from the button or from StartWinAnim, and isAnimating only guards the button path.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PingPong2
{
    public class WinAnimation : MonoBehaviour
    {
        public List<GameObject> objectsToAnimate = new List<GameObject>();
        public Button animateButton;

        [Range(0.1f, 1f)]
        public float scaleDownTo = 0.4f;
        public float scaleDuration = 0.3f;
        public float nextStartDelay = 0f;
        /// <summary>
        /// When true, the next object's pulse begins before the current scale-up finishes, earlier
        /// by earlyStartOverlap seconds.
        /// </summary>
        public bool startEarlier = false;
        public float earlyStartOverlap = 0.1f;

        public List<Sprite> spriteList = new List<Sprite>();
        /// <summary>
        /// Treated as 1-based: it picks sprite targetIndex - 1, the shown number, the sound in Win
        /// and the length of the second pulse pass.
        /// </summary>
        public int targetIndex = 0;
        public float targetScaleDuration = 0.5f;
        public GameObject targetObject;
        public Image targetImage;
        public TextMeshProUGUI winNumber;

        /// <summary>
        /// Stops repeated button clicks from stacking sequences.
        /// </summary>
        private bool isAnimating = false;

        private void Start()
        {
            if (animateButton != null)
            {
                animateButton.onClick.AddListener(() =>
                {
                    if (!isAnimating)
                    {
                        StartCoroutine(AnimateSequence());
                    }
                });
            }
        }

        /// <summary>
        /// Has no isAnimating check, so calling it mid-sequence starts a second sequence on the
        /// same objects.
        /// </summary>
        public void StartWinAnim()
        {
            StartCoroutine(AnimateSequence());
        }

        private IEnumerator AnimateSequence()
        {
            isAnimating = true;

            // Full pass, then a pass that stops on the target: with 12 objects and targetIndex 5,
            // that is 12 pulses, then 5. An out-of-range index skips the second pass, but
            // ShowTargetObject still runs.
            yield return StartCoroutine(AnimateObjects(objectsToAnimate.Count));

            if (targetIndex > 0 && targetIndex <= objectsToAnimate.Count)
            {
                yield return StartCoroutine(AnimateObjects(targetIndex));
            }

            ShowTargetObject();

            // Cleared once the pop-in has started, so the five-second hold and shrink may still be
            // running when the button allows a new sequence.
            isAnimating = false;
        }

        private IEnumerator AnimateObjects(int count)
        {
            // count must not exceed objectsToAnimate.Count; both callers keep to this.
            for (int i = 0; i < count; i++)
            {
                GameObject obj = objectsToAnimate[i];
                if (obj == null)
                {
                    continue; // skip any null objects
                }

                Tween scaleDownTween = obj.transform
                    .DOScale(scaleDownTo, scaleDuration / 2f)
                    .SetEase(Ease.OutSine);
                yield return scaleDownTween.WaitForCompletion();

                // The tick lands between the halves, when the object is at its smallest.
                SoundManager.Instance.PlayTicSound();

                Tween scaleUpTween = obj.transform
                    .DOScale(1f, scaleDuration / 2f)
                    .SetEase(Ease.OutSine);

                // The last object always waits for its full scale-up, so the pass ends with every
                // object back at scale 1.
                if (startEarlier && i < count - 1)
                {
                    // With scaleDuration 0.3 and overlap 0.1, this waits 0.05 s, so the next
                    // scale-down starts while 0.1 s of this scale-up remains. An overlap above
                    // half the duration clamps to zero.
                    float advance = (scaleDuration / 2f) - earlyStartOverlap;
                    if (advance < 0f)
                        advance = 0f;

                    yield return new WaitForSeconds(advance);
                }
                else
                {
                    yield return scaleUpTween.WaitForCompletion();

                    if (nextStartDelay > 0f)
                        yield return new WaitForSeconds(nextStartDelay);
                }
            }
        }

        private void ShowTargetObject()
        {
            if (targetObject == null || targetImage == null || spriteList.Count == 0)
            {
                Debug.LogWarning("TargetObject, TargetImage, or SpriteList not assigned!");
                return;
            }

            // targetIndex 0 uses sprite 0, and an index past the list uses the last sprite.
            int spriteIndex = Mathf.Clamp(targetIndex - 1, 0, spriteList.Count - 1);

            // Resetting to zero makes the pop-in always grow from nothing, even if an earlier
            // shrink never ran.
            targetObject.transform.localScale = Vector3.zero;
            targetImage.sprite = spriteList[spriteIndex];

            if (winNumber != null)
                winNumber.text = targetIndex.ToString();

            targetObject.transform.DOScale(Vector3.one, targetScaleDuration)
                .SetEase(Ease.OutSine)
                .OnComplete(() =>
                {
                    // Waits five seconds after the object is fully shown, then shrinks it over
                    // half a second.
                    DOVirtual.DelayedCall(5, () =>
                    {
                        targetObject.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InSine);
                    });
                });
            // Called without waiting for the pop-in tween; the early return above skips Win
            // entirely.
            Win();
        }

        public void Win()
        {
            SoundManager.Instance.StopWheelRotateSound();

            // A positive win shows the take-win popup unless the printer is enabled, and refreshes
            // the balance. Otherwise, if bets exist, they are cleared without returning coins;
            // with no win and no bets, neither runs.
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                SoundManager.Instance.BraleTraSound();
                if (UIManager.Instance.m_TakeWinPopUp != null && !ApiHandler.Instance.isPrinterEnabled)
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

            // Runs after the branch above, returning coins for all bets and re-enabling buttons in
            // printer mode.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                BetManager.Instance.ClearAllBetAndReturnCoins();
                UIManager.Instance.SetButtonInteractable(true);
            }

            // Indexes 1 to 12 each map to one sound; any other value only logs a warning.
            switch (targetIndex)
            {
                case 1:
                    SoundManager.Instance.PlayLionSound();
                    break;
                case 2:
                    SoundManager.Instance.PlaySparrowSound();
                    break;
                case 3:
                    SoundManager.Instance.PlayCatSound();
                    break;
                case 4:
                    SoundManager.Instance.PlaySparrow2Sound();
                    break;
                case 5:
                    SoundManager.Instance.PlayCrowSound();
                    break;
                case 6:
                    SoundManager.Instance.PlayGoatSound();
                    break;
                case 7:
                    SoundManager.Instance.PlayChickenSound();
                    break;
                case 8:
                    SoundManager.Instance.PlayHorseSound();
                    break;
                case 9:
                    SoundManager.Instance.PlayDogSound();
                    break;
                case 10:
                    SoundManager.Instance.PlayCowSound();
                    break;
                case 11:
                    SoundManager.Instance.PlayMonkeySound();
                    break;
                case 12:
                    SoundManager.Instance.PlayElephantSound();
                    break;
                default:
                    Debug.LogWarning($"Unhandled target index: {targetIndex}");
                    break;
            }

            // These calls prepare the UI and data for the next draw.
            UIManager.Instance.infoPanel.CancelTicketButton.interactable = true;
            ApiHandler.Instance.GetTimer();
            ApiHandler.Instance.FetchLastDrawResults();
            UIManager.Instance.SetTotalWinAmountValue();
            ApiHandler.Instance.FetchNextDrawTime();
        }
    }
}
