// Stand-in for the Unity engine's resources, data folder and scene components (not Unity's code):
// Resources reads files from a folder, and what Unity would render or play is kept as plain state
// or printed.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Sprite : Object { }

    public static class Resources
    {
        // The game's Resources folder, copied beside the built game; tests may point it elsewhere.
        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        // A text file gives a TextAsset, an image a Sprite; nothing found gives null.
        public static Object Load(string path)
        {
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, path + ".*").FirstOrDefault() : null;
            switch (Path.GetExtension(file ?? "").ToLowerInvariant())
            {
                case ".txt":
                    return new TextAsset { name = path, text = File.ReadAllText(file) };
                case ".png":
                case ".jpg":
                    return new Sprite { name = path };
                default:
                    return null;
            }
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class Application
    {
        static string dataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");

        // A folder that exists; tests may point it elsewhere.
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(dataPath).FullName;
            set => dataPath = value;
        }

        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }

    public class Camera : Component
    {
        public bool orthographic;
        public float orthographicSize;
    }

    public class Light : Component
    {
        public float intensity;
    }

    // Animation is not played here.
    public class Animator : Component
    {
        public void SetBool(string name, bool value) { }
    }

    public class AudioSource : Component
    {
        public string clip;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("Sound: play " + clip);
        }

        public void Stop()
        {
            isPlaying = false;
            Console.WriteLine("Sound: stop " + clip);
        }
    }

    public class Mesh
    {
        public Vector3[] vertices;
        public Vector2[] uv;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }
}
