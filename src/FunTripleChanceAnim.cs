using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The triple-chance wheel's view controls, shared by FunTripleChance and AlleLio: the centre
/// ball, the wheel zoom during a spin, the left, middle and right panels that the zoom buttons
/// enlarge, and the scale images shown while zoom is on. Each UIManager holds one as
/// funTripleChanceAnim.
/// </summary>
public class FunTripleChanceAnim : MonoBehaviour
{
    [Header("Centre")]
    public Image CenterBall;

    [Header("Wheel")]
    public Transform RoulletetargetObject;
    public Image rouletteBackImage;
    public Image wheelImage;
    public Sprite stopSprite;
    public float zoomScale = 1.85f;
    public float zoomDuration = 0.5f;

    [Header("Panels")]
    public Transform leftPanel;
    public Transform middlePanel;
    public Transform rightPanel;
    public Image leftScaleImage;
    public Image rightScaleImage;
    public Button[] animButtons;

    private Vector3 originalWheelScale;
    private Vector3 leftScale, middleScale, rightScale;
    private Vector3 leftPosition, middlePosition, rightPosition;

    void Start()
    {
        originalWheelScale = RoulletetargetObject.localScale;

        leftScale = leftPanel.localScale;
        leftPosition = leftPanel.localPosition;
        middleScale = middlePanel.localScale;
        middlePosition = middlePanel.localPosition;
        rightScale = rightPanel.localScale;
        rightPosition = rightPanel.localPosition;

        // The scale images show only while zoom is on, and zoom starts on (isZoomedOn).
        leftScaleImage.enabled = true;
        rightScaleImage.enabled = true;

        if (rouletteBackImage != null)
        {
            rouletteBackImage.gameObject.SetActive(false);
        }
    }

    public void SetAnimButtonInteractable(bool value)
    {
        foreach (Button button in animButtons)
        {
            button.interactable = value;
        }
    }

    /// <summary>
    /// The panels go back to the scale and place they had at Start.
    /// </summary>
    public void ResetLeft()
    {
        ResetPanel(leftPanel, leftScale, leftPosition);
    }

    public void ResetMiddle()
    {
        ResetPanel(middlePanel, middleScale, middlePosition);
    }

    public void ResetRight()
    {
        ResetPanel(rightPanel, rightScale, rightPosition);
    }

    private void ResetPanel(Transform panel, Vector3 scale, Vector3 position)
    {
        panel.DOKill();
        panel.localScale = scale;
        panel.localPosition = position;
    }

    /// <summary>
    /// Called on each zoom on and off, so each call flips the image.
    /// </summary>
    public void TogglelLeftScaleImage()
    {
        leftScaleImage.enabled = !leftScaleImage.enabled;
    }

    public void TogglelRightScaleImage()
    {
        rightScaleImage.enabled = !rightScaleImage.enabled;
    }

    /// <summary>
    /// Enlarges the wheel for the spin, with its back image behind it.
    /// </summary>
    public void RouletteScaleAnimation()
    {
        if (rouletteBackImage != null)
        {
            rouletteBackImage.gameObject.SetActive(true);
        }
        RoulletetargetObject.DOScale(originalWheelScale * zoomScale, zoomDuration);
    }

    public void RestoreRouletteScaleAnimation()
    {
        RoulletetargetObject.DOScale(originalWheelScale, zoomDuration);
        if (rouletteBackImage != null)
        {
            rouletteBackImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the wheel at rest, as it stands when a result is already known.
    /// </summary>
    public void SetStopSprite()
    {
        if (stopSprite != null)
        {
            wheelImage.sprite = stopSprite;
        }
    }
}
