// Stand-in for UnityEngine.SceneManagement: scenes are built from the scene table (start/).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal static readonly Scene DontDestroy = new Scene("DontDestroyOnLoad", -1);
        internal Scene(string name, int handle) { this.name = name; this.handle = handle; }
        public string name { get; }
        public int handle { get; }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Player.s_ActiveScene;
        public static void LoadScene(string name) => Player.RequestScene(name);
        /// <summary>
        /// The mode is ignored here, unlike Unity, where Additive keeps the scenes already loaded.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode) => Player.RequestScene(name);
    }
}
