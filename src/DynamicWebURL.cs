/*
 * Builds a web page address from the ApiConfig base URL and the user and admin ids saved in
 * PlayerPrefs. The result goes into a shared static string, which stays empty until
 * SetWarliMatkaURL succeeds.
 */
using UnityEngine;


public static class DynamicWebURL
{
    public static string CurrentURL = "";

    public static void SetWarliMatkaURL()
    {
        ApiConfig api = Resources.Load<ApiConfig>("ApiConfig");
        if (api == null)
        {
            Debug.LogError("ApiConfig not found in Resources");
            return;
        }

        // Replace acts on every match, so any "/api" anywhere in the base URL is removed, not just
        // a trailing one.
        string root = api.baseUrl
            .Replace("https://api.", "https://")
            .Replace("/api", "");

        string adminId = PlayerPrefs.GetString("admin_id");
        string userId = PlayerPrefs.GetString("user_id");

        CurrentURL = $"{root}/mobile.html?userId={userId}&adminId={adminId}&gameId=warlimatka";

        Debug.Log("DynamicWebURL : " + CurrentURL);
    }
}
