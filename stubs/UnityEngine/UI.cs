// A plain stand-in for Unity, written from what the game's scripts call: UI components, scene loading and VR tracking.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene last asked for: no other scene is built here.
        public static string loadedScene { get; internal set; }

        /// <summary>
        /// Records the name only; Unity loads it.
        /// </summary>
        public static void LoadScene(string sceneName) => loadedScene = sceneName;
    }
}

namespace UnityEngine.VR
{
    public static class InputTracking
    {
        // No VR device here.
        public static void Recenter() { }
    }
}
