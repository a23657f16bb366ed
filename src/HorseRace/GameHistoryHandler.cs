/*
 * Builds rows for the draw-history list under m_HistoryBaseParent and maps numeric horse and
 * booster values to names and sprites. Awake keeps the first handler as the static Instance, and
 * HistoryBase_Special reads horsesSprites through it, so this object must have woken before those
 * rows are filled. AddHistoryItem instantiates UIManager's history prefab, picks a booster sprite,
 * looks up the horse, and passes everything to the new row's SetCard. ClearAllData empties the
 * list before a fresh set of rows is added.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HorseRace
{

    public class GameHistoryHandler : MonoBehaviour
    {
        public Transform m_HistoryBaseParent;

        [Header("Booster Sprites")]
        public List<Sprite> boosterSprites; // All booster images
        public Sprite defaultBoosterSprite;

        [Header("Horse Sprites")]
        public List<Sprite> horsesSprites;
        public static GameHistoryHandler Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // A second handler removes its whole GameObject, so Instance keeps pointing at the
                // first one.
                Destroy(gameObject);
            }
        }
        public void ClearAllData()
        {
            foreach (Transform child in m_HistoryBaseParent)
            {
                // Destroy is deferred to the end of the frame, so rows added in the same frame sit
                // beside the old ones until then.
                Destroy(child.gameObject); // Destroys each child and its components
            }
        }

        public void AddHistoryItem(string drawNo, string timeOpen, string timeClose, int horseId, int booster)
        {
            var item = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);
            // For example "10:00" and "10:15" become "10:00 - 10:15".
            string timeText = timeOpen + " - " + timeClose;

            // Select booster sprite if booster is greater than 1
            Sprite boosterSprite = null;
            // Booster sprites start at value 2: booster 2 uses boosterSprites[0] and 3 uses [1];
            // 0, 1 or a value past the list end leaves the sprite null.
            if (booster > 1 && booster - 2 < boosterSprites.Count)
            {
                boosterSprite = boosterSprites[booster - 2];
            }

            // Get horse details
            var (horseName, horseSprite) = GetHorseDetails(horseId);
            item.SetCard(drawNo, timeText, booster, horseName, boosterSprite, horseSprite);
        }

        // Retrieve Horse Details based on numeric ID
        public (string horseName, Sprite horseSprite) GetHorseDetails(int horseId)
        {
            string horseName;
            // Only ids 1 to 12 have names; any other id, including 0 or a negative one, gives
            // "Unknown".
            switch (horseId)
            {
                case 1: horseName = "Chetak"; break;
                case 2: horseName = "Lucky"; break;
                case 3: horseName = "Baazigar"; break;
                case 4: horseName = "Jeet"; break;
                case 5: horseName = "Tiger"; break;
                case 6: horseName = "Rocky"; break;
                case 7: horseName = "Toofan"; break;
                case 8: horseName = "Rangeela"; break;
                case 9: horseName = "Arjun"; break;
                case 10: horseName = "Royal"; break;
                case 11: horseName = "Tarzan"; break;
                case 12: horseName = "Star"; break;
                default: horseName = "Unknown"; break;
            }

            Sprite horseSprite = null;
            // horsesSprites index corresponds to horseId - 1
            if (horseId - 1 >= 0 && horseId - 1 < horsesSprites.Count)
            {
                // The sprite lookup is separate from the name table: id 3 takes horsesSprites[2],
                // and if the list holds fewer than 12 entries a named horse can come back with a
                // null sprite.
                horseSprite = horsesSprites[horseId - 1];
            }

            return (horseName, horseSprite);
        }
    }

}
