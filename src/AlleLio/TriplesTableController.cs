/*
 * Acts as a tab selector over three arrays that run in parallel by index: buttons, tables and
 * highlights. Choosing an index shows that table and its highlight and hides the rest. It also
 * makes the chosen button opaque and the previous one transparent, then tells every ArrowBets the
 * new index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlleLio
{
    public class TriplesTableController : MonoBehaviour
    {
        public Button[] betButton;
        public GameObject[] betTable;
        public GameObject[] betHighLights;

        private int previousIndex = -1;

        public ArrowBets[] arrowBetsArray;

        void Start()
        {
            // A length mismatch disables the component before any listeners are added, so no
            // button can select a table.
            if (betButton.Length != betTable.Length || betTable.Length != betHighLights.Length)
            {
                Debug.LogError("TriplesTableController: The number of buttons, gameObjects, and highlights must be the same.");
                enabled = false;
                return;
            }

            for (int i = 0; i < betButton.Length; i++)
            {
                // Copies the loop variable so each lambda keeps its own index; capturing i
                // directly would pass the same index to every button.
                int index = i;
                betButton[i].onClick.AddListener(() => OnButtonClicked(index));
            }

            // Needs at least one button, since index 0 is used directly.
            EnableDefault(0); // Default active at index 0
        }

        void OnButtonClicked(int index)
        {
            for (int i = 0; i < betTable.Length; i++)
            {
                bool isActive = (i == index);
                betTable[i].SetActive(isActive);
                betHighLights[i].SetActive(isActive);
            }

            // Clicking the already-selected button skips the fade, so it stays visible.
            if (previousIndex != -1 && previousIndex != index)
            {
                SetButtonColor(previousIndex, 0f); // fully transparent
            }

            SetButtonColor(index, 1f); // fully visible
            previousIndex = index;
            // Trigger range change on all arrows
            foreach (var arrow in arrowBetsArray)
            {
                if (arrow != null)
                {
                    arrow.SetRangeFromTriplesIndex(index);
                }
            }
        }


        /// <summary>
        /// Unlike a click, this neither notifies the arrows nor fades the previously selected
        /// button.
        /// </summary>
        public void EnableDefault(int indexToEnable)
        {
            for (int i = 0; i < betTable.Length; i++)
            {
                bool isActive = (i == indexToEnable);
                betTable[i].SetActive(isActive);
                betHighLights[i].SetActive(isActive);
            }

            SetButtonColor(indexToEnable, 1f); // Set default as fully visible
            previousIndex = indexToEnable;
        }

        /// <summary>
        /// Sets the color of a button at the specified index with the given alpha (transparency).
        /// </summary>
        void SetButtonColor(int index, float alpha)
        {
            Image buttonImage = betButton[index].GetComponent<Image>();
            if (buttonImage != null)
            {
                // Even indexes get the pink colour and odd ones the blue. The colour's alpha is
                // then replaced, so 0 hides the button image completely.
                string hex = index % 2 == 0 ? "#F601A7" : "#0009D4";
                if (ColorUtility.TryParseHtmlString(hex, out Color color))
                {
                    color.a = alpha;
                    buttonImage.color = color;
                }
            }
        }

        public void OpenBetTable(int index)
        {
            // Only the button array is bounds-checked; the other arrays match it when Start's
            // length check passed.
            if (index < 0 || index >= betButton.Length)
            {
                Debug.LogWarning("TriplesTableController: Invalid index passed to OpenBetTable.");
                return;
            }
            OnButtonClicked(index);
        }
    }
}
