/*
 * Sets a history grid's cell size and horizontal spacing once at startup, by screen shape. A
 * phone-like aspect ratio gets 75-pixel cells with spacing 11, anything else 80-pixel cells with
 * spacing 25, and the vertical spacing is kept.
 */
using UnityEngine;
using UnityEngine.UI;
namespace FenroNo
{
    public class HistoryResponsive : MonoBehaviour
    {
        [Header("Grid Layout Component")]
        public GridLayoutGroup gridLayout;

        private readonly float exeSpacingX = 25.0f;
        private readonly float phoneSpacingX = 11.0f;
        private readonly Vector2 exeCellSize = new Vector2(80, 80);
        private readonly Vector2 phoneCellSize = new Vector2(75, 75);

        private void Start()
        {
            SetLayoutBasedOnDevice();
        }

        private void Update()
        {
        }

        private void SetLayoutBasedOnDevice()
        {
            float aspectRatio = (float)Screen.width / Screen.height;

            if (IsMobile(aspectRatio))
            {
                Vector2 currentSpacing = gridLayout.spacing;
                currentSpacing.x = phoneSpacingX;
                gridLayout.spacing = currentSpacing;
                gridLayout.cellSize = phoneCellSize;
            }
            else
            {
                Vector2 currentSpacing = gridLayout.spacing;
                currentSpacing.x = exeSpacingX;
                gridLayout.spacing = currentSpacing;
                gridLayout.cellSize = exeCellSize;
            }
        }

        /// <summary>
        /// A width-to-height ratio from 1.7 to 1.8 counts as mobile: 1920x1080 gives 1.78 and the
        /// phone layout, 1280x1024 gives 1.25 and the desktop one, and later resizes are not
        /// re-checked.
        /// </summary>
        private bool IsMobile(float aspectRatio)
        {
            return aspectRatio >= 1.7f && aspectRatio <= 1.8f;
        }
    }
}
