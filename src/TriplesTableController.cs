/*
 * Shows one bet table at a time, along with its highlight and a coloured tab button. On a tab
 * click it sends the chosen index to every ArrowBets so their ranges follow the visible table.
 * betButton, betTable and betHighLights are parallel arrays; Start disables the component if their
 * lengths differ. EnableDefault sets the initial view without touching the arrows, which set their
 * own defaults.
 */
using UnityEngine;
using UnityEngine.UI;

public class TriplesTableController : MonoBehaviour
{
    public Button[] betButton;
    public GameObject[] betTable;
    public GameObject[] betHighLights;
    public ArrowBets[] arrowBetsArray;

    /// <summary>
    /// Index of the currently coloured tab. A value of -1 means none has been selected yet.
    /// </summary>
    private int previousIndex = -1;

    private void Start()
    {
        if (betButton.Length != betTable.Length || betTable.Length != betHighLights.Length)
        {
            Debug.LogError("TriplesTableController: The number of buttons, gameObjects, and highlights must be the same.");
            enabled = false;
            return;
        }

        for (int i = 0; i < betButton.Length; i++)
        {
            // A copy is needed because the lambda would otherwise capture the shared loop variable
            // and see its final value, which equals the array length.
            int index = i;
            betButton[i].onClick.AddListener(() => OnButtonClicked(index));
        }

        EnableDefault(0);
    }

    private void OnButtonClicked(int index)
    {
        for (int i = 0; i < betTable.Length; i++)
        {
            bool isActive = (i == index);
            betTable[i].SetActive(isActive);
            betHighLights[i].SetActive(isActive);
        }

        // Fades out the previously selected tab only when it differs from the new one, so
        // reselecting the same tab keeps it lit.
        if (previousIndex != -1 && previousIndex != index)
        {
            SetButtonColor(previousIndex, 0f);
        }

        SetButtonColor(index, 1f);

        previousIndex = index;

        // Loop ke through sabhi arrowBets update kar do
        foreach (var arrow in arrowBetsArray)
        {
            if (arrow != null)
            {
                arrow.SetRangeFromTriplesIndex(index);
            }
        }
    }

    public void EnableDefault(int indexToEnable)
    {
        for (int i = 0; i < betTable.Length; i++)
        {
            bool isActive = (i == indexToEnable);
            betTable[i].SetActive(isActive);
            betHighLights[i].SetActive(isActive);
        }

        SetButtonColor(indexToEnable, 1f);
        previousIndex = indexToEnable;
    }

    private void SetButtonColor(int index, float alpha)
    {
        Image img = betButton[index].GetComponent<Image>();
        if (img != null)
        {
            Color color;
            // Even tabs use one colour and odd tabs another. Alpha 1 marks the selected tab and 0
            // hides the others.
            string hex = (index % 2 == 0) ? "#F601A7" : "#0009D4";

            if (ColorUtility.TryParseHtmlString(hex, out color))
            {
                color.a = alpha;
                img.color = color;
            }
        }
    }

    /// <summary>
    /// Rejects indexes outside the button array before running the same path as a tab click.
    /// </summary>
    public void OpenBetTable(int index)
    {
        if (index < 0 || index >= betButton.Length)
        {
            Debug.LogWarning("TriplesTableController: Invalid index passed to OpenBetTable.");
            return;
        }

        OnButtonClicked(index);
    }
}
