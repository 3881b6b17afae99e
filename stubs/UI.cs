// Stand-in for the Unity engine: the UI keeps the texts, images and toggles it is given; scenes load by index.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text { get; set; }
        public Color color { get; set; }
    }

    public class Image : Component
    {
        public Sprite sprite { get; set; }
    }

    public class Toggle : Component
    {
        public bool isOn { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Takes effect at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) => EngineHost.sceneToLoad = sceneBuildIndex;
    }
}
