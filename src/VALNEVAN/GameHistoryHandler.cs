/*
 * Keeps a single scene instance that appends result rows under a parent and picks each row's icon
 * from twelve assigned sprites. AddHistoryItem clones the row prefab held by UIManager and maps
 * the result number to a sprite, and ClearAllData removes every row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VALNEVAN
{
    public class GameHistoryHandler : MonoBehaviour
    {
        public Transform m_HistoryBaseParent;

        [Header("Result Sprites")]
        public Sprite Result1;
        public Sprite Result2;
        public Sprite Result3;
        public Sprite Result4;
        public Sprite Result5;
        public Sprite Result6;
        public Sprite Result7;
        public Sprite Result8;
        public Sprite Result9;
        public Sprite Result10;
        public Sprite Result11;
        public Sprite Result12;


        public static GameHistoryHandler Instance { get; private set; }

        /// <summary>
        /// A second instance destroys its own game object, so the first one that woke stays as
        /// Instance.
        /// </summary>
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
            // Destroy is deferred to the end of the frame, so the rows still count as children
            // until then.
            foreach (Transform child in m_HistoryBaseParent)
            {
                Destroy(child.gameObject);
            }
        }
        public void AddHistoryItem(int resultNumber)
        {
            HistoryBase newHistoryItem = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);
            Sprite resultSprite = GetResultSprite(resultNumber);
            // Numbers outside 1 to 12 give null, and the new row then keeps the sprite from the
            // prefab.
            if (resultSprite != null)
            {
                newHistoryItem.m_HistoryResult.sprite = resultSprite;
            }
        }
        private Sprite GetResultSprite(int resultNumber)
        {
            switch (resultNumber)
            {
                case 1: return Result1;
                case 2: return Result2;
                case 3: return Result3;
                case 4: return Result4;
                case 5: return Result5;
                case 6: return Result6;
                case 7: return Result7;
                case 8: return Result8;
                case 9: return Result9;
                case 10: return Result10;
                case 11: return Result11;
                case 12: return Result12;
                default: return null;
            }
        }
    }
}
