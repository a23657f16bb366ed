using System.Collections;
using Newtonsoft.Json.Linq;
using TeltaTec;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The main menu: the user's balance, the instruction panel once after a login, and a button for
/// each game that the login's approved list (games_json) holds.
/// </summary>
public class MainMenuManager : MonoBehaviour
{
    // Set by the login; the menu shows its instruction panel once after it.
    public static bool s_ShowInstructionPanel;

    [Header("Balance")]
    public TextMeshProUGUI m_BalanceText;

    [Header("Instruction Panel")]
    public GameObject m_InstructionPanel;

    [Header("Games")]
    // One button per game, each named after the game's scene (its gameName).
    public Button[] m_GameButtons;

    private ApiConfig apiConfig;
    public string m_BaseUrl;
    private string m_Balance = "/api/app/getBalance?id=";

    private void Awake()
    {
        apiConfig = Resources.Load<ApiConfig>("ApiConfig");
        if (apiConfig == null)
        {
            Debug.LogError("ApiConfig not found in Resources");
            return;
        }
        m_BaseUrl = apiConfig.baseUrl;
    }

    private void Start()
    {
        m_InstructionPanel.SetActive(s_ShowInstructionPanel);
        s_ShowInstructionPanel = false;

        ShowGames();
        UpdateUserBalance();
    }

    // ------------------------------ Games ------------------------------- \\

    private void ShowGames()
    {
        UserLoginManager.GameListWrapper list = JsonUtility.FromJson<UserLoginManager.GameListWrapper>(PlayerPrefs.GetString("games_json", "{}"));

        foreach (Button button in m_GameButtons)
        {
            UserLoginManager.GameInfo game = null;
            if (list != null && list.games != null)
            {
                foreach (var g in list.games)
                {
                    if (g.gameName == button.name)
                    {
                        game = g;
                    }
                }
            }

            // A game that the server did not approve for this user is not shown.
            button.gameObject.SetActive(game != null);
            if (game != null)
            {
                button.onClick.AddListener(() => OpenGame(game));
            }
        }
    }

    private void OpenGame(UserLoginManager.GameInfo game)
    {
        Debug.Log("Opening game: " + game.gameName + " (gameId: " + game.gameId + ")");

        GameDataManager.SaveGameData(game.gameName, game.gameIndex, game.gameId);
        PlayerPrefs.SetString("SelectedGame", game.gameName);
        PlayerPrefs.Save();

        SceneManager.LoadScene(game.gameName);
    }

    // ------------------------------ User Balance ------------------------------- \\

    public void UpdateUserBalance()
    {
        string userId = PlayerPrefs.GetString("user_id"); // stored during login
        StartCoroutine(GetUserBalance(userId));
    }

    private IEnumerator GetUserBalance(string userId)
    {
        string url = m_BaseUrl + m_Balance + userId;
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            var response = JObject.Parse(request.downloadHandler.text);
            string balanceStr = response["balance"]?.ToString() ?? "0";
            float balance = float.TryParse(balanceStr, out var result) ? result : 0f;
            m_BalanceText.text = balance.ToString("F2");
        }
        else
        {
            Debug.LogError("Balance request error: " + request.error);
        }
    }
}
