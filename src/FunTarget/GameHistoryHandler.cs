using System.Collections.Generic;
using UnityEngine;


namespace FunTarget
{
    public class GameHistoryHandler : MonoBehaviour
    {
        public static GameHistoryHandler Instance { get; private set; }

        public Transform m_HistoryBaseParent;

        /// <summary>
        /// Index 0 belongs to booster value 2, index 1 to 3, and so on.
        /// </summary>
        [Header("Booster Sprites")]
        public List<Sprite> boosterSprites; // Add booster images here in the inspector

        void Awake()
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
            foreach (Transform historyItem in m_HistoryBaseParent)
            {
                Destroy(historyItem.gameObject);
            }
        }

        public void AddHistoryItem(string drawNo, string timeOpen, string timeClose, int booster)
        {
            var historyObj = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);
            // Open and close times are joined with a space between them.
            string timeText = timeOpen + " " + timeClose;

            // Find booster image by index (subtract 2 because 1 is base, 2+ are boosters)
            Sprite boosterSprite = null;
            // Booster 1 or below, or a value past the list, gives no sprite and the card hides its
            // booster image.
            if (booster > 1 && (booster - 2) < boosterSprites.Count)
            {
                boosterSprite = boosterSprites[booster - 2];
            }

            historyObj.SetCard(drawNo, timeText, booster, boosterSprite);
        }
    }
}
