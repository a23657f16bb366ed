using UnityEngine;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class LoginTests
    {
        [Fact]
        public void SplashScalesItsObjectsInAndOpensTheLoginScreen()
        {
            Load("Splash");
            WaitFor(() => Console("scene") == "Login", 6);
        }

        [Fact]
        public void LoginWithTheRightPasswordSavesTheUserAndOpensTheMainMenu()
        {
            Load("Login");
            Console("type m_userName demo");
            Console("type m_password demo123");
            Console("click m_LoginButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            Assert.Equal("64a1f0c2e4b0a1b2c3d4e501", Player.Run(() => PlayerPrefs.GetString("user_id")));
            Assert.Equal("demo", Player.Run(() => PlayerPrefs.GetString("username")));
            Assert.Contains("wbzegyzA", Player.Run(() => PlayerPrefs.GetString("games_json")));
        }
    }
}
