// Stand-in for the Unity engine: the frame loop, scenes, input, screen, camera, physics, player
// prefs, resources and the application, in plain C#. It draws and plays nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // Host's side: what the program that hosts the engine calls to drive it.
    public static class EngineHost
    {
        sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public int frame;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static int? sceneToLoad;
        static int frame;

        public static bool Running { get; internal set; } = true;

        // True while a coroutine, a scene load or a behaviour's Start is still to come.
        public static bool Busy => routines.Count > 0 || sceneToLoad != null || behaviours.Any(b => b.awoken && !b.started && b.gameObject.activeInHierarchy);

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        public static GameObject Find(string path) => roots.Count == 0 ? null : roots[0].transform.Find("/" + path.TrimStart('/'))?.gameObject;

        // Every component of type T in the scene, active or not, roots first.
        public static IEnumerable<T> All<T>() => roots.ToList().SelectMany(r => Below(r.transform)).SelectMany(t => t.gameObject.components.OfType<T>());

        static IEnumerable<Transform> Below(Transform t) => new[] { t }.Concat(t.children.SelectMany(Below));

        // Takes every object out, those kept across scenes too, as a new start of the program.
        public static void Reset()
        {
            roots.ToList().ForEach(r => r.Remove());
            behaviours.Clear();
            routines.Clear();
            sceneToLoad = null;
            Running = true;
        }

        // Behaviours run by their DefaultExecutionOrder, lower first, else in the order they came.
        internal static void Add(MonoBehaviour behaviour)
        {
            behaviours.Insert(behaviours.FindLastIndex(b => Order(b) <= Order(behaviour)) + 1, behaviour);
        }

        static int Order(MonoBehaviour b) => b.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;

        // One frame: Start where due, the UI's events, Update, coroutines, then a pending scene load.
        public static void Frame(Action events = null)
        {
            frame++;
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b != null && b.awoken && !b.started && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    b.Call("Start");
                }
            }
            events?.Invoke();
            foreach (MonoBehaviour b in behaviours.ToList().Where(b => b != null && b.started && b.gameObject.activeInHierarchy))
            {
                b.Call("Update");
            }
            foreach (Routine r in routines.ToList().Where(r => r.frame < frame && r.owner != null))
            {
                r.frame = frame;
                if (!r.steps.MoveNext())
                {
                    routines.Remove(r);
                }
            }
            Input.Give(null, null);
            if (sceneToLoad is int index)
            {
                sceneToLoad = null;
                roots.Where(g => !g.keep).ToList().ForEach(g => g.Remove());
                scenes[index]();
            }
            routines.RemoveAll(r => r.owner == null);
            behaviours.RemoveAll(b => b == null);
        }

        internal static void Run(MonoBehaviour owner, IEnumerator steps)
        {
            if (steps.MoveNext())
            {
                routines.Add(new Routine { owner = owner, steps = steps, frame = frame });
            }
        }
    }

    // A script's place among the others in Start and Update; those without it are at 0.
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order) => this.order = order;

        public int order { get; }
    }

    public static class Application
    {
        // Follows the process's culture: es gives Spanish, fr French, any other English.
        public static SystemLanguage systemLanguage
        {
            get
            {
                string language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                return language == "es" ? SystemLanguage.Spanish : language == "fr" ? SystemLanguage.French : SystemLanguage.English;
            }
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            EngineHost.Running = false;
        }
    }

    public enum SystemLanguage
    {
        English,
        Spanish,
        French
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        // Host's side: the file that Save writes and Load reads back at the next start.
        public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "bubbles", "PlayerPrefs.txt");

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value) => values[key] = value;

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
        }

        // Host's side: forgets what is in memory and reads the file, where there is one.
        public static void Load()
        {
            values.Clear();
            foreach (string line in File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0])
            {
                string[] pair = line.Split('=');
                values[pair[0]] = int.Parse(pair[1]);
            }
        }
    }

    public static class Resources
    {
        // The file of that path, with any extension, under Resources beside the build output.
        public static T Load<T>(string path) where T : Object, new()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            bool found = Directory.Exists(folder) && Directory.GetFiles(folder, Path.GetFileName(path) + ".*").Length > 0;
            return found ? new T { name = Path.GetFileName(path) } : null;
        }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        // Host's side: the clips this source was asked to play, its own clip for each Play.
        public readonly List<AudioClip> Played = new List<AudioClip>();

        public void Play()
        {
            isPlaying = true;
            Played.Add(clip);
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip) => Played.Add(clip);
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public enum KeyCode
    {
        None,
        Escape,
        Menu
    }

    public static class Input
    {
        static KeyCode? key;
        static bool tapped;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode k) => key == k;

        public static bool GetButtonDown(string buttonName) => tapped && buttonName == "Fire1";

        // Host's side: a key or a tap at a screen point, for the next frame only.
        public static void Give(KeyCode? k, Vector3? tap)
        {
            key = k;
            tapped = tap != null;
            mousePosition = tap ?? mousePosition;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
