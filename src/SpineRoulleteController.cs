/*
 * Plays the Spine wheel animation named by targetAnimation, which must be set before
 * PlayTargetAnimation runs from the start button. Starting a spin locks the buttons, clears win
 * glows, starts sounds and sets the message texts. When the track completes, OnAnimationComplete
 * swaps sounds and runs Win. Win restores rebet and button state, handles win or lose feedback,
 * sets the win glow from targetAnimation, and finally clears targetAnimation. DelayedRestore then
 * stops the diamond animation one second later. SetInitialAnim and SetInitialAnimTake jump to a
 * result animation without starting that win flow.
 */
using System.Collections;
using FunRoulette;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using SocketIOClient;
using TMPro;

public class SpineRoulleteController : MonoBehaviour
{
    [Header("Spine Animation")]
    public SkeletonGraphic spineAnimation;

    [Header("Animation Settings")]
    public string targetAnimation = "";

    [Header("Trigger Button")]
    public Button startButton;
    /// <summary>
    /// Records whether any bet was on the table when the spin started, so Win can offer rebet once
    /// and then reset the flag.
    /// </summary>
    bool showRebet=false;

    private void Start()
    {
        if (startButton != null)
        {
            startButton.onClick.AddListener(PlayTargetAnimation);
        }
        // Cleared at start, so a click before a result is assigned only logs a warning.
        targetAnimation = "";
    }

    // Call this to play the selected animation
    public void PlayTargetAnimation()
    {
        if (string.IsNullOrEmpty(targetAnimation))
        {
            Debug.LogWarning("Target animation name is empty. Cannot play animation.");
            return;
        }

        Debug.LogError($"PlayTargetAnimation called with targetAnimation: {targetAnimation}");

        // The total is read before the spin because the rebet decision must reflect bets placed
        // for this round.
        if (BetManager.Instance.GetTotalBetAmount() > 0)
        {
            showRebet = true;
        }

        UIManager.Instance.SetButtonInteractable(false);
        UIManager.Instance.ResetAllWinGlows();
        UIManager.Instance.StartDiamondAnimation();
        SoundManager.Instance.PlayWheelRotateSound();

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

        // Clears the track, resets to the setup pose, applies it and recomputes the bones, so the
        // new animation starts from a clean pose with no leftovers from the previous result.
        spineAnimation.AnimationState.SetEmptyAnimation(0, 0);

        spineAnimation.Skeleton.SetToSetupPose();

        spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);

        spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);

        TrackEntry trackEntry = spineAnimation.AnimationState.SetAnimation(0, targetAnimation, false);

        // A mix duration of zero means no crossfade from the empty animation. Update(0) with the
        // following apply shows the first frame at once.
        trackEntry.MixDuration = 0f;

        spineAnimation.Update(0f);

        spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);

        spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);

        // The handler attaches to the new track entry on each spin. It fires when this non-looping
        // animation finishes and starts the whole post-spin sequence.
        trackEntry.Complete += OnAnimationComplete;

        BlackMessageBoxCheck();
    }

    /// <summary>
    /// With the printer enabled, a total bet of zero or less shows the demo texts, and any other
    /// total shows the real-game and amusement texts. Without the printer, only the bottom box is
    /// set, to the amusement text.
    /// </summary>
    public void BlackMessageBoxCheck()
    {
        if (ApiHandler.Instance.isPrinterEnabled)
        {
            if (BetManager.Instance.GetTotalBetAmount() <= 0)
            {
                UIManager.Instance.m_DemoGameMessage.text = "Demo Game";
            }
            else if (BetManager.Instance.GetTotalBetAmount() >= 0)
            {
                UIManager.Instance.m_DemoGameMessage.text = "Real Game";
            }
        }

        if (ApiHandler.Instance.isPrinterEnabled)
        {
            if (BetManager.Instance.GetTotalBetAmount() <= 0)
            {
                UIManager.Instance.m_BottomMessageBox.text =
                    "This is Demo Game.";
            }
            else if (BetManager.Instance.GetTotalBetAmount() >= 0)
            {
                UIManager.Instance.m_BottomMessageBox.text =
                    "FOR AMUSEMENT ONLY NO CASH VALUE.";
            }
        }
        else
        {
            UIManager.Instance.m_BottomMessageBox.text =
                    "FOR AMUSEMENT ONLY NO CASH VALUE.";
        }
    }

    /// <summary>
    /// Poses the wheel on a known result without the win flow. Number 17 becomes "D17", and 37 maps
    /// to "D00". No Complete handler is attached here.
    /// </summary>
    public void SetInitialAnim(int rewardNumber)
    {
        if (spineAnimation == null)
        {
            Debug.LogWarning("Spine animation not assigned.");
            return;
        }
        string animName;

        if (rewardNumber == 37)
        {
            animName = "D00";
        }
        else
        {
            animName = "D" + rewardNumber;
        }

        Debug.LogError($"Setting initial animation to: {animName}");

        spineAnimation.AnimationState.SetEmptyAnimation(0, 0);

        spineAnimation.Skeleton.SetToSetupPose();

        spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);

        spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);

        TrackEntry trackEntry = spineAnimation.AnimationState.SetAnimation(0, animName, false);

        trackEntry.MixDuration = 0f;

        spineAnimation.Update(0f);

        spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);

        spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);
    }

    /// <summary>
    /// The same as SetInitialAnim but takes a string. Only the exact text "37" maps to "D00"; any
    /// other text, such as "05", is appended as given to form "D05".
    /// </summary>
    public void SetInitialAnimTake(string rewardNumber)
    {
        if (spineAnimation == null)
        {
            Debug.LogWarning("Spine animation not assigned.");
            return;
        }
        string animName;

        if (rewardNumber == "37")
        {
            animName = "D00";
        }
        else
        {
            animName = "D" + rewardNumber;
        }

        Debug.LogError($"Setting initial animation to: {animName}");

        spineAnimation.AnimationState.SetEmptyAnimation(0, 0);

        spineAnimation.Skeleton.SetToSetupPose();

        spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);

        spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);

        TrackEntry trackEntry = spineAnimation.AnimationState.SetAnimation(0, animName, false);

        trackEntry.MixDuration = 0f;

        spineAnimation.Update(0f);

        spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);

        spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);
    }

    private void OnAnimationComplete(TrackEntry trackEntry)
    {
        Debug.Log("Animation finished: " + trackEntry.Animation.Name);

        SoundManager.Instance.StopWheelRotateSound();
        SoundManager.Instance.PlayWheelStopSound();

        Win();
        // The coroutine runs on this component, so it stops if the object is disabled during the
        // one-second wait.
        StartCoroutine(DelayedRestore());
    }

    private IEnumerator DelayedRestore()
    {
        yield return new WaitForSeconds(1f);

        UIManager.Instance.StopDiamondAnimation();

        if (UIManager.Instance.isZoomedOn)
        {
            UIManager.Instance.rouletteAnimations.RestoreRouletteScaleAnimation();
        }
    }

    /// <summary>
    /// The order matters: CleanupAfterWin reads targetAnimation for the glow before UpdateGameState
    /// clears it.
    /// </summary>
    public void Win()
    {
        if (showRebet == true)
        {
            UIManager.Instance.ActiveReBet();
            showRebet = false;

        }
        UIManager.Instance.SetButtonInteractable(true);
        HandleWinSounds();
        HandleBoosterDisplay();
        CleanupAfterWin();
        UpdateGameState();
    }

    /// <summary>
    /// On a positive win it plays the win sound, shows the congratulations text and schedules the
    /// popup 1.8 seconds later by method name. Otherwise the message and sound depend on the
    /// printer flag and on whether any bet was placed.
    /// </summary>
    private void HandleWinSounds()
    {
        if (ApiHandler.Instance.GetWinAmountValue() > 0)
        {
            SoundManager.Instance.BraleTraSound();
            UIManager.Instance.m_BottomMessageBox.text ="Congratulations!!! You Win.";
            Invoke("ShowTakeWinPopUp", 1.8f);
        }
        else
        {
            if(!ApiHandler.Instance.isPrinterEnabled)
            {
                UIManager.Instance.m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=1";
            }
            if (!ApiHandler.Instance.isPrinterEnabled && BetManager.Instance.GetTotalBetAmount() > 0)
            {
                Debug.LogError("Apk Playing lose sound");
                SoundManager.Instance.PlayLooseSound();
            }
            if (ApiHandler.Instance.isPrinterEnabled && BetManager.Instance.GetTotalBetAmount() == 0)
            {
                Debug.LogError("Exe Playing wheel end sound");
                SoundManager.Instance.PlayWheelEndSound();
            }
            if (ApiHandler.Instance.isPrinterEnabled && BetManager.Instance.GetTotalBetAmount() > 0)
            {
                Debug.LogError("Exe Playing wheel llose sound");
                SoundManager.Instance.PlayLooseSound();
            }

        }
    }

    /// <summary>
    /// The popup appears only when the printer is disabled, but the draw balance is fetched in both
    /// cases.
    /// </summary>
    public void ShowTakeWinPopUp()
    {
        if (UIManager.Instance.m_TakeWinPopUp != null && !ApiHandler.Instance.isPrinterEnabled)
        {
            UIManager.Instance.m_TakeWinPopUp.SetActive(true);
        }
        ApiHandler.Instance.FetchDrawBalance();
    }

    /// <summary>
    /// Cancels only a pending scheduled popup. It has no effect once the popup has been shown.
    /// </summary>
    public void CancelTakeWinPopUp()
    {
        CancelInvoke("ShowTakeWinPopUp");
    }

    private void HandleBoosterDisplay()
    {
    }

    private void CleanupAfterWin()
    {
        SetWinGlow();
    }

    private void UpdateGameState()
    {
        UIManager.Instance.SetTotalWinAmountValue();

        UIManager.Instance.isWinAnimCompleted = true;
        ApiHandler.Instance.FetchLastDrawResults();

        targetAnimation = "";
    }


    public void SetWinGlow()
    {
        string animName = targetAnimation;
        UIManager.Instance.SetWinGlow(animName);
    }

}
