/*
 * Exercises the main menu after a real login through the login screen. It covers the approved game
 * buttons, opening a game, the instruction panel, point transfers and receiving them, live player
 * counts, the external launcher, the single-device check, the remote switch and losing the
 * network. Each test starts from Load's fresh state, with demo holding 10000 points. Some tests
 * prepare the server through setUp or direct API posts before or after logging in.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TeltaTec;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Server ids of the demo account, the second player and the admin, used in API calls and
        /// in the launcher's URL.
        /// </summary>
        const string DemoId = "64a1f0c2e4b0a1b2c3d4e501", Player2Id = "64a1f0c2e4b0a1b2c3d4e502", AdminId = "64a1f0c2e4b0a1b2c3d4e500";

        /// <summary>Logs in from the login screen; setUp runs first, on the fresh server state.</summary>
        static void LogIn(string user, string password, Action setUp = null)
        {
            Load("Login");
            // setUp runs after the reset and before login, so pending transfers or other sessions
            // already exist when the menu first loads.
            setUp?.Invoke();
            Console("type m_userName " + user);
            Console("type m_password " + password);
            Console("click m_LoginButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }

        static bool Active(string name) => Player.Run(() => PlayerConsole.Find(name).activeInHierarchy);

        /// <summary>
        /// Sends points from demo straight through the API with demo's password, without using the
        /// menu's form.
        /// </summary>
        static void Transfer(string receiver, string amount) =>
            Post("/api/app/transfer", $"{{\"receiverId\":\"{receiver}\",\"id\":\"{DemoId}\",\"amount\":\"{amount}\",\"password\":\"demo123\"}}");

        [Fact]
        public void MenuShowsTheBalanceAndTheApprovedGames_OpeningOneRecordsItAndLoadsItsScene()
        {
            LogIn("demo", "demo123");
            WaitFor(() => Text("m_BalanceText") == "10000.00", 5);
            // Seventeen of the menu's game buttons are shown for the demo account's approved
            // games.
            Assert.Equal(17, Player.Run(() => UnityEngine.Object.FindObjectsOfType<MainMenuManager>()[0].m_GameButtons.Count(b => b.gameObject.activeSelf)));

            string asked = null;
            // Listens to the player's log for the message naming scene AlleLio, so the wait ends
            // when the scene loads or when that message is logged. The handler is removed in
            // finally.
            Action<LogType, string> onLog = (t, m) => { if (m.Contains("Scene 'AlleLio'")) asked = m; };
            UnityEngine.Debug.Logged += onLog;
            try
            {
                Console("click AlleLio");
                // A game that is not in the build yet stops at loading its scene.
                WaitFor(() => Console("scene") == "AlleLio" || asked != null, 5);
            }
            finally { UnityEngine.Debug.Logged -= onLog; }
            // Opening a game stores the choice in PlayerPrefs, and GameDataManager maps the name
            // to its id and index.
            Assert.Equal("AlleLio", Player.Run(() => PlayerPrefs.GetString("SelectedGame")));
            Assert.Equal("allelio", Player.Run(() => GameDataManager.GetGameId("AlleLio")));
            Assert.Equal(1, Player.Run(() => GameDataManager.GetGameIndex("AlleLio")));
        }

        [Fact]
        public void AGameMissingFromTheApprovedListHasNoButton()
        {
            LogIn("demo", "demo123");
            // Replaces the stored approved list with FunTarget alone and reloads the menu, which
            // builds its buttons from that list.
            Player.Run(() => PlayerPrefs.SetString("games_json", "{\"games\":[{\"gameName\":\"FunTarget\",\"gameId\":\"wbzegyzA\",\"gameIndex\":7}]}"));
            Player.Run(() => UnityEngine.SceneManagement.SceneManager.LoadScene("Menu_M"));
            WaitFor(() => Console("scene") == "Menu_M", 5);
            Assert.True(Active("FunTarget"));
            Assert.False(Active("AlleLio"));
        }

        [Fact]
        public void TheInstructionPanelShowsAfterALoginButNotOnAReturnToTheMenu()
        {
            LogIn("demo", "demo123");
            Assert.True(Active("InstructionPanel"));
            Console("click CloseButton");
            Assert.False(Active("InstructionPanel"));

            // A game goes back to the menu through "Menu_M".
            Player.Run(() => UnityEngine.SceneManagement.SceneManager.LoadScene("Menu_M"));
            WaitFor(() => Console("scene") == "Menu_M", 5);
            // Coming back by Menu_M must not bring the panel up again.
            Assert.False(Active("InstructionPanel"));
        }

        [Fact]
        public void TransferTakesThePointsOffTheSenderAndLeavesThemPendingForTheReceiver()
        {
            LogIn("demo", "demo123");
            Console("type receiverIdInput player2");
            Console("type passwordInput demo123");
            Console("type amountInput 250");
            Console("click transferButton");
            WaitFor(() => Text("messageText") == "Transfer successful", 5);
            // 10000 − 250 = 9750.00, and the server then lists the 250 as pending for player2.
            WaitFor(() => Text("m_BalanceText") == "9750.00", 5);
            Assert.Contains("\"amount\":250", Get("/api/app/receivables?id=" + Player2Id));
        }

        [Fact]
        public void TransferWithAnEmptyFieldAsksForAllFields()
        {
            LogIn("demo", "demo123");
            Console("type receiverIdInput player2");
            Console("type passwordInput demo123");
            Console("click transferButton");
            // The amount is left empty, so the message appears at once, with no wait.
            Assert.Equal("Please fill all fields.", Text("messageText"));
        }

        [Fact]
        public void TransferWithAWrongPasswordShowsTheServersErrorAndKeepsTheBalance()
        {
            LogIn("demo", "demo123");
            Console("type receiverIdInput player2");
            Console("type passwordInput wrong");
            Console("type amountInput 250");
            Console("click transferButton");
            WaitFor(() => Text("messageText") == "Invalid password", 5);
            // The server balance stays at 10000 after its "Invalid password" reply.
            Assert.Contains("\"balance\":10000", Get("/api/app/getBalance?id=" + DemoId));
        }

        [Fact]
        public void AcceptingOnePendingRowAddsItToTheBalanceAndRemovesTheRow()
        {
            LogIn("player2", "pass123", () => Transfer("player2", "75.5"));
            // player2 also starts at 10000. The pending row names demo as the sender and shows
            // 75.5 with two decimals.
            WaitFor(() => Text("m_NameText") == "demo" && Text("PointsItem(Clone)/m_BalanceText") == "75.50", 5);
            Console("click m_AcceptButton");
            // Accepting adds the points: 10000 + 75.50 = 10075.50. The row goes, and with no rows
            // left the receive-all button hides.
            WaitFor(() => Text("m_BalanceText") == "10075.50", 5);
            WaitFor(() => Player.Run(() => UnityEngine.Object.FindObjectsOfType<PointsItem>().Length) == 0, 5);
            Assert.False(Active("receivePointsButton"));
        }

        [Fact]
        public void ReceivingAllTakesEveryPendingRow()
        {
            LogIn("player2", "pass123", () => { Transfer("player2", "100"); Transfer("player2", "50"); });
            WaitFor(() => Player.Run(() => UnityEngine.Object.FindObjectsOfType<PointsItem>().Length) == 2, 5);
            Console("click receivePointsButton");
            // 100 + 50 on 10000 gives 10150.00, and the server's list of pending rows is then
            // empty.
            WaitFor(() => Text("m_BalanceText") == "10150.00", 5);
            Assert.Empty(Player.Run(() => UnityEngine.Object.FindObjectsOfType<PointsItem>()));
            Assert.Contains("\"data\":[]", Get("/api/app/receivables?id=" + Player2Id));
        }

        [Fact]
        public void EachGameShowsItsLivePlayerCount()
        {
            LogIn("demo", "demo123", () =>
            {
                // Logs player2 in on a second device and marks them as playing allelio, so
                // AlleLio's count reads 1 while FunTarget's stays 0.
                Post("/api/app/login", "{\"username\":\"player2\",\"password\":\"pass123\",\"deviceId\":\"terminal-2\",\"userDevice\":\"Exe\"}");
                Post("/standin/playing", "{\"userId\":\"player2\",\"gameId\":\"allelio\"}");
            });
            // The count is polled every 15 s, shared by every menu since the start.
            WaitFor(() => Text("AlleLio/ActivePlayers") == "1", 20);
            Assert.Equal("0", Text("FunTarget/ActivePlayers"));
        }

        [Fact]
        public void TheLauncherStartsWithThePlayerAndTheGamesUrl_ASecondClickWithinThreeSecondsDoesNothing()
        {
            LogIn("demo", "demo123");
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExternalApps", "app.log");
            // Each launcher start writes a line to this log. Deleting the log first lets a single
            // line prove a single start.
            File.Delete(log);
            WaitFor(() => Active("WarliMatka"), 5);
            Console("click WarliMatka");
            // The first click disables the button, so the second click, within three seconds, is
            // refused.
            Assert.Equal("WarliMatka is not interactable", Console("click WarliMatka"));
            WaitFor(() => File.Exists(log) && File.ReadAllText(log).EndsWith("\n"), 10);
            System.Threading.Thread.Sleep(500);
            var starts = File.ReadAllLines(log);
            Assert.Single(starts);
            // The line holds two tab-separated fields: this process's executable, and the games
            // URL with demo's id, the admin's id and the game id.
            Assert.Equal(new[] { Process.GetCurrentProcess().MainModule.FileName, $"{Server}/mobile.html?userId={DemoId}&adminId={AdminId}&gameId=warlimatka" }, starts[0].Split('\t'));
        }

        [Fact]
        public void LoggingTheSameUserInOnAnotherDeviceSendsThisOneBackToTheLoginScreen()
        {
            LogIn("demo", "demo123");
            // Checked every second: the same device stays.
            System.Threading.Thread.Sleep(2500);
            Assert.Equal("MainMenu", Console("scene"));
            // The same user logs in from terminal-2, and within the 6 s wait this menu must fall
            // back to Login.
            Post("/api/app/login", "{\"username\":\"demo\",\"password\":\"demo123\",\"deviceId\":\"terminal-2\",\"userDevice\":\"Exe\"}");
            WaitFor(() => Console("scene") == "Login", 6);
        }

        [Fact]
        public void TheRemoteSwitchShowsTheTargetOnZeroAndHidesItOnOne()
        {
            LogIn("demo", "demo123");
            WaitFor(() => Active("WarliMatka"), 5);
            Post("/standin/firebase/remoteButtonState", "1");
            WaitFor(() => !Active("WarliMatka"), 5);
            Post("/standin/firebase/remoteButtonState", "0");
            WaitFor(() => Active("WarliMatka"), 5);
        }

        [Fact]
        public void WithoutInternetTheMenuReturnsToTheLoginScreenWithAMessage()
        {
            LogIn("demo", "demo123");
            Console("network off");
            // Losing the network sends the player back to Login, where the message box names the
            // cause.
            WaitFor(() => Console("scene") == "Login" && Text("m_MessageBox") == "No Internet Connection!", 5);
        }
    }
}
