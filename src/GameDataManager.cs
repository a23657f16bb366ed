/*
 * Stores and reads each game's index, name and id in PlayerPrefs, under keys built from the game
 * name with spaces and hyphens removed. GetAllAvailableGames instead reads TotalGames and
 * Game_{i}_Name keys, which SaveGameData does not write.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameDataManager
{
    public static void SaveGameData(string gameName, int gameIndex, string gameId)
    {
        // For "Warli Matka-2" the keys become "WarliMatka2_Index", "WarliMatka2_Name" and
        // "WarliMatka2_GameId". Names that differ only by spaces or hyphens therefore share the
        // same entries.
        string key = CleanKey(gameName);

        PlayerPrefs.SetInt(key + "_Index", gameIndex);
        PlayerPrefs.SetString(key + "_Name", gameName);
        PlayerPrefs.SetString(key + "_GameId", gameId);
    }

    public static string GetGameId(string gameName)
    {
        string key = CleanKey(gameName);
        // A missing id returns the text "Not Found" rather than an empty string. IsGameAvailable
        // gives an exact presence check.
        return PlayerPrefs.GetString(key + "_GameId", "Not Found");
    }

    public static int GetGameIndex(string gameName)
    {
        string key = CleanKey(gameName);
        return PlayerPrefs.GetInt(key + "_Index", -1);
    }

    public static string GetGameName(string gameName)
    {
        string key = CleanKey(gameName);
        return PlayerPrefs.GetString(key + "_Name", "Unknown");
    }

    public static bool IsGameAvailable(string gameName)
    {
        string key = CleanKey(gameName);
        return PlayerPrefs.HasKey(key + "_GameId");
    }

    public static List<string> GetAllAvailableGames()
    {
        int totalGames = PlayerPrefs.GetInt("TotalGames", 0);
        List<string> gameList = new List<string>();

        for (int i = 0; i < totalGames; i++)
        {
            string gameName = PlayerPrefs.GetString($"Game_{i}_Name", "");
            if (!string.IsNullOrEmpty(gameName))
            {
                gameList.Add(gameName);
            }
        }

        return gameList;
    }

    // Removes unwanted symbols so PlayerPrefs key is valid
    private static string CleanKey(string name)
    {
        return name.Replace(" ", "").Replace("-", "").Trim();
    }
}
