/*
 * Keeps a scene-wide singleton that owns three containers of result rows, one per digit group, and
 * fills them with clones of the prefab held by UIManager. Callers pick the container through the
 * matching Add method, one row per value, and call ClearAllData to empty all three. Destroy takes
 * effect at the end of the frame, so rows cleared and added in the same frame exist together until
 * then.
 */
using UnityEngine;
using TMPro;

namespace AlleLio
{
    public class GameHistoryHandler : MonoBehaviour
    {
        [Header("History Base Parents")]
        public Transform singleDigitParent;
        public Transform doubleDigitParent;
        public Transform tripleDigitParent;

        public static GameHistoryHandler Instance { get; private set; }

        /// <summary>
        /// The first instance to wake keeps Instance; any later one destroys its whole GameObject,
        /// so only one set of parents ever receives rows.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Debug.LogWarning("GameHistoryHandler: Duplicate instance detected. Destroying this one.");
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Each container is emptied independently, so a null parent throws before the later ones
        /// are cleared.
        /// </summary>
        public void ClearAllData()
        {

            foreach (Transform child in singleDigitParent)
            {
                Destroy(child.gameObject);
            }
            foreach (Transform child in doubleDigitParent)
            {
                Destroy(child.gameObject);
            }
            foreach (Transform child in tripleDigitParent)
            {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// The value is not checked against the digit group; the caller chooses the container.
        /// </summary>
        public void AddSingleDigitHistory(string value)
        {
            HistoryBase newHistory = Instantiate(UIManager.Instance.historyPrefab, singleDigitParent);
            newHistory.m_HistoryResult.text = value;
        }

        public void AddDoubleDigitHistory(string value)
        {
            HistoryBase newHistory = Instantiate(UIManager.Instance.historyPrefab, doubleDigitParent);
            newHistory.m_HistoryResult.text = value;
        }

        public void AddTripleDigitHistory(string value)
        {
            HistoryBase newHistory = Instantiate(UIManager.Instance.historyPrefab, tripleDigitParent);
            newHistory.m_HistoryResult.text = value;
        }
    }
}
