/*
 * Fetches the advance draws from the configured API, builds one selectable row per draw, and keeps
 * the bet total in step with the ticked rows. Awake sets the base URL before Start sends the
 * request. A count input, a select-all toggle and a clear button each rewrite the row toggles, and
 * every path ends in UpdateAdvanceDrawTotal. Only rows whose toggle is interactable count as
 * selected, so locked draws never reach the total or the returned ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
namespace DusKaDum
{

    public class AdvanceDraw : MonoBehaviour
    {
        /// <summary>
        /// Shape that JsonUtility fills from the response body, so the field names must match the
        /// JSON keys.
        /// </summary>
        [Serializable]
        public class AdvanceDrawResponse
        {
            public bool success;
            public string message;
            public Draw[] draws;
        }

        [Serializable]
        public class Draw
        {
            public string _id;      // Unique identifier for the draw
            public string timeopen;
            public string timeclose;
            public int timestatus;
        }

        private ApiConfig apiConfig;
        public string m_BaseUrl;    // BaseURL Global
        private string m_advanceDraw = "/api/app/advancedraws?gameId=duskadum";  //endpoint advance draw

        public AdvanceDrawItem advanceDrawPrefab; // Prefab for the draw item
        public Transform advanceDrawParent;       // Parent to instantiate the prefabs under

        /// <summary>
        /// Rows from the last response, in response order; the count input fills them from the
        /// front.
        /// </summary>
        private List<AdvanceDrawItem> drawItems = new List<AdvanceDrawItem>();

        [Header("Advance Draw Controls")]
        public TMP_InputField selectCountInput;   // type e.g. 10
        public Toggle selectAllToggle;            // select all checkbox
        public Button clearAllButton;

        private void Awake()
        {
            // If the asset is missing, m_BaseUrl keeps its Inspector value and the request is
            // built from that.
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
            // The request runs asynchronously, so drawItems stays empty and the controls below act
            // on no rows until the response arrives.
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

        #region daily draw controls

        /// <summary>
        /// Only interactable rows change, so locked rows keep their state. Each assignment fires
        /// that row's listener, so the total is recomputed once per row before the final call.
        /// </summary>
        private void OnSelectAllToggleChanged(bool isOn)
        {
            foreach (AdvanceDrawItem item in drawItems)
            {
                if (item.m_AdvanceToggle.interactable)
                {
                    item.m_AdvanceToggle.isOn = isOn;
                }
            }

            // If the user manually selected all via toggle, clear the text input to avoid confusion
            if (isOn && selectCountInput != null)
            {
                // SetTextWithoutNotify keeps OnCountInputChanged from running, since it would
                // switch this toggle straight back off.
                selectCountInput.SetTextWithoutNotify("");
            }

            UpdateAdvanceDrawTotal();
        }

        private void OnCountInputChanged(string value)
        {
            // Stop the "Select All" toggle from co-existing with specific numbers
            if (selectAllToggle != null && selectAllToggle.isOn)
            {
                // Turning it off fires OnSelectAllToggleChanged(false), which clears the open rows
                // before this method clears them again.
                selectAllToggle.isOn = false;
            }

            if (string.IsNullOrEmpty(value))
            {
                // If text is cleared, clear only toggles
                ClearOnlyDrawToggles();
                UpdateAdvanceDrawTotal();
                return;
            }

            // Validate integer input
            if (!int.TryParse(value, out int count))
            {
                // Non-numeric text leaves the current selection as it is.
                return;
            }

            // Revert all existing toggles
            ClearOnlyDrawToggles();

            // Zero or negative counts leave every row cleared.
            if (count <= 0)
            {
                UpdateAdvanceDrawTotal();
                return;
            }

            // Select up to the requested count
            int selectedCount = 0;
            // Rows are walked in order and locked ones are skipped. With count 3 and row 2 locked,
            // rows 1, 3 and 4 are selected; a count above the number of open rows selects all of
            // them.
            foreach (AdvanceDrawItem item in drawItems)
            {
                if (item.m_AdvanceToggle.interactable)
                {
                    item.m_AdvanceToggle.isOn = true;
                    selectedCount++;
                    if (selectedCount >= count)
                    {
                        break;
                    }
                }
            }

            UpdateAdvanceDrawTotal();
        }

        /// <summary>
        /// Clears locked rows too, unlike the select-all path.
        /// </summary>
        private void ClearOnlyDrawToggles()
        {
            foreach (AdvanceDrawItem item in drawItems)
            {
                item.m_AdvanceToggle.isOn = false;
            }
        }

        private void OnDrawItemToggleChanged(bool isOn)
        {
            UpdateAdvanceDrawTotal();
        }

        /// <summary>
        /// Does nothing when no UIManager instance exists; otherwise it stores the count of
        /// selected open rows before asking UIManager to refresh the bet value.
        /// </summary>
        private void UpdateAdvanceDrawTotal()
        {
            if (UIManager.Instance == null) return;

            UIManager.Instance.advanceDrawTotal = GetSelectedAdvanceDrawIds().Count;
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        #endregion

        IEnumerator GetAdvanceDraws()
        {
            using (UnityWebRequest request = UnityWebRequest.Get(m_BaseUrl + m_advanceDraw))
            {
                yield return request.SendWebRequest();

                // On a connection or HTTP error, the error is logged and no rows are created.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("API Error: " + request.error);
                    yield break;
                }

                string json = request.downloadHandler.text;
               
                Debug.Log("RAW RESPONSE:\n" + json);

                AdvanceDrawResponse response = JsonUtility.FromJson<AdvanceDrawResponse>(json);

                CreateAdvanceDrawUI(response.draws);
            }
        }

        void CreateAdvanceDrawUI(Draw[] draws)
        {
            foreach (var draw in draws)
            {
               
                AdvanceDrawItem uiItem = Instantiate(advanceDrawPrefab, advanceDrawParent);
                // The label and the stored time are the open and close strings joined by one
                // space.
                string timeFrame = draw.timeopen + " " + draw.timeclose;
                uiItem.m_AdvanceTime.text = timeFrame;
                
                uiItem.drawId = draw._id;
                uiItem.drawTime = timeFrame;
                
                uiItem.m_AdvanceToggle.isOn = false;
                
                // Only draws with timestatus 0 can be selected.
                uiItem.m_AdvanceToggle.interactable = (draw.timestatus == 0);
                
                // Lets manual ticks on a row update the total as well.
                uiItem.m_AdvanceToggle.onValueChanged.AddListener(OnDrawItemToggleChanged);
                drawItems.Add(uiItem);
            }
        }

        /// <summary>
        /// Uses the same filter as GetSelectedAdvanceDrawIds but stops at the first match.
        /// </summary>
        public bool IsAnyAdvanceDrawSelected()
        {
            foreach (var item in drawItems)
            {
                if (item.m_AdvanceToggle.interactable && item.m_AdvanceToggle.isOn)
                {
                    return true;
                }
            }
            return false;
        }

        public List<string> GetSelectedAdvanceDrawIds()
        {
            List<string> selected = new List<string>();
            foreach (var item in drawItems)
            {
                if (item.m_AdvanceToggle.interactable && item.m_AdvanceToggle.isOn)
                {
                    selected.Add(item.drawId);
                }
            }
            return selected;
        }

        /// <summary>
        /// The text and toggle are set through their notifying setters, so OnCountInputChanged and
        /// OnSelectAllToggleChanged can run as well; both end in the same cleared state.
        /// </summary>
        public void ClearAllAdvanceDrawSelections()
        {
            ClearOnlyDrawToggles();
            if (selectCountInput != null)
            {
                selectCountInput.text = "";
            }
            if (selectAllToggle != null)
            {
                selectAllToggle.isOn = false;
            }
            UpdateAdvanceDrawTotal();
        }
    }
}
