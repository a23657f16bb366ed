/*
 * Fills the strip of past results. Each result becomes an instance of UIManager's history prefab
 * under m_HistoryBaseParent, and its text colour is chosen from a colour name. GetNumberColor maps
 * a result string to "red", "black", "green" or an empty string using the red-number set.
 * ClearAllData removes every row. Only one handler is kept as Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;

namespace FunRoulette
{
    public class GameHistoryHandler : MonoBehaviour
    {

        [Header("References")]
        public Transform m_HistoryBaseParent;

        public static GameHistoryHandler Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // A later duplicate destroys its GameObject, so Instance stays the first handler.
                Destroy(gameObject);
            }
        }

        public void ClearAllData()
        {
            // Destroy takes effect at the end of the frame, so the removed rows still count as
            // children until then.
            foreach (Transform child in m_HistoryBaseParent)
            {
                Destroy(child.gameObject);
            }
        }

        public static string GetNumberColor(string result)
        {
            // Any integer text is parsed, so "0" and "00" both give 0 and return "green". Text
            // that is not an integer returns an empty string.
            if (!int.TryParse(result, out int number))
                return string.Empty;

            if (number == 0)
                return "green";

            // Values outside 0 to 36, such as 37 or -1, return an empty string. Of the rest, 12
            // returns "red" and 13 returns "black".
            if (number < 1 || number > 36)
                return string.Empty;

            if (!RedNumbers.Contains(number))
                return "black";

            return "red";
        }

        // Roulette red number set
        private static readonly HashSet<int> RedNumbers = new HashSet<int>
    {
        1, 3, 5, 7, 9, 12, 14, 16, 18,
        19, 21, 23, 25, 27, 30, 32, 34, 36
    };



        /// <summary>
        /// Each call appends one row. "black" and any unknown colour name use the same text colour:
        /// black in printer mode and white otherwise, while red and green are fixed.
        /// </summary>
        public void AddHistoryItem(string result, string color)
        {
            HistoryBase newBet = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);
            newBet.m_HistoryResult.text = result;
            switch (color)
            {
                case "red":
                    newBet.m_HistoryResult.color = Color.red;
                    break;
                case "black":
                    if (ApiHandler.Instance.isPrinterEnabled)
                        newBet.m_HistoryResult.color = Color.black;
                    else
                        newBet.m_HistoryResult.color = Color.white;
                    break;
                case "green":
                    newBet.m_HistoryResult.color = Color.green;
                    break;
                default:
                    if (ApiHandler.Instance.isPrinterEnabled)
                        newBet.m_HistoryResult.color = Color.black;
                    else
                        newBet.m_HistoryResult.color = Color.white;
                    break;
            }
        }

    }
}
