/*
 * Single shared list of past results. It can empty the list or add one row built from UIManager's
 * history prefab, choosing the booster sprite from the booster value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LuckyCards16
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
		public void ClearAllData()
		{
			foreach (Transform child in m_HistoryBaseParent)
				Destroy(child.gameObject);
		}

		public void AddHistoryItem(string cardName, string cardType, string timeOpen, string timeClose, int booster)
		{
			HistoryBase historyItem = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);

			// The two times are joined with a space between them.
			string fullTimeText = timeOpen + " " + timeClose;
			Sprite chosenBoosterSprite = null;

			// Booster 2 maps to sprite index 0. Values of 1 or less, or values past the end of the
			// list, pass null, and the row then hides its booster image.
			if (booster > 1 && (booster - 2) < boosterSprites.Count)
			{
				chosenBoosterSprite = boosterSprites[booster - 2];
			}

			historyItem.SetCard(cardName, cardType, fullTimeText, booster, chosenBoosterSprite);
		}
	}
}
