/*
 * Scene-wide singleton that adds rows built from UIManager's history prefab under
 * m_HistoryBaseParent and can remove them all at once.
 */
using UnityEngine;

namespace PingPong2
{
    public class GameHistoryHandler : MonoBehaviour
    {
        public static GameHistoryHandler Instance { get; private set; }
        public Transform m_HistoryBaseParent;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }
        public void ClearAllData()
        {
            foreach (Transform child in m_HistoryBaseParent)
            {
                // Destroy takes effect at the end of the frame, so the old children remain until
                // then. Items added after this loop are not affected.
                Destroy(child.gameObject);
            }
        }

        public void AddHistoryItem(string drawNo, int booster)
        {
            var item = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);
            item.SetDrawNo(drawNo, booster);
        }
    }
}
