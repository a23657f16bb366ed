/*
 * Fills the recent-draw strip. The singleton creates one history row per draw under
 * m_HistoryBaseParent and picks a booster sprite from the booster value. Each row shows its draw
 * text and the sprite, or hides the booster image.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PingPong1
{
    public class GameHistoryHandler : MonoBehaviour
    {
        public static GameHistoryHandler Instance { get; private set; }
        public Transform m_HistoryBaseParent;

        [Header("Booster Sprites")]
        public List<Sprite> boosterSprites;

        private void Awake()
        {
            if (Instance == null)
                Instance = this;
            else
                Destroy(gameObject);
        }
        // This only called at the start of the game
        public void ClearAllData()
        {
            // Destroy takes effect at the end of the frame, so the old rows remain children until
            // then.
            foreach (Transform item in m_HistoryBaseParent)
            {
                Destroy(item.gameObject);
            }
        }
        // This only called at the start of the game to show the last Draw history
        public void AddHistoryItem(string drawNo, int booster)
        {
            HistoryBase historyItem = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);
            Sprite boosterSprite = null;

            // Booster 2 takes sprite 0, 3 takes sprite 1, and so on. Values of 1 or below, or past
            // the end of the list, leave no sprite, and the row then hides its booster image.
            if (booster > 1 && booster - 2 < boosterSprites.Count)
                boosterSprite = boosterSprites[booster - 2];

            historyItem.SetDrawNo(drawNo, booster, boosterSprite);
        }
    }

    public class HistoryBase : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI m_BaseDrawNo;
        public UnityEngine.UI.Image m_Booster;

        public void SetDrawNo(string drawNo, int booster, Sprite boosterSprite = null)
        {
            m_BaseDrawNo.text = drawNo;

            if (booster > 1 && boosterSprite != null)
            {
                m_Booster.sprite = boosterSprite;
                m_Booster.gameObject.SetActive(true);
            }
            else
            {
                m_Booster.gameObject.SetActive(false);
            }
        }
    }
}
