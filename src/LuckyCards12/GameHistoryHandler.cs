using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace LuckyCards12
{
    /// <summary>
    /// Singleton that builds the list of past draws under m_HistoryBaseParent.
    /// </summary>
    public class GameHistoryHandler : MonoBehaviour
    {
        public static GameHistoryHandler Instance { get; private set; }

        public Transform m_HistoryBaseParent;

        [Header("Booster Sprites")]
        public List<Sprite> boosterSprites;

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
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Add history item and auto-assign booster sprite if needed
        /// </summary>
        public void AddHistoryItem(string cardName, string cardType, string timeOpen, string timeClose, int booster)
        {
            // Create History item
            HistoryBase historyBase = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);

            // The two times are joined with a space between them.
            string timeText = timeOpen + " " + timeClose;  // Combine open + close time

            // Find Booster Sprite
            Sprite boosterSprite = null;
            // A booster of 2 uses the first sprite, 3 the second, and so on. A value of 1 or
            // below, or one beyond the list, gets no badge.
            if (booster > 1 && (booster - 2) < boosterSprites.Count)
            {
                boosterSprite = boosterSprites[booster - 2];
            }

            // Set the History Card
            historyBase.SetCard(cardName, cardType, timeText, booster, boosterSprite);
        }
    }

}
