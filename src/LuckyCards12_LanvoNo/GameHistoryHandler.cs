/*
 * Builds the history list. AddHistoryItem instantiates UIManager's history prefab under
 * m_HistoryBaseParent, joins the two times into one label, picks a booster sprite and passes all
 * of it to HistoryBase.SetCard. ClearAllData destroys every row. Instance is a scene singleton.
 */
using LuckyCards12_LanvoNo;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LuckyCards12_LanvoNo
{
    public class GameHistoryHandler : MonoBehaviour
    {
        public Transform m_HistoryBaseParent;

        [Header("Booster Sprites")]
        public List<Sprite> boosterSprites;

        // Singleton Instance
        public static GameHistoryHandler Instance { get; private set; }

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
            // Destroy takes effect at the end of the frame, so the rows still count as children
            // until then.
            foreach (Transform historyItem in m_HistoryBaseParent)
            {
                Destroy(historyItem.gameObject);
            }
        }

        public void AddHistoryItem(string cardName, string cardType, string timeOpen, string timeClose, int booster)
        {
            HistoryBase newHistoryItem = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);
            // Open and close times are joined with a space, e.g. "10:00" and "10:05" give
            // "10:00 10:05".
            string timeText = timeOpen + " " + timeClose;

            Sprite boosterSprite = null;
            // Booster 2 maps to index 0, 3 to 1, and so on. With 3 sprites, booster 4 uses index 2
            // and booster 5 gets none; SetCard then hides the booster.
            if (booster > 1 && booster - 2 < boosterSprites.Count)
            {
                boosterSprite = boosterSprites[booster - 2]; // index mapping
            }

            newHistoryItem.SetCard(cardName, cardType, timeText, booster, boosterSprite);
        }
    }
}
