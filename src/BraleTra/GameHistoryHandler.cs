/*
 * Scene-wide singleton that owns the history strip under m_HistoryBaseParent. AddHistoryItem
 * instantiates UIManager's history prefab there and passes it the draw number, an open/close time
 * label and the booster. HistoryBase.SetCard then calls back into GetMappedCardSprite to turn the
 * draw number into one of twelve inspector-assigned sprites. ClearAllData destroys every entry.
 */
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace BraleTra
{
    public class GameHistoryHandler : MonoBehaviour
    {
        public static GameHistoryHandler Instance { get; private set; }


        public Transform m_HistoryBaseParent;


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

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // A second instance destroys its whole GameObject, not just this component, so
                // Instance keeps pointing at the first one.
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

        public Sprite GetMappedCardSprite(string drawno)
        {
            // Non-numeric draw numbers fall back to defaultSprite. For example, "7" gives sprite7,
            // while "13", "0" or "x" all give defaultSprite.
            if (int.TryParse(drawno, out int drawnoInt))
            {
                return GetSpriteByIndex(drawnoInt);
            }
            return defaultSprite;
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

        public string GetMappedCardName(string drawno)
        {
            // Returns the draw number unchanged.
            return drawno;
        }



        public void AddHistoryItem(string drawno, string timeOpen, string timeClose, int booster)
        {
            HistoryBase item = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);
            // The open and close times are joined with one space into the label shown on the card.
            string timeRange = timeOpen + " " + timeClose;
            item.SetCard(drawno, timeRange, booster);
        }
    }
}
