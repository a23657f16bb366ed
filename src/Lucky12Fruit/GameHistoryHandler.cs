/*
 * Turns draw results into sprites and builds the on-screen history list. Awake keeps one shared
 * instance, and any later copy destroys its own GameObject. AddHistoryItem creates an entry from
 * UIManager's historyPrefab under m_HistoryBaseParent, picks the booster sprite, and passes the
 * draw number, joined times, booster and sprite to the entry's SetCard. ClearAllData removes every
 * entry under that parent. GetMappedCardSprite maps a draw number string to one of twelve card
 * sprites, with defaultSprite as the fallback.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lucky12Fruit
{
    public class GameHistoryHandler : MonoBehaviour
    {
        public static GameHistoryHandler Instance {get;private set;}

        public Transform m_HistoryBaseParent;

        [Header("Booster Sprites")]
        public Sprite normalBoosterSprite;
        public List<Sprite> boosterSprites;

        [Header("Individual Card Sprites")]
        public Sprite defaultSprite;
        public Sprite sprite1;
        public Sprite sprite2;
        public Sprite sprite3;
        public Sprite sprite4;
        public Sprite sprite5;
        public Sprite sprite6;
        public Sprite sprite7;
        public Sprite sprite8;
        public Sprite sprite9;
        public Sprite sprite10;
        public Sprite sprite11;
        public Sprite sprite12;

        void Awake()
        {
            // Only the first instance becomes Instance, and duplicates destroy their own
            // GameObject.
            if (Instance == null)
                Instance = this;
            else
            {
                Destroy(gameObject);
                return;
            }
        }

        public void ClearAllData()
        {
            // Destroying children while looping over the transform works because Unity delays
            // Destroy until the end of the frame.
            foreach (Transform item in m_HistoryBaseParent)
            {
                Destroy(item.gameObject);
            }
        }

        public Sprite GetMappedCardSprite(string drawno)
        {
            // Draw numbers that are not numeric fall back to defaultSprite, and numbers outside 1
            // to 12 fall back in GetSpriteByIndex.
            if (int.TryParse(drawno, out int index))
            {
                return GetSpriteByIndex(index);
            }
            return defaultSprite;
        }

        /// <summary>
        /// Booster 1 gives normalBoosterSprite, and higher values index boosterSprites from 2, so
        /// booster 3 returns boosterSprites[1]. Zero, negatives or values past the list end return
        /// null, which AddHistoryItem still passes to SetCard.
        /// </summary>
        public Sprite GetBoosterSprite(int booster)
        {
            if (booster == 1)
                return normalBoosterSprite;
            if (booster > 1 && booster - 2 < boosterSprites.Count)
                return boosterSprites[booster - 2];
            return null;
        }

        private Sprite GetSpriteByIndex(int index)
        {
            switch (index)
            {
                case 1: return sprite1;
                case 2: return sprite2;
                case 3: return sprite3;
                case 4: return sprite4;
                case 5: return sprite5;
                case 6: return sprite6;
                case 7: return sprite7;
                case 8: return sprite8;
                case 9: return sprite9;
                case 10: return sprite10;
                case 11: return sprite11;
                case 12: return sprite12;
                default: return defaultSprite;
            }
        }

        /// <summary>
        /// Returns the draw number as given, with no mapping.
        /// </summary>
        public string GetMappedCardName(string drawno)
        {
            return drawno;
        }
    
        public void AddHistoryItem(string drawno, string timeOpen, string timeClose, int booster)
        {
            HistoryBase historyBase = Object.Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);
            // Open and close times are joined with a space between them.
            string time = timeOpen + " " + timeClose;
            Sprite sprite = GetBoosterSprite(booster);
            historyBase.SetCard(drawno,time, booster, sprite);
        }
    }
}
