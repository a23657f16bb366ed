/*
 * Plays the win reveal. Awake records each object's starting position and scale and hides it.
 * StartScaleAnimation then shows the object chosen by the 1-based objectIndex, tweens it with
 * DOTween onto the target's position at scaleValue, plays the matching sound, waits, and tweens it
 * back. When the return ends, Win settles the round through the ApiHandler, BetManager,
 * SoundManager and UIManager singletons. PlayAnimalSound reads objectIndex again after the move,
 * so the index should not change until the sound plays.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening; // Make sure DOTween is installed

namespace PingPong1
{
    public class WinAnimation : MonoBehaviour
    {
        [Header("Objects To Animate")]
        public GameObject[] gameObjects;
        /// <summary>
        /// Values outside 1 to the length of gameObjects make StartScaleAnimation return without
        /// animating. For example, 3 animates gameObjects[2].
        /// </summary>
        public int objectIndex; // Starts at 1

        [Header("Animation Settings")]
        public float moveDuration = 1.5f;
        public float scaleValue = 2.5f;
        public Ease easeType = Ease.OutQuad;
        /// <summary>
        /// Seconds the object stays at the target before it starts back.
        /// </summary>
        public float waitAtTarget = 5f;

        [Header("UI")]
        public Button startButton;

        [Header("Target")]
        public GameObject target;

        /// <summary>
        /// Indexed like gameObjects and filled in Awake, so the gameObjects array should not be
        /// resized afterward. Null entries keep zero vectors.
        /// </summary>
        private Vector3[] originalPositions;
        private Vector3[] originalScales;

        public void Awake()
        {
            originalPositions = new Vector3[gameObjects.Length];
            originalScales = new Vector3[gameObjects.Length];

            for (int i = 0; i < gameObjects.Length; i++)
            {
                if (gameObjects[i] != null)
                {
                    originalPositions[i] = gameObjects[i].transform.position;
                    originalScales[i] = gameObjects[i].transform.localScale;
                    gameObjects[i].SetActive(false);
                }
            }
        }

        public void Start()
        {
            if (startButton != null)
            {
                startButton.onClick.AddListener(StartScaleAnimation);
            }
        }

        public void StartScaleAnimation()
        {
            if (gameObjects == null || gameObjects.Length == 0 || target == null)
            {
                return;
            }

            int actualIndex = objectIndex - 1;
            if (actualIndex < 0 || actualIndex >= gameObjects.Length)
            {
                return;
            }

            GameObject obj = gameObjects[actualIndex];
            if (obj == null)
            {
                return;
            }

            obj.SetActive(true);
            // Kills tweens still running on this transform, so a restart does not fight an earlier
            // move.
            obj.transform.DOKill();
            obj.transform.DOMove(target.transform.position, moveDuration).SetEase(easeType);
            // The completion callback is on the scale tween. Both tweens use moveDuration, so the
            // move is finished by then too.
            obj.transform.DOScale(Vector3.one * scaleValue, moveDuration).SetEase(easeType).OnComplete(() =>
            {
                // Play Sound
                PlayAnimalSound();
                // Wait at target before returning
                ReturnAfterDelay(obj, actualIndex);
            });
        }

        /// <summary>
        /// The index picks the stored start position and scale the object tweens back to.
        /// </summary>
        public void ReturnAfterDelay(GameObject obj, int index)
        {
            DOVirtual.DelayedCall(waitAtTarget, () =>
            {
                obj.transform.DOKill();
                obj.transform.DOMove(originalPositions[index], moveDuration).SetEase(easeType);
                obj.transform.DOScale(originalScales[index], moveDuration).SetEase(easeType).OnComplete(() =>
                {
                    // The object is hidden before the round is settled.
                    obj.SetActive(false);
                    Win();
                });
            });
        }

        /// <summary>
        /// Objects 1 to 12 each have their own sound. Any other index only logs a warning.
        /// </summary>
        public void PlayAnimalSound()
        {
            switch (objectIndex)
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
                    Debug.LogWarning("Unhandled target index: " + objectIndex);
                    break;
            }
        }

        /// <summary>
        /// Stops the spin sound. A positive server win plays the win sound, opens the take popup
        /// only without a printer, and refreshes the draw balance. Otherwise, if bets remain, the
        /// loss sound plays and the bets are cleared without refund. In printer mode the bets are
        /// then cleared with refund and betting is re-enabled.
        /// </summary>
        public void Win()
        {
            SoundManager.Instance.StopWheelRotateSound();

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

            if (ApiHandler.Instance.isPrinterEnabled)
            {
                BetManager.Instance.ClearAllBetAndReturnCoins();
                UIManager.Instance.SetButtonInteractable(true);
            }

            // Ticket cancelling is allowed again after every round.
            UIManager.Instance.infoPanel.CancelTicketButton.interactable = true;

            // Requests the next timer, the latest results and the next draw time.
            // SetTotalWinAmountValue reads the win value again and sets the labels and the take
            // state.
            ApiHandler.Instance.GetTimer();
            ApiHandler.Instance.FetchLastDrawResults();
            UIManager.Instance.SetTotalWinAmountValue();
            ApiHandler.Instance.FetchNextDrawTime();
        }

    }
}
