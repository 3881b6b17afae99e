/*
 * Runs the game from a console. Main loads the stored player prefs and builds scene 0 through
 * Start, then reads commands one line at a time and hands each to Run. Run turns a command into
 * input for one frame, such as a tap at a bubble's screen point, a key, a behaviour call or a
 * toggle flip, or it changes the resolution. Each of these paths ends in Frames, which runs that
 * frame and then empty frames until nothing is pending. Frames then returns Show's text report of
 * the screen.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: starts the main menu, runs one command a line from standard input
/// as a frame with that input, and prints what the screen shows after each
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Loading comes first so that SettingsManager, built with scene 0, reads the values saved
        // by the last run.
        PlayerPrefs.Load();
        Console.Write(Start(720, 1280));
        string line;
        // The loop ends when Application.Quit has cleared Running, when input ends, or on the word
        // quit. Blank lines are skipped without running a frame.
        while (EngineHost.Running && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length > 0)
            {
                Console.Write(Run(line));
            }
        }
    }

    public static string Start(int width, int height)
    {
        // Scenes must be registered before scene 0 is asked for, since a pending load calls the
        // builder stored under its index.
        Scenes.Register();
        Screen.SetResolution(width, height, false);
        SceneManager.LoadScene(0);
        return Frames(null);
    }

    public static string Run(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "tap":
                // Bubbles are root objects named column_row, so tap 3 5 looks up the root object
                // 3_5.
                GameObject bubble = EngineHost.Find(words[1] + "_" + words[2]);
                if (bubble == null || Camera.main == null)
                {
                    return "no bubble " + words[1] + "_" + words[2] + "\n";
                }
                // The main camera turns the bubble's world position into a screen point. Frame
                // clears the tap at its end, so it counts for one frame only.
                Input.Give(null, Camera.main.WorldToScreenPoint(bubble.transform.position));
                return Frames(null);
            case "key":
                // Any key word other than escape gives the menu key.
                Input.Give(words[1] == "escape" ? KeyCode.Escape : KeyCode.Menu, null);
                return Frames(null);
            case "send":
                // The call runs in the frame's event step, after any due Start calls and before
                // Update, as a button click would. An optional fourth word becomes its argument.
                return Frames(() => Send(words[1], words[2], words.Length > 3 ? words[3] : null));
            case "toggle":
                return Frames(() => EngineHost.Find(words[1]).GetComponent<Toggle>().isOn ^= true);
            case "screen":
                Screen.SetResolution(int.Parse(words[1]), int.Parse(words[2]), false);
                return Frames(null);
            default:
                return "unknown command: " + command + "\n";
        }
    }

    // What a UI button does: calls the public method of the behaviour on the object at path
    public static void Send(string path, string method, string argument)
    {
        GameObject target = EngineHost.Find(path);
        // Only the first MonoBehaviour on the object is used, so the method has to be on that one.
        MonoBehaviour behaviour = target.GetComponent<MonoBehaviour>();
        // The argument is tried as a bool first and then as an int, so true passes a bool and 2
        // passes the int 2. With no argument the method is invoked with no parameters.
        object[] arguments = argument == null ? null : new[] { bool.TryParse(argument, out bool flag) ? flag : (object)int.Parse(argument) };
        behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public).Invoke(behaviour, arguments);
    }

    // One frame with the given input, then frames with none until nothing is pending
    static string Frames(Action events)
    {
        EngineHost.Frame(events);
        // Busy covers pending coroutines, a pending scene load and active awake behaviours whose
        // Start has not run, so a scene change completes within one command.
        while (EngineHost.Running && EngineHost.Busy)
        {
            EngineHost.Frame();
        }
        return Show();
    }

    // The renderer's stand-in: what the screen shows, plainly
    public static string Show()
    {
        StringBuilder screen = new StringBuilder();
        // All walks each root and then its descendants, so lines come out in hierarchy order.
        // Inactive objects are left out.
        foreach (Component c in EngineHost.All<Component>().Where(c => c.gameObject.activeInHierarchy))
        {
            // Pure green or red text gets a marker. Components of other types give null and are
            // not listed.
            string shown = c is Text text ? text.text + (text.color.Equals(Color.green) ? " (green)" : text.color.Equals(Color.red) ? " (red)" : "")
                : c is TextMesh mesh ? mesh.text
                : c is Image image ? "image " + (image.sprite == null ? "none" : image.sprite.name)
                : c is Toggle toggle ? (toggle.isOn ? "on" : "off") : null;
            if (shown != null)
            {
                screen.AppendLine(PathOf(c.transform) + ": " + shown);
            }
        }
        Camera camera = Camera.main;
        if (camera != null)
        {
            // The grid is 10 columns by 16 rows, printed from row 15 down so the top of the board
            // comes first.
            for (int row = 15; row >= 0; row--)
            {
                for (int column = 0; column < 10; column++)
                {
                    GameObject bubble = EngineHost.Find(column + "_" + row);
                    // A bubble whose background child is active gets a star after its letter, so a
                    // selected bubble whose tag starts with b prints as B*.
                    bool selected = bubble != null && bubble.transform.Find("background").gameObject.activeSelf;
                    screen.Append(bubble == null ? ". " : char.ToUpper(bubble.tag[0]) + (selected ? "*" : " "));
                }
                screen.AppendLine();
            }
            Vector3 at = camera.transform.position;
            // Invariant culture keeps dots as decimal separators whatever the process culture is.
            screen.AppendLine(Invariant($"camera: viewport {camera.rect.x:0.####} {camera.rect.y:0.####} {camera.rect.width:0.####} {camera.rect.height:0.####} at {at.x:0.##} {at.y:0.##} {at.z:0.##}"));
        }
        GameObject music = EngineHost.Find("BackgroundMusic");
        screen.AppendLine("music: " + (music != null && music.GetComponent<AudioSource>().isPlaying ? "playing" : "stopped"));
        AudioSource[] sources = EngineHost.All<AudioSource>().ToArray();
        // Each clip played since the last report is listed and then cleared, so each report shows
        // only the sounds of its own command.
        screen.AppendLine("sounds: " + string.Join(" ", sources.SelectMany(s => s.Played).Select(clip => clip.name)));
        sources.ToList().ForEach(s => s.Played.Clear());
        BannerView banner = AdmobManager.Instance == null ? null : AdmobManager.Instance.BannerView;
        InterstitialAd interstitial = AdmobManager.Instance == null ? null : AdmobManager.Instance.Interstitial;
        screen.AppendLine("banner: " + (banner == null ? "none" : banner.IsShown ? "shown" : "hidden")
            + "; interstitial: " + (interstitial == null ? "none" : (interstitial.IsLoaded() ? "loaded" : "not loaded") + ", shown " + interstitial.TimesShown));
        return screen.ToString();
    }

    static string PathOf(Transform t)
    {
        // Each name is preceded by a slash, as in /Canvas/SettingsPanel/Table/Header/Text.
        return (t.parent == null ? "" : PathOf(t.parent)) + "/" + t.name;
    }

    static string Invariant(FormattableString text)
    {
        return text.ToString(CultureInfo.InvariantCulture);
    }
}
