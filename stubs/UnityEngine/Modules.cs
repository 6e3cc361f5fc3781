// Stand-in for the Unity engine's UI components and SceneManager: only the members that are called.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        private float _fillAmount;
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }
}

namespace UnityEngine.SceneManagement
{
    // The switch happens at the end of the frame.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.Load(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.Load(sceneName);
    }
}
