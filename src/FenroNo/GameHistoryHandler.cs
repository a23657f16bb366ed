/*
 * Fills the history strip with one item per draw. AddHistoryItem instantiates UIManager's
 * historyPrefab under m_HistoryBaseParent, hands the draw text and any booster badge sprite to
 * HistoryBase, then picks the icon by draw number. ClearAllData destroys the existing items, and
 * Unity defers that destruction to the end of the frame. A single instance is kept in Instance; a
 * duplicate destroys its own GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FenroNo
{
    public class GameHistoryHandler : MonoBehaviour
    {
        [Header("Parent for history items")]
        public Transform m_HistoryBaseParent;

        [Header("Sprites for draw numbers (index 0 = drawNo 1)")]
        public List<Sprite> historySprites = new List<Sprite>();

        [Header("Booster Sprites")]
        public List<Sprite> boosterSprites;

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
            foreach (Transform child in m_HistoryBaseParent)
            {
                Destroy(child.gameObject);
            }
        }

        public void AddHistoryItem(string drawNo, int booster)
        {
            HistoryBase historyBase = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);

            Sprite boosterSprite = null;
            // Booster 2 maps to index 0 and 3 to index 1. A booster of 1 or less, or one past the
            // list, gives no sprite, so HistoryBase hides the badge.
            if (booster > 1 && (booster - 2) < boosterSprites.Count)
            {
                boosterSprite = boosterSprites[booster - 2];
            }

            // Pass booster and sprite; HistoryBase handles visibility and image
            historyBase.SetDrawNo(drawNo, booster, boosterSprite);

            // Try to parse drawNo safely
            if (int.TryParse(drawNo, out int drawNoInt))
            {
                // Draw "1" uses sprite 0. Draw "0", a number past the list, or non-numeric text
                // only logs a warning, and the prefab's own icon is left in place.
                int spriteIndex = drawNoInt - 1;

                if (spriteIndex >= 0 && spriteIndex < historySprites.Count)
                {
                    historyBase.SetIcon(historySprites[spriteIndex]);
                }
                else
                {
                    Debug.LogWarning($"⚠️ No sprite found for drawNo {drawNo}, index {spriteIndex}");
                }
            }
            else
            {
                Debug.LogWarning($"⚠️ drawNo '{drawNo}' is not a valid number");
            }
        }

    } 
}
