/*
 * Builds the draw history as two parallel columns under separate parents. Each AddHistoryItem adds
 * a time cell and a result cell, both colored by the result value, and ClearAllData empties both
 * columns. Instance is set by the first copy, and any later copy destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;
namespace DusKaDum
{
public class GameHistoryHandler : MonoBehaviour
{
    public Transform m_HistoryBaseParent_Time;
    public Transform m_HistoryBaseParent_Result;
    public GameObject historyTimePrefab;
    public GameObject historyResultPrefab;

    public List<Sprite> boosterIcons;

    public static GameHistoryHandler Instance { get; private set; }
        private void Awake()
        {
            if (Instance == null)
                Instance = this;
            else
                Destroy(gameObject);
        }
    public void ClearAllData()
    {
        foreach (Transform t in m_HistoryBaseParent_Time)
        {
            Destroy(t.gameObject);
        }
        foreach (Transform t in m_HistoryBaseParent_Result)
        {
            Destroy(t.gameObject);
        }
    }

    public void AddHistoryItem(string time, string result, int booster)
    {
        // If either prefab is missing, nothing is added, so the two columns keep the same number
        // of rows.
        if (historyTimePrefab && historyResultPrefab)
        {
            GameObject timeObj = Instantiate(historyTimePrefab, m_HistoryBaseParent_Time);
            timeObj.GetComponent<HistoryBase_Time>().SetTime(time, result, boosterIcons);

            GameObject resultObj = Instantiate(historyResultPrefab, m_HistoryBaseParent_Result);
            resultObj.GetComponent<HistoryBase_Result>().SetResult(result, boosterIcons, booster);
        }
    }
}

}
