/*
 * Loads the server base URL in Awake, then on Start fetches the advance draws and builds one
 * toggle row per draw. Rows whose status is not zero can't be changed by the user. A count input,
 * a select-all toggle and a clear button change the row toggles. After each change, the number of
 * ticked interactable rows goes to UIManager so the total bet can be refreshed. The fetch in Start
 * relies on Awake having set m_BaseUrl first.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

namespace BraleTra
{
    public class AdvanceDraw : MonoBehaviour
    {


        
        private ApiConfig apiConfig;
        public string m_BaseUrl;

        /// <summary>
        /// Relative path appended to m_BaseUrl; the game id is fixed in the query string.
        /// </summary>
        private string m_advanceDraw = "/api/app/advancedraws?gameId=braletra";
        

        public AdvanceDrawItem advanceDrawPrefab;
        public Transform advanceDrawParent;
        
        /// <summary>
        /// Kept in the order the server returned the draws; it stays empty until the request
        /// succeeds, so the controls act on no rows before then.
        /// </summary>
        private List<AdvanceDrawItem> drawItems = new List<AdvanceDrawItem>();

        [Header("Advance Draw Controls")]
        public TMP_InputField selectCountInput;
        public Toggle selectAllToggle;
        public Button clearAllButton;

        

        void Awake()
        {
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");

            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
                return;
            }

            m_BaseUrl = apiConfig.baseUrl;
            Debug.Log("Base URL set to: " + m_BaseUrl);
        }
        
        

        void Start()
        {
            StartCoroutine(GetAdvanceDraws());

            if (selectCountInput != null)
            {
                selectCountInput.onValueChanged.AddListener(OnCountInputChanged);
            }
            if (selectAllToggle != null)
            {
                selectAllToggle.onValueChanged.AddListener(OnSelectAllToggleChanged);
            }
            clearAllButton.onClick.AddListener(ClearAllAdvanceDrawSelections);
        }

        /// <summary>
        /// Only interactable rows are changed, and each change also fires OnDrawItemToggleChanged.
        /// The count text is cleared without notify so OnCountInputChanged doesn't run and switch
        /// Select All back off.
        /// </summary>
        private void OnSelectAllToggleChanged(bool isOn)
        {
            foreach (var item in drawItems)
            {
                if (item.m_AdvanceToggle.interactable)
                {
                    item.m_AdvanceToggle.isOn = isOn;
                }
            }

            if (isOn && selectCountInput != null)
            {
                selectCountInput.SetTextWithoutNotify("");
            }

            UpdateAdvanceDrawTotal();
        }

        private void OnCountInputChanged(string value)
        {
            // If typing count → uncheck Select All
            if (selectAllToggle != null && selectAllToggle.isOn)
            {
                // This fires OnSelectAllToggleChanged(false), which unticks every interactable row
                // before the typed count is applied.
                selectAllToggle.isOn = false;
            }

            // Clear all ONLY draw toggles
            if (string.IsNullOrEmpty(value))
            {
                ClearOnlyDrawToggles();
                UpdateAdvanceDrawTotal();
                return;
            }

            // Text that isn't a number leaves the current selection as it is.
            if (!int.TryParse(value, out int count))
            {
                return;
            }

            ClearOnlyDrawToggles();

            // Example: count 3 with rows open, closed, open, open, open ticks rows one, three and
            // four. A count of zero or less still ticks the first interactable row, since the
            // check comes after the increment.
            int selected = 0;

            foreach (var item in drawItems)
            {
                if (item.m_AdvanceToggle.interactable)
                {
                    item.m_AdvanceToggle.isOn = true;
                    selected++;

                    if (selected >= count)
                        break;
                }
            }

            UpdateAdvanceDrawTotal();
        }

        /// <summary>
        /// Unticks non-interactable rows too, and each row change sends a total update through the
        /// row listener.
        /// </summary>
        private void ClearOnlyDrawToggles()
        {
            foreach (var item in drawItems)
            {
                item.m_AdvanceToggle.isOn = false;
            }
        }

        private void OnDrawItemToggleChanged(bool isOn)
        {
            // Recalculate total ONLY, nothing else
            UpdateAdvanceDrawTotal();
        }

        private void UpdateAdvanceDrawTotal()
        {
            // Without a UIManager instance the count is not pushed anywhere.
            if (UIManager.Instance == null) return;

            // Uses the same interactable-and-ticked filter as the id list, so closed draws never
            // add to the total.
            UIManager.Instance.advanceDrawTotal = GetSelectedAdvanceDrawIds().Count;
            UIManager.Instance.SetTotalBetPlacedValue();
        }


        IEnumerator GetAdvanceDraws()
        {
            // The using block disposes the request after the coroutine resumes.
            using (UnityWebRequest request = UnityWebRequest.Get(m_BaseUrl + m_advanceDraw))
            {
                yield return request.SendWebRequest();

                if (request.result != UnityWebRequest.Result.Success)
                {
                    // On failure no rows are built and drawItems stays empty.
                    Debug.LogError("API Error: " + request.error);
                }
                else
                {
                    // JsonUtility matches JSON keys to the field names of AdvanceDrawResponse and
                    // Draw.
                    AdvanceDrawResponse response =
                        JsonUtility.FromJson<AdvanceDrawResponse>(
                            request.downloadHandler.text);

                    CreateAdvanceDrawUI(response.draws);
                }
            }
        }

        void CreateAdvanceDrawUI(Draw[] draws)
        {
            foreach (var d in draws)
            {
                var item = Instantiate(advanceDrawPrefab, advanceDrawParent);

                // Open and close times are joined with one space for both the label and drawTime.
                string matchTime = d.timeopen + " " + d.timeclose;
                item.m_AdvanceTime.text = matchTime;

                // store id for later use
                item.drawId = d._id;
                item.drawTime = matchTime;
                item.m_AdvanceToggle.isOn = false;
                // Only a timestatus of zero makes a draw selectable.
                item.m_AdvanceToggle.interactable = (d.timestatus == 0);
                // The listener is added after isOn is set, so building the rows triggers no total
                // updates.
                item.m_AdvanceToggle.onValueChanged.AddListener(OnDrawItemToggleChanged);

                drawItems.Add(item);
            }
        }

        

        /// <summary>
        /// Logs every ticked row, including non-interactable ones.
        /// </summary>
        void OnSubmitClicked()
        {
            foreach (var item in drawItems)
            {
                if (item.m_AdvanceToggle.isOn)
                {
                    Debug.Log(
                        "Selected Draw: " +
                        item.drawId +
                        " Time: " +
                        item.drawTime
                    );
                }
            }
        }

        public bool IsAnyAdvanceDrawSelected()
        {
            foreach (var item in drawItems)
            {
                if (item.m_AdvanceToggle.interactable && item.m_AdvanceToggle.isOn)
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// A new list is built on each call, in row order, and it is empty when nothing is ticked.
        /// </summary>
        public List<String> GetSelectedAdvanceDrawIds()
        {
            List<string> selectedIds = new List<string>();

            foreach (var item in drawItems)
            {
                if (item.m_AdvanceToggle.interactable && item.m_AdvanceToggle.isOn)
                {
                    selectedIds.Add(item.drawId);
                }
            }

            return selectedIds;
        }

        public void ClearAllAdvanceDrawSelections()
        {
            ClearOnlyDrawToggles();

            if (selectCountInput != null)
            {
                // If the text changes, this fires OnCountInputChanged with an empty value, which
                // switches Select All off and sends its own total update.
                selectCountInput.text = "";
            }

            if (selectAllToggle != null)
            {
                selectAllToggle.isOn = false;
            }

            UpdateAdvanceDrawTotal();
        }

        

        /// <summary>
        /// Shape of the advance-draws JSON response; only draws is read.
        /// </summary>
        [System.Serializable]
        public class AdvanceDrawResponse
        {
            public bool success;
            public string message;
            public Draw[] draws;
        }

        [System.Serializable]
        public class Draw
        {
            public string _id;
            public string timeopen;
            public string timeclose;
            public int timestatus;
        }
    }
}
