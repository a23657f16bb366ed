/*
 * Drives the Login and Splash scenes through the player console as a person would, then checks the
 * screen's texts, the saved PlayerPrefs and the server's record of who is logged in. Each test
 * starts with Load, which gives it a fresh scene, empty PlayerPrefs and a reset server, so no test
 * depends on another's login. LogIn fills both fields and clicks the button, and the tests then
 * wait on the scene name or the message box, because the login answer arrives later.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using TeltaTec;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class LoginTests
    {
        static void LogIn(string user, string password)
        {
            Console("type m_userName " + user);
            Console("type m_password " + password);
            Console("click m_LoginButton");
        }

        /// <summary>
        /// Parses the server's state as JSON and reads the named user's loggedIn flag. First throws
        /// if no user of that name is listed, so a wrong name fails the test instead of reading as
        /// logged out.
        /// </summary>
        static bool LoggedInOnServer(string user) =>
            JObject.Parse(Get("/standin/state"))["users"].First(u => (string)u["username"] == user).Value<bool>("loggedIn");

        [Fact]
        public void SplashScalesItsObjectsInAndOpensTheLoginScreen()
        {
            Load("Splash");
            // This is read straight after loading, while the logo is still below full size; the
            // Login scene then has to follow within 6 s.
            Assert.True(Player.Run(() => GameObject.Find("Logo").transform.localScale.x) < 1f);
            WaitFor(() => Console("scene") == "Login", 6);
        }

        [Fact]
        public void LoginWithTheRightPasswordSavesTheUserAndOpensTheMainMenu()
        {
            Load("Login");
            LogIn("demo", "demo123");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            // Each saved key is compared with the fixed value the server gives for the demo
            // account. games_json is only checked for containing one fragment.
            Assert.Equal("64a1f0c2e4b0a1b2c3d4e501", Player.Run(() => PlayerPrefs.GetString("user_id")));
            Assert.Equal("64a1f0c2e4b0a1b2c3d4e500", Player.Run(() => PlayerPrefs.GetString("admin_id")));
            Assert.Equal("demo", Player.Run(() => PlayerPrefs.GetString("username")));
            Assert.Contains("wbzegyzA", Player.Run(() => PlayerPrefs.GetString("games_json")));
        }

        [Fact]
        public void AWrongPasswordShowsTheServersMessageAndAnEmptyFieldIsRefused()
        {
            Load("Login");
            LogIn("demo", "wrong");
            WaitFor(() => Text("m_MessageBox") == "Invalid username or password", 5);
            // Typing nothing after the name empties the password field. Submitting from the
            // username field then meets the empty-field check, so the message changes and the
            // scene stays Login.
            Console("type m_password ");
            Console("submit m_userName");
            Assert.Equal("Username or password cannot be empty", Text("m_MessageBox"));
            Assert.Equal("Login", Console("scene"));
        }

        [Fact]
        public void RememberMeFillsTheFieldsOnTheNextStartAndOffClearsThem()
        {
            Load("Login");
            Console("toggle m_RememberMe on");
            LogIn("demo", "demo123");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            // The password is not kept as it was typed.
            Assert.DoesNotContain("demo123", Player.Run(() => PlayerPrefs.GetString("saved_password")));
            // Reloading the scene plays the next start: the manager has put both saved values back
            // into the fields, and the password appears as it was typed even though it was not
            // stored that way.
            Player.Run(() => UnityEngine.SceneManagement.SceneManager.LoadScene("Login"));
            WaitFor(() => Console("scene") == "Login", 5);
            Assert.Equal("demo", Player.Run(() => Object.FindObjectOfType<UserLoginManager>().m_userName.text));
            Assert.Equal("demo123", Player.Run(() => Object.FindObjectOfType<UserLoginManager>().m_password.text));

            // With the toggle off, a further login drops what was saved, so the next load shows an
            // empty username field.
            Console("toggle m_RememberMe off");
            Console("click m_LoginButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            Player.Run(() => UnityEngine.SceneManagement.SceneManager.LoadScene("Login"));
            WaitFor(() => Console("scene") == "Login", 5);
            Assert.Equal("", Player.Run(() => Object.FindObjectOfType<UserLoginManager>().m_userName.text));
        }

        [Fact]
        public void LogoutTellsTheServerAndClearsTheUser()
        {
            Load("Login");
            // A logout with nobody logged in is refused with this message at once.
            Console("click m_LogoutButton");
            Assert.Equal("No user is logged in.", Text("m_MessageBox"));

            LogIn("demo", "demo123");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            Assert.True(LoggedInOnServer("demo"));
            Player.Run(() => UnityEngine.SceneManagement.SceneManager.LoadScene("Login"));
            WaitFor(() => Console("scene") == "Login", 5);
            Console("click m_LogoutButton");
            WaitFor(() => Text("m_MessageBox") == "You have been logged out.", 5);
            // Both sides are checked: the server marks the user logged out, and all three user
            // keys are gone from PlayerPrefs.
            Assert.False(LoggedInOnServer("demo"));
            Assert.False(Player.Run(() => PlayerPrefs.HasKey("user_id") || PlayerPrefs.HasKey("admin_id") || PlayerPrefs.HasKey("username")));
        }

        [Fact]
        public void WithoutInternetTheLoginSendsNothing()
        {
            Load("Login");
            Console("network off");
            LogIn("demo", "demo123");
            // This is a fixed wait rather than WaitFor, because the expected outcome is that
            // nothing changes. The login gets time to go wrong before the message, the server flag
            // and the scene are checked.
            System.Threading.Thread.Sleep(1500);
            Assert.Equal("No Internet Connection!", Text("m_MessageBox"));
            Assert.False(LoggedInOnServer("demo"));
            Assert.Equal("Login", Console("scene"));
        }

        [Fact]
        public void TabSwitchesBetweenTheFieldsAndCloseQuits()
        {
            Load("Login");
            Console("type m_userName demo");
            Console("key Tab");
            WaitFor(() => EventSystem.current.currentSelectedGameObject.name == "m_password", 2);
            Console("key Tab");
            WaitFor(() => EventSystem.current.currentSelectedGameObject.name == "m_userName", 2);

            // The count is taken just before the click, so the check counts only this click's quit
            // request, whatever earlier tests added. Load turned Player.ExitOnQuit off for the
            // whole process.
            int quits = Player.QuitRequests;
            Console("click m_CloseButton");
            Assert.Equal(quits + 1, Player.QuitRequests);
        }

        [Fact]
        public void WithTheServerDownTheLoginShowsTheConnectionError()
        {
            Load("Login");
            // Pointing the manager at port 1 on the loopback address makes the request fail to
            // connect. The message box then shows the request's connection error text.
            Player.Run(() => Object.FindObjectOfType<UserLoginManager>().m_BaseUrl = "http://127.0.0.1:1");
            LogIn("demo", "demo123");
            WaitFor(() => Text("m_MessageBox") == "Cannot connect to destination host", 5);
        }
    }
}
