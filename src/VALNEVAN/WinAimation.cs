/*
 * Runs the end-of-round result overlay. The start button launches a coroutine that shows the
 * overlay, spins a glow, reveals the next ticket slot with the target icon, pops up a win target,
 * and plays a win or lose sound. A countdown popup then runs before everything is hidden again.
 * Each ticket slot is an Image whose children named "Icon", "Glow" and "TicketAnim" are toggled: a
 * closed slot shows only TicketAnim, and a crossed slot shows Icon and Glow with its own Image
 * disabled. Win resets bet state, sets skipLatestCrossedTicketSync and, eight seconds later, asks
 * ApiHandler for the result count. ApplyCrossedTicketsHistory marks slots from draw data and
 * clears that flag. Per-icon bet totals are kept in WinAnimBetValues, indexed by draw number minus
 * one.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VALNEVAN
{
    public class WinAimation : MonoBehaviour
    {
        /// <summary>
        /// Draw number, 1 to 12, whose icon is put on the revealed slot and on the center icon; any
        /// other value gives no sprite, so ApplyTargetIcon changes nothing.
        /// </summary>
        [Header("Win Anim Target Number")]
        public int TargetNumber;
        [Header("Main Parent")]
        public GameObject WinAnimation;

        [Header("Playing Pictures")]
        [SerializeField] private List<Image> playingPictures = new List<Image>();

        [Header("Win Anim Bet Values")]
        public float[] WinAnimBetValues = new float[12];

        [Header("Win Anim Bet Value Texts")]
        public TextMeshProUGUI[] WinAnimBetTexts = new TextMeshProUGUI[12];

        [Header("Sprites")]
        [SerializeField] private Sprite pinkSprite;
        [SerializeField] private Sprite purpleSprite;

        [Header("Button")]
        [SerializeField] private Button startButton;

        [Header("Win Target Scale Animation")]
        [SerializeField] private GameObject winTargetParent;
        [SerializeField] private Transform winTarget;
        [SerializeField] private float scaleDuration = 0.3f;

        [Header("Win Anim Center Icon")]
        [SerializeField] private Image WinAnimCenterIcon;

        [Header("Glow Rotation")]
        [SerializeField] private Transform glow;
        [SerializeField] private float rotationDuration = 2f;
        /// <summary>
        /// Endless glow rotation; it is killed before a new one starts, when the result sequence
        /// ends, and in OnDestroy.
        /// </summary>
        private Tween glowTween;

        [Header("Wait Popup")]
        [SerializeField] private GameObject waitPopupParent;
        [SerializeField] private GameObject waitPopup;
        [SerializeField] private TextMeshProUGUI waitPopupText;
        [SerializeField] private int waitCountdownSeconds = 4;
        [SerializeField] private float waitPopupScaleDuration = 0.3f;
        /// <summary>
        /// Index of the slot revealed next, also read by LoadCrossedImages at start; nothing in
        /// this class writes it.
        /// </summary>
        public int totalTodayResults;
        /// <summary>
        /// Set by Win and cleared by the next ApplyCrossedTicketsHistory, which then applies one
        /// crossed ticket fewer so the slot just animated is left as it is.
        /// </summary>
        private bool skipLatestCrossedTicketSync;

        [Header("Animation Timings")]
        [SerializeField] private float imageFadeDuration = 0.4f;
        [SerializeField] private float childScaleUpDuration = 0.35f;
        [SerializeField] private float childScaleDownDuration = 0.25f;
        [SerializeField] private float afterChildScaleDelay = 0.5f;

        public void Awake()
        {
            
        }
        private void Start()
        {
            // The overlay and popup start hidden. They are only shown by BraleTraAnimation and the
            // countdown.
            WinAnimation.SetActive(false);
            waitPopupParent.SetActive(false);
            ApplySprites();
            DisableAllPlayingPictureChildren();
            // A zero scale lets the later OutBack scale tween grow the target from nothing.
            if (winTarget != null)
            {
                winTarget.gameObject.SetActive(false);
                winTarget.localScale = Vector3.zero;
            }

            if (winTargetParent != null)
            {
                winTargetParent.SetActive(false);
            }

            if (waitPopup != null)
            {
                waitPopup.transform.localScale = Vector3.zero;
                waitPopup.SetActive(false);
            }

            if (startButton != null)
            {
                // Removed again in OnDestroy, so the button holds no listener on a destroyed
                // component.
                startButton.onClick.AddListener(BraleTraAnimation);
            }

            // Runs after DisableAllPlayingPictureChildren and only sets TicketAnim, so crossed
            // slots start with no icon or glow visible.
            LoadCrossedImages(); 
        }

        public void CrossedTicketsHistory(bool isCross)
        {
            // The flag is passed through unchanged: Win's delayed call sends true, and the end of
            // the countdown sends false.
            ApiHandler.Instance.GetResultCount(isCross);
        }

        /// <summary>
        /// Processes at most min(applied count, data.Length, slot count) slots. Example:
        /// crossedCount 5 with the skip flag set gives 4, so slots 0 to 3 get icons, slots 5 onward
        /// are reset to closed, and slot 4 keeps whatever the animation left there.
        /// </summary>
        public void ApplyCrossedTicketsHistory(ApiHandler.DrawItem[] data, int crossedCount)
        {
            if (data == null)
                return;

            // With crossedCount 0 and the flag set this gives -1, and the loop below then does
            // nothing.
            int crossedTicketsCountToApply = skipLatestCrossedTicketSync ? crossedCount - 1 : crossedCount;
            skipLatestCrossedTicketSync = false;

            int imagesToProcess = Mathf.Min(
                crossedTicketsCountToApply,
                data.Length,
                playingPictures.Count
            );

            for (int i = 0; i < imagesToProcess; i++)
            {
                if (playingPictures[i] == null) continue;
                // An entry whose drawno is not an integer is skipped, and that slot keeps its
                // current look.
                if (!int.TryParse(data[i].drawno, out int drawNumber)) continue;

                Sprite targetSprite = GetIconSpriteByIndex(drawNumber);
                if (targetSprite == null) continue;

                var iconTransform = playingPictures[i].transform.Find("Icon");
                Image iconImage = iconTransform != null ? iconTransform.GetComponent<Image>() : null;
                if (iconImage != null)
                {
                    iconImage.sprite = targetSprite;
                    iconImage.gameObject.SetActive(true);
                }

                var glowTransform = playingPictures[i].transform.Find("Glow");
                if (glowTransform != null)
                    glowTransform.gameObject.SetActive(true);

                var ticketAnim = playingPictures[i].transform.Find("TicketAnim");
                if (ticketAnim != null)
                    ticketAnim.gameObject.SetActive(false);

                // Only the Image component is disabled, so the ticket background disappears while
                // its Icon and Glow children stay visible.
                playingPictures[i].enabled = false;
            }

            // Mathf.Max keeps a negative count from producing a negative index.
            for (int i = Mathf.Max(crossedCount, 0); i < playingPictures.Count; i++)
            {
                ResetTicketToClosed(i);
            }
        }

        /// <summary>
        /// TicketAnim is skipped here, so its scene state stays until LoadCrossedImages sets it.
        /// </summary>
        private void DisableAllPlayingPictureChildren()
        {
            foreach (var img in playingPictures)
            {
                if (img == null) continue;
                for (int i = 0; i < img.transform.childCount; i++)
                {
                    var child = img.transform.GetChild(i);
                    if (child.name == "TicketAnim") continue;
                    child.gameObject.SetActive(false);
                }
            }
        }


        public void BraleTraAnimation()
        {
            // Each call starts a new coroutine.
            StartCoroutine(BraleTraAnimationRoutine());
        }

        IEnumerator BraleTraAnimationRoutine()
        {
            WinAnimation.SetActive(true);
            // Bet info and total win text are refreshed before the one-second delay, so they are
            // current when the reveal begins.
            ApiHandler.Instance.RefreshWinAnimBetInfo();
            UIManager.Instance.SetTotalWinAmountValue();
            // Glow rotation start (infinite loop until win animation ends)
            if (glow != null)
            {
                glowTween?.Kill();
                glow.rotation = Quaternion.identity;
                glowTween = glow.DORotate(new Vector3(0, 0, -360), rotationDuration, RotateMode.FastBeyond360)
                    .SetEase(Ease.Linear)
                    .SetLoops(-1, LoopType.Restart);
            }

            // 1 second intentional delay
            yield return new WaitForSeconds(1f);

            // Picks the slot. A negative count becomes 0. A count of 1 closes every slot but still
            // reveals index 1. If the count reaches the slot count, for example 12 of 12, all
            // slots close and index 0 is revealed.
            int currentIndex = totalTodayResults;
            if (currentIndex < 0) currentIndex = 0;

            if (totalTodayResults == 1)
            {
                ResetCrossProgress();
            }
            else
            {
                if (playingPictures.Count > 0 && currentIndex >= playingPictures.Count)
                {
                    ResetCrossProgress();
                    currentIndex = 0;
                }
            }

            // The other branch is reached only with no slots, or with totalTodayResults 1 and at
            // most one slot.
            if (currentIndex < playingPictures.Count)
            {
                Image targetImage = playingPictures[currentIndex];
                // Closing the slot first restores full alpha and the background sprite, so the
                // fade below starts from a visible closed ticket.
                ResetTicketToClosed(currentIndex);
                ApplyTargetIcon(targetImage, TargetNumber);

                if (targetImage != null)
                {
                    // 1) Big image fade out
                    yield return targetImage.DOFade(0f, imageFadeDuration).SetEase(Ease.InOutSine).WaitForCompletion();

                    Transform ticketAnim = targetImage.transform.Find("TicketAnim");
                    if (ticketAnim == null)
                        ticketAnim = targetImage.transform.childCount > 2 ? targetImage.transform.GetChild(2) : null;
                    if (ticketAnim != null)
                    {
                        int activeIndex = currentIndex;
                        // Leaves the ticket animation active on the revealed slot only and turns
                        // it off on all the others.
                        for (int i = 0; i < playingPictures.Count; i++)
                        {
                            var ta = playingPictures[i].transform.Find("TicketAnim");
                            if (ta != null)
                                ta.gameObject.SetActive(i == activeIndex);
                        }

                    }

                    // 2) Children scale up (Icon, Frame, Glow, ...), TicketAnim skipped
                    List<Transform> children = new List<Transform>();
                    for (int i = 0; i < targetImage.transform.childCount; i++)
                    {
                        var child = targetImage.transform.GetChild(i);
                        if (child.name == "TicketAnim") continue;
                        // Each child starts at zero scale before it is activated, so it grows in
                        // instead of flashing at full size.
                        child.localScale = Vector3.zero;
                        child.gameObject.SetActive(true);
                        children.Add(child);
                    }

                    if (children.Count > 0)
                    {
                        // Each scale tween's OnComplete bumps the counter, and the last one
                        // releases the wait. With three children, the third completion sets
                        // allScaledUp.
                        int completedCount = 0;
                        bool allScaledUp = false;
                        foreach (var child in children)
                        {
                            child.DOScale(Vector3.one, childScaleUpDuration)
                                .SetEase(Ease.OutBack)
                                .OnComplete(() => { if (++completedCount >= children.Count) allScaledUp = true; });
                        }
                        yield return new WaitUntil(() => allScaledUp);
                    }

                    yield return new WaitForSeconds(afterChildScaleDelay);


                    // 3) winTarget appears
                    if (winTarget != null)
                    {
                        winTarget.localScale = Vector3.zero;
                        winTarget.gameObject.SetActive(true);
                        if (winTargetParent != null)
                            winTargetParent.SetActive(true);
                        bool winTargetDone = false;
                        winTarget.DOScale(Vector3.one, scaleDuration).SetEase(Ease.OutBack).OnComplete(() =>
                        {
                            // A positive win amount plays the win sound and refetches the balance;
                            // zero or less plays the lose sound.
                            if (ApiHandler.Instance.GetWinAmountValue() > 0)
                            {
                                SoundManager.Instance.BraleTraSound();
                                ApiHandler.Instance.FetchDrawBalance();
                            }

                            else
                            {
                                SoundManager.Instance.PlayLooseSound();
                            }
                            // The target is held for two seconds, then shrinks; after it is
                            // hidden, the rest of the round is handed off.
                            DOVirtual.DelayedCall(2f, () =>
                            {

                                winTarget.DOScale(Vector3.zero, scaleDuration)
                                .SetEase(Ease.InBack)
                                .OnComplete(() =>
                                {
                                    winTarget.gameObject.SetActive(false);
                                    if (winTargetParent != null)
                                        winTargetParent.SetActive(false);

                                    // StartCoroutine runs the countdown up to its first yield, so
                                    // the popup text and parent are set before Win runs.
                                    StartCoroutine(WaitPopupCountdown());
                                    Win();
                                    glowTween?.Kill();
                                    // Releases the WaitUntil below, which ends the coroutine.
                                    winTargetDone = true;
                                });
                            });

                        });
                        yield return new WaitUntil(() => winTargetDone);
                    }
                }
            }
            else
            {
                // Fallback path: an extra second of wait and a three-second hold, and it also
                // clears the player's bets through BetManager before the countdown.
                yield return new WaitForSeconds(1f);
                if (winTarget != null)
                {
                    winTarget.localScale = Vector3.zero;
                    winTarget.gameObject.SetActive(true);
                    if (winTargetParent != null)
                        winTargetParent.SetActive(true);
                    winTarget.DOScale(Vector3.one, scaleDuration).SetEase(Ease.OutBack).OnComplete(() =>
                    {
                        print("Sound Checkkkk");
                        if (ApiHandler.Instance.GetWinAmountValue() > 0)
                        {
                            print("WinSoundddd....");
                            SoundManager.Instance.BraleTraSound();
                            ApiHandler.Instance.FetchDrawBalance();
                        }

                        else
                        {
                            print("Looose Soundd");
                            SoundManager.Instance.PlayLooseSound();
                        }

                        DOVirtual.DelayedCall(3f, () =>
                        {
                            winTarget.DOScale(Vector3.zero, scaleDuration)
                                .SetEase(Ease.InBack)
                                .OnComplete(() =>
                                {
                                    winTarget.gameObject.SetActive(false);
                                    if (winTargetParent != null)
                                        winTargetParent.SetActive(false);

                                    Win();
                                    glowTween?.Kill();
                                    BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                                    StartCoroutine(WaitPopupCountdown());
                                });

                        });
                    });
                }
                else
                {
                    // Without a win target, the round ends right away.
                    Win();
                    glowTween?.Kill();
                    StartCoroutine(WaitPopupCountdown());
                }
            }


           
        }

        IEnumerator WaitPopupCountdown()
        {
            // Without the popup or its text, the overlay is hidden at once, and neither the
            // balance update nor the crossed-ticket history request runs.
            if (waitPopup == null || waitPopupText == null)
            {
                WinAnimation.SetActive(false);
                ShowTakeWinPopUpDelayed();
                yield break;
            }

            waitPopupText.text = "Please wait, next round will start in 5 seconds";
            waitPopupParent.SetActive(true);
            waitPopup.transform.localScale = Vector3.zero;
            waitPopup.SetActive(true);
            yield return waitPopup.transform.DOScale(Vector3.one, waitPopupScaleDuration).SetEase(Ease.OutBack).WaitForCompletion();

            // With waitCountdownSeconds 4, the text shows 4, 3, 2 and 1, each held for one
            // DOTween-timed second, between the scale-in and scale-out tweens.
            for (int count = waitCountdownSeconds; count > 0; count--)
            {
                waitPopupText.text = "Please wait, next round will start in " + count + " seconds";
                yield return DOVirtual.DelayedCall(1f, () => { }).WaitForCompletion();
            }

            yield return waitPopup.transform.DOScale(Vector3.zero, waitPopupScaleDuration).SetEase(Ease.InBack).WaitForCompletion();
            // The balance update and the history request come after the popup has shrunk and
            // before the overlay is hidden.
            PlayerData.Instance.SetPlayerBalance(true);
            CrossedTicketsHistory(false);
            waitPopupParent.SetActive(false);
            waitPopup.SetActive(false);
            WinAnimation.SetActive(false);
            ShowTakeWinPopUpDelayed();
        }

        private void ShowTakeWinPopUpDelayed()
        {
            // The take-win popup is shown only for a positive win amount, when the popup exists
            // and the printer is disabled; it appears 0.3 seconds later.
            if (ApiHandler.Instance.GetWinAmountValue() <= 0 || UIManager.Instance.m_TakeWinPopUp == null)
                return;
            if (ApiHandler.Instance.isPrinterEnabled)
                return;

            DOVirtual.DelayedCall(0.3f, () =>
            {
                UIManager.Instance.m_TakeWinPopUp.SetActive(true);
            });
        }


        private void ApplySprites()
        {
            for (int i = 0; i < playingPictures.Count; i++)
            {
                if (playingPictures[i] == null) continue;
                // Pairs share a color: indexes 0 and 1 get pink, 2 and 3 purple, 4 and 5 pink
                // again. ResetTicketToClosed uses the same formula.
                int colorScheme = (i / 2) % 2;
                playingPictures[i].sprite = (colorScheme == 0) ? pinkSprite : purpleSprite;
            }
        }

        private void LoadCrossedImages()
        {
            int crossCount = totalTodayResults;
            for (int i = 0; i < playingPictures.Count; i++)
            {
                if (playingPictures[i] == null) continue;

                Transform ticketOpen = playingPictures[i].transform.Find("TicketAnim");
                // Slots below totalTodayResults count as already crossed and lose their ticket
                // animation; the rest keep it running.
                if (i < crossCount)
                {
                    if (ticketOpen != null)
                        ticketOpen.gameObject.SetActive(false);
                }
                else
                {
                    if (ticketOpen != null)
                        ticketOpen.gameObject.SetActive(true);
                    
                }
            }
        }

        public void ResetCrossProgress()
        {
            // Closes every slot, undoing crossed icons, glows and a faded reveal.
            for (int i = 0; i < playingPictures.Count; i++)
            {
                ResetTicketToClosed(i);
            }
        }

        private void ResetTicketToClosed(int index)
        {
            // An out-of-range index or a missing image is ignored.
            if (index < 0 || index >= playingPictures.Count)
                return;

            Image image = playingPictures[index];
            if (image == null)
                return;

            int colorScheme = (index / 2) % 2;
            image.sprite = (colorScheme == 0) ? pinkSprite : purpleSprite;
            // Re-enables the Image and sets alpha back to 1, undoing both the crossed state and
            // the reveal fade.
            image.enabled = true;

            Color imageColor = image.color;
            imageColor.a = 1f;
            image.color = imageColor;

            // Only TicketAnim stays active; Icon, Glow and every other child are hidden.
            for (int i = 0; i < image.transform.childCount; i++)
            {
                Transform child = image.transform.GetChild(i);
                if (child.name == "TicketAnim")
                    child.gameObject.SetActive(true);
                else
                    child.gameObject.SetActive(false);
            }
        }

        private Sprite GetIconSpriteByIndex(int drawNumber)
        {
            // Maps draw numbers 1 to 12 to the icon sprites on UIManager. Any other number returns
            // null, and callers then skip the slot or leave the sprites unchanged.
            switch (drawNumber)
            {
                case 1: return UIManager.Instance.m_Icon1;
                case 2: return UIManager.Instance.m_Icon2;
                case 3: return UIManager.Instance.m_Icon3;
                case 4: return UIManager.Instance.m_Icon4;
                case 5: return UIManager.Instance.m_Icon5;
                case 6: return UIManager.Instance.m_Icon6;
                case 7: return UIManager.Instance.m_Icon7;
                case 8: return UIManager.Instance.m_Icon8;
                case 9: return UIManager.Instance.m_Icon9;
                case 10: return UIManager.Instance.m_Icon10;
                case 11: return UIManager.Instance.m_Icon11;
                case 12: return UIManager.Instance.m_Icon12;
                default: return null;
            }
        }

        /// <summary>
        /// Sets the big multiplier image's "Icon" child (or its 2nd child) to the icon's sprite based on TargetNumber.
        /// Also sets the WinAnimCenterIcon image sprite to the same target icon.
        /// </summary>
        private void ApplyTargetIcon(Image targetImage, int targetNumber)
        {
            Sprite iconSprite = GetIconSpriteByIndex(targetNumber);
            if (iconSprite == null)
                return;

            // The named "Icon" child takes priority over child index 1, but neither is looked for
            // unless the slot has at least two children.
            if (targetImage.transform.childCount > 1)
            {
                Transform iconTransform = targetImage.transform.GetChild(1);
                Transform namedIcon = targetImage.transform.Find("Icon");
                Image iconImage = (namedIcon != null ? namedIcon : iconTransform).GetComponent<Image>();
                if (iconImage != null)
                    iconImage.sprite = iconSprite;
            }

            if (WinAnimCenterIcon != null)
                WinAnimCenterIcon.sprite = iconSprite;
        }

        public void ClearWinAnimBetValues()
        {
            // Zeroes every total and sets every assigned text to "0".
            for (int i = 0; i < WinAnimBetValues.Length; i++)
            {
                WinAnimBetValues[i] = 0;

                if (WinAnimBetTexts[i] != null)
                    WinAnimBetTexts[i].text = "0";
            }
        }

        /// <summary>
        /// Cumulatively adds amount to the bet value of the icon with the given drawno (1-12) for WinAnim.
        /// Updates the matching bet text too.
        /// </summary>
        public void SetWinAnimBetValue(string drawno, float amount)
        {
            // A non-numeric or out-of-range drawno is ignored. Example: drawno "3" with 2.5 added
            // twice stores 5 at index 2 and shows "5"; after a single add it shows "2.5".
            if (int.TryParse(drawno, out int number))
            {
                int colIndex = number - 1;
                if (colIndex >= 0 && colIndex < WinAnimBetValues.Length)
                {
                    WinAnimBetValues[colIndex] += amount;

                    if (WinAnimBetTexts[colIndex] != null)
                        WinAnimBetTexts[colIndex].text = WinAnimBetValues[colIndex].ToString("0.##");
                }
            }
        }

        public float GetWinAnimBetValue(string drawno)
        {
            // Bad input returns 0, the same as an icon that has no bets.
            if (int.TryParse(drawno, out int number))
            {
                int colIndex = number - 1;
                if (colIndex >= 0 && colIndex < WinAnimBetValues.Length)
                    return WinAnimBetValues[colIndex];
            }
            return 0;
        }
        private void OnDestroy()
        {
            // Removing the listener and killing the glow tween stops either from touching this
            // component after it is destroyed.
            if (startButton != null)
                startButton.onClick.RemoveListener(BraleTraAnimation);
            glowTween?.Kill();
        }

        public void Win()
        {
            // Bet acceptance is turned off, the bet animations are cleared, and the buttons follow
            // the claimed-win state.
            UIManager.Instance.isBetAccepted = false;
            BetManager.Instance.ClearAllBetsAnimComplete();
            UIManager.Instance.SetButtonInteractable(UIManager.Instance.isWinValueClaimed);
            // The flag makes the next history apply skip the slot this round just revealed.
            skipLatestCrossedTicketSync = true;
            ApiHandler.Instance.GetTimer();
            ApiHandler.Instance.FetchLastDrawResults();
            // Invoke finds the method by its name string, so renaming SetCrossedTicketsHistory
            // would silently stop this delayed history request.
            Invoke("SetCrossedTicketsHistory", 8f);
        }
        public void SetCrossedTicketsHistory()
        {
            CrossedTicketsHistory(true);
        }
    }
}
