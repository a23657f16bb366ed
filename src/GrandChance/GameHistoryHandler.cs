using System.Collections.Generic;
using UnityEngine;

namespace GrandChance
{
    /// <summary>
    /// Singleton that fills the history strip with past draw results and booster icons.
    /// </summary>
    public class GameHistoryHandler : MonoBehaviour
    {

        public static GameHistoryHandler Instance { get; private set; }


        public Transform m_HistoryBaseParent;

        [Header("Booster Sprites")]
        public List<Sprite> boosterSprites;

        [Header("Result Sprites")]
        public Sprite m_Result1;
        public Sprite m_Result2;
        public Sprite m_Result3;
        public Sprite m_Result4;
        public Sprite m_Result5;
        public Sprite m_Result6;
        public Sprite m_Result7;
        public Sprite m_Result8;
        public Sprite m_Result9;
        public Sprite m_Result0;

        private void Awake()
        {
            // Set the static instance reference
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
            // Iterate through the child objects in the parent
            foreach (Transform child in m_HistoryBaseParent)
            {
                Destroy(child.gameObject); // Destroy each child GameObject
            }
        }


        public void AddHistoryItem(string drawNo, string timeOpen, string timeClose, int booster)
        {
            //instanciate a new history
            HistoryBase history = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);

            // Open and close times are joined with a space between them.
            string timeText = timeOpen + " " + timeClose;

            Sprite boosterSprite = null;
            // Boosters of 1 or less have no icon. Sprite index = booster - 2, so booster 2 uses
            // sprite 0 and booster 5 uses sprite 3. Values past the end of the list get no icon.
            if (booster > 1 && (booster - 2) < boosterSprites.Count)
            {
                boosterSprite = boosterSprites[booster - 2]; // booster index: 2->0, 3->1, etc.
            }
            // Pass both time and booster to the SetCard method
            history.SetCard(drawNo, timeText, booster, boosterSprite);
        }

    }
}//namespace
