/*
 * Drives the roulette screen's DOTween animations: a wheel-zoom toggle, a table-scale layout and a
 * wheel enlarge/shrink. The zoom state and the table flags live on UIManager.Instance and are read
 * and written here. Start records the table's local transform and four buttons' world positions,
 * then wires the zoom and scale-table buttons. TableScaleAnimations moves buttons to target
 * anchors, hands the bet object to betMoveRoullete and grows the table. RestoreTableScaleAnimation
 * undoes that from the saved values, and the two are kept paired by the hasScaledTable flag.
 * ScaleUp and ScaleBack tween the wheel object between fixed scales and Y positions when zoomWheel
 * is true.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace FunRoulette
{
    public class RouletteAnimations : MonoBehaviour
    {

        [SerializeField] private Button ZoomButton;
        [SerializeField] private TextMeshProUGUI ZoomButtonText;
        [SerializeField] private Image rouletteBackImage;

        [SerializeField] private GameObject CancelBet;
        [SerializeField] private GameObject Target1;
        [SerializeField] private GameObject CancelSpecificBet;
        [SerializeField] private GameObject Target2;
        [SerializeField] private GameObject BetOkButton;
        [SerializeField] private GameObject Target4;
        [SerializeField] private GameObject ZoomButtonObject;
        [SerializeField] private GameObject Target5;
        [SerializeField] private GameObject TakeButton;

        [SerializeField] private GameObject Table;  // Reference to the Table object
        [SerializeField] private float rouletteAnimDuration = 1f;
        /// <summary>
        /// Shared duration for every table and button tween, in both the scale-up and the restore
        /// direction.
        /// </summary>
        [SerializeField] private float tablemoveDuration = 0.5f;
        private Vector3 originalRoulettePosition;
        private Vector3 originalRouletteScale;

        private Vector3 originalTablePosition;
        private Vector3 originalTableScale;

        /// <summary>
        /// World positions keyed by GameObject, filled in Start for four buttons;
        /// RestoreGameObjectPosition does nothing for a key that isn't here.
        /// </summary>
        private Dictionary<GameObject, Vector3> originalPositions = new Dictionary<GameObject, Vector3>();

        public Button ScaleTable; // Reference to the table scale button
        /// <summary>
        /// Uniform scale given to DOScale, so 1.07 becomes (1.07, 1.07, 1.07) on the table.
        /// </summary>
        public float tableScaleValue = 1.07f; // Scale value to set the table to
        /// <summary>
        /// ScaleUp and ScaleBack run only while this is true.
        /// </summary>
        public bool zoomWheel = true;
        public BetMoveRoullete betMoveRoullete;

        [Header("Assign the target object to scale")]
        public Transform RoulletetargetObject; // Reference to the object to scale

        private Vector3 originalScale; // To store the original scale
        private Vector3 originalLocalPosition; // To store the original local position

        void Start()
        {
            UIManager.Instance.SetBackTableScale();
            // Save the original position and scale of the Table
            if (Table != null)
            {
                // Stored as local values because RestoreTableScaleAnimation tweens back with
                // DOLocalMove.
                originalTablePosition = Table.transform.localPosition;
                originalTableScale = Table.transform.localScale;
            }

            // Save the original positions of specific game objects
            SaveOriginalPosition(CancelBet);
            SaveOriginalPosition(CancelSpecificBet);
            SaveOriginalPosition(BetOkButton);
            SaveOriginalPosition(ZoomButtonObject);

            if (rouletteBackImage != null)
            {
                // Initially disable the rouletteBack image 
                rouletteBackImage.gameObject.SetActive(false);
            }

            // Listeners are added once here, so each click reaches its handler a single time.
            ZoomButton.onClick.AddListener(OnZoomButtonClicked);
            ScaleTable.onClick.AddListener(TableScaleAnimations);


            // Store the original scale and position of the target object
            originalScale = RoulletetargetObject.localScale;
            originalLocalPosition = RoulletetargetObject.localPosition;

            if (RoulletetargetObject != null)
            {
                // Save the original scale and position of the targetObject
                originalScale = RoulletetargetObject.localScale;
                originalLocalPosition = RoulletetargetObject.localPosition;
            }
            // Brings the scale-table image into line with whatever zoom state UIManager holds at
            // startup.
            ToggleTableScaleImage();
        }

        public void ToggleTableScaleImage()
        {
            // The scale-table button's image is shown only while zoom is on, which is also when
            // TableScaleAnimations is allowed to run.
            if (UIManager.Instance.isZoomedOn == true)
            {             
                    ScaleTable.GetComponent<UnityEngine.UI.Image>().enabled = true;
            }         
            else
            {
                ScaleTable.GetComponent<UnityEngine.UI.Image>().enabled = false;  
            }
        }

        private void OnZoomButtonClicked()
        {
            UIManager.Instance.isZoomedOn = !UIManager.Instance.isZoomedOn;

            ZoomButtonText.text = UIManager.Instance.isZoomedOn ? "Wheel Zoom: ON" : "Wheel Zoom: OFF";
            ToggleTableScaleImage();
            // Turning zoom off while the table is scaled restores the layout at once, so the
            // scaled table never remains with zoom off.
            if (!UIManager.Instance.isZoomedOn && UIManager.Instance.isTableScaled)
            {
                RestoreTableScaleAnimation();
            }
        }


        private void SaveOriginalPosition(GameObject obj)
        {
            if (obj != null)
            {
                // The indexer overwrites an earlier entry for the same object instead of throwing.
                originalPositions[obj] = obj.transform.position;
            }
        }

        public void RouletteScaleAnimation()
        {
            ScaleUp();
        }

        public void RestoreRouletteScaleAnimation()
        {
            ScaleBack();
        }

        public void TableScaleAnimations()
        {
            // hasScaledTable stops repeated clicks from stacking tweens; only
            // RestoreTableScaleAnimation clears it.
            if (!UIManager.Instance.hasScaledTable && UIManager.Instance.isZoomedOn)
            {
                UIManager.Instance.m_RebetButton.gameObject.SetActive(false);
                UIManager.Instance.m_BetButton.gameObject.SetActive(true);
                ScaleTable.GetComponent<UnityEngine.UI.Image>().enabled = false;
                RoulletetargetObject.gameObject.SetActive(false);
                TakeButton.SetActive(false);

                MoveGameObject(CancelBet, Target1);
                MoveGameObject(CancelSpecificBet, Target2);
                // The bet object is moved by betMoveRoullete, in step with the button tweens
                // around it.
                betMoveRoullete.MoveBetObject();
                MoveGameObject(BetOkButton, Target4);
                MoveGameObject(ZoomButtonObject, Target5);

                if ( Table != null)
                {
                    // Move the Table up and scale it up
                    Table.transform.DOLocalMoveY(-136f, tablemoveDuration).SetEase(Ease.OutQuad);
                    // The scale tween starts 0.02 s after the move, so both run almost together
                    // over tablemoveDuration.
                    Table.transform.DOScale(tableScaleValue, tablemoveDuration).SetEase(Ease.InOutQuad).SetDelay(0.02f);
                }

                UIManager.Instance.isTableScaled = true;
                UIManager.Instance.hasScaledTable = true;
            }
        }

        private void MoveGameObject(GameObject obj, GameObject target)
        {
            if (obj != null && target != null)
            {
                // The target's position is read once when the tween starts; later movement of the
                // target is not followed.
                obj.transform.DOMove(target.transform.position, tablemoveDuration).SetEase(Ease.OutQuad);
            }
        }

        public void RestoreTableScaleAnimation()
        {
            // Enable the scale table image
            ScaleTable.GetComponent<UnityEngine.UI.Image>().enabled = true;

            if (Table != null)
            {
                // Move the Table back to original position and scale
                Table.transform.DOLocalMove(originalTablePosition, tablemoveDuration).SetEase(Ease.OutQuad);
                Table.transform.DOScale(originalTableScale, tablemoveDuration).SetEase(Ease.InOutQuad).SetDelay(0.02f);
            }

            RestoreGameObjectPosition(CancelBet);
            RestoreGameObjectPosition(CancelSpecificBet);
           
            betMoveRoullete.ReturnBetToOriginal();
            RestoreGameObjectPosition(BetOkButton);
            RestoreGameObjectPosition(ZoomButtonObject);
            RoulletetargetObject.gameObject.SetActive(true);
            TakeButton.SetActive(true);
            // Clearing both flags lets TableScaleAnimations run again on the next click.
            UIManager.Instance.isTableScaled = false;
            UIManager.Instance.hasScaledTable = false;
            ToggleTableScaleImage();
        }

        private void RestoreGameObjectPosition(GameObject obj)
        {
            // The ContainsKey check skips objects that were null in Start and so were never saved.
            if (obj != null && originalPositions.ContainsKey(obj))
            {
                obj.transform.DOMove(originalPositions[obj], tablemoveDuration).SetEase(Ease.OutQuad);
            }
        }

        public void ScaleUp()
        {
            if (RoulletetargetObject != null && zoomWheel == true)
            {
                if (rouletteBackImage != null)
                {
                    // The back image is shown before the enlarge tween, while ScaleBack hides it
                    // as soon as the shrink starts.
                    rouletteBackImage.gameObject.SetActive(true);
                }

                // Uniform 1.85 on all axes, tweened over 0.5 s together with the Y move.
                Vector3 scaledUpSize = Vector3.one * 1.85f;

                RoulletetargetObject.DOScale(scaledUpSize, 0.5f);
                RoulletetargetObject.DOLocalMoveY(-59.09f, 0.5f); // Smooth movement on the y-axis
            }
        }

        public void ScaleBack()
        {
            if (RoulletetargetObject != null && zoomWheel == true)
            {
                RoulletetargetObject.DOScale(0.95f, 0.5f); // Scale back to the original size
                RoulletetargetObject.DOLocalMoveY(173.68f, 0.5f); // Smooth movement on the y-axis (back to original position)
                if (rouletteBackImage != null)
                {
                    rouletteBackImage.gameObject.SetActive(false);
                }
            }
        }
    }
}
