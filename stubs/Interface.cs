// Stand-in for the game engine's UnityEngine.UI and UnityEngine.SceneManagement, and for TextMeshPro (TMPro).
// UI parts hold their state; nothing is drawn. A scene load is done by Engine at the end of the frame.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame, with the start's builder for that name.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public float alpha = 1;

        public void SetText(string sourceText) => text = sourceText;
    }

    public class TMP_InputField : Behaviour
    {
        /// <summary>A property, so that a typed line can set it through set_text.</summary>
        public string text { get; set; } = "";
    }
}
