/*
 * Holds three result-history strips, one per digit count, each under its own parent transform.
 * Awake registers the first instance as the static Instance and destroys the GameObject of any
 * later one, so callers reach the strips through Instance. Each Add method instantiates
 * UIManager.Instance.historyPrefab under the matching parent and writes the given string into its
 * result label. ClearAllData destroys every child under all three parents.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace FunTripleChance
{
    public class GameHistoryHandler : MonoBehaviour
    {

        [Header("History Base Parents")]
        public Transform singleDigitParent;
        public Transform doubleDigitParent;
        public Transform tripleDigitParent;
        public static GameHistoryHandler Instance { get; private set; }

        private void Awake()
        {
            // Ensure only one instance exists
            if (Instance == null)
            {
                
                Instance = this;
                Debug.Log("GameHistoryHandler: Instance set.");
            }
            else
            {
                Debug.LogWarning("GameHistoryHandler: Duplicate instance detected. Destroying this one.");
                // This destroys the whole GameObject, not just this component, so anything else on
                // that object goes with it.
                Destroy(gameObject);
            }
        }
        public void ClearAllData()
        {
            // Destroy is deferred to the end of the frame, so the children stay enumerable while
            // the loop runs. They still exist until that frame ends.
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

        public void AddSingleDigitHistory(string value)
        {
            // Each new item becomes the last child of its parent, so items show in call order. No
            // cap on the number of items is applied here.
            HistoryBase historyItem = Instantiate(UIManager.Instance.historyPrefab, singleDigitParent);
            historyItem.m_HistoryResult.text = value;
        }

        public void AddDoubleDigitHistory(string value)
        {
            HistoryBase historyItem = Instantiate(UIManager.Instance.historyPrefab, doubleDigitParent);
            historyItem.m_HistoryResult.text = value;
        }


        public void AddTripleDigitHistory(string value)
        {
            HistoryBase historyItem = Instantiate(UIManager.Instance.historyPrefab, tripleDigitParent);
            historyItem.m_HistoryResult.text = value;
        }

    }
}
