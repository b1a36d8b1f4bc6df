// Stand-in for Unity's UI widgets and scene manager (not Unity's code): the widgets hold their
// state, and a scene load is printed, for no scene files exist here.
using System;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Toggle : Component
    {
        public bool isOn;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Console.WriteLine("Load scene: " + sceneName);
    }
}
