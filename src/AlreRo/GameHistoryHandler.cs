/*
 * A scene singleton that fills the draw history strip. Each added item instantiates a card under
 * m_HistoryBaseParent, picks a booster sprite and passes it to the card with the draw number.
 * ClearAllData destroys every card under that parent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlreRo
{
public class GameHistoryHandler : MonoBehaviour
{
    public static GameHistoryHandler Instance { get; private set; }

    public Transform m_HistoryBaseParent;

    [Header("Booster Sprites")]
    public List<Sprite> boosterSprites; // Assign 8 sprites in Inspector

    [Header("Result Sprites")]
    public Sprite m_NormalBooster;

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
        foreach (Transform child in m_HistoryBaseParent)
        {
            Destroy(child.gameObject);
        }
    }

    public void AddHistoryItem(string drawNo, string timeOpen, string timeClose, int booster)
    {
        HistoryBase card = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);

        string time = timeOpen + timeClose;
        Sprite boosterSprite = null;
        // Boosters from 2 upward map to the list starting at index 0, so 2 uses the first sprite
        // and 9 the eighth. A booster of 1 or below, or one past the end of the list, gets
        // m_NormalBooster.
        if (booster > 1 && booster - 2 < boosterSprites.Count)
        {
            boosterSprite = boosterSprites[booster - 2];
        }
        else
        {
            boosterSprite = m_NormalBooster;
        }

        card.SetCard(drawNo, time, booster, boosterSprite);
    }
}
}
