/*
 * Builds the two scenes as builders that EngineHost calls on a scene load: MainMenu for index 0
 * and Game for index 1. Each builder creates root objects and adds components in a set order. The
 * order matters because AddComponent wakes a behaviour at once, so its Awake sees only objects
 * made before it. Start runs in a later frame, once the whole scene exists. The Add helpers find
 * or create objects along slash-separated paths, so paths that share a prefix share their objects.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the two scenes as the engine would load them: only the objects that the scripts look
/// up, under the names they use, with the components they take from them
/// </summary>
public static class Scenes
{
    /// <summary>
    /// This has to run before scene 0 is loaded, as Program.Start does.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene(0, MainMenu);
        EngineHost.RegisterScene(1, Game);
    }

    static void MainMenu()
    {
        // The managers come first so that their Awake runs before the menu's behaviours exist.
        // When the menu is loaded again, a new SettingsManager or AdmobManager finds the kept one
        // and destroys itself in Awake.
        new GameObject("I18NManager").AddComponent<I18NManager>();
        new GameObject("SettingsManager").AddComponent<SettingsManager>();
        new GameObject("AdmobManager").AddComponent<AdmobManager>();
        GameObject music = new GameObject("BackgroundMusic");
        // Show looks up this AudioSource to report whether the music plays, and the clip's name is
        // what the sounds line lists.
        music.AddComponent<AudioSource>().clip = new AudioClip { name = "music" };
        music.AddComponent<BackgroundMusic>();
        // The menu comes before its canvas, as the game does, so only the combo boxes' execution
        // order starts them first.
        new GameObject("MainMenu").AddComponent<MainMenuBehaviour>();

        Transform canvas = new GameObject("Canvas").transform;
        Add<Text>(canvas, "PlayButtons/btn_play_classic/Text", "PlayButtons/btn_play_survival/Text");
        Transform settings = Add(canvas, "SettingsPanel");
        Add<Text>(settings, "Table/Header/Text", "Table/Content/txt_language_text", "Table/Content/txt_level_text",
            "Table/Content/txt_music_text", "Table/Content/txt_sound_text", "Table/Footer/btn_save/Text", "Table/Footer/btn_cancel/Text");
        LevelComboBox level = ComboBox<LevelComboBox>(settings, "combo_box_level", 3, true);
        LanguageComboBox language = ComboBox<LanguageComboBox>(settings, "combo_box_language", 3, true);
        // Each combo box's HideObjects holds the other box's item panel.
        level.HideObjects = new List<GameObject> { ItemsPanel(language) };
        language.HideObjects = new List<GameObject> { ItemsPanel(level) };
        Add<Toggle>(settings, "Table/Content/tgl_music", "Table/Content/tgl_sound_effects");
        Add<Text>(canvas, "ExitPanel/Table/Header/Text", "ExitPanel/Table/Content/Text", "ExitPanel/Table/Footer/btn_yes/Text", "ExitPanel/Table/Footer/btn_no/Text");
        Add<Text>(canvas, "LoadingPanel/Table/Header/Text", "LoadingPanel/Table/Content/Text");
        Transform scores = Add(canvas, "ScoresPanel/Table");
        Add<Text>(scores, "Header/Text", "Content/txt_normal_mode", "Content/txt_normal_easy", "Content/txt_normal_medium", "Content/txt_normal_hard",
            "Content/txt_survival_mode", "Content/txt_survival_easy", "Content/txt_survival_medium", "Content/txt_survival_hard", "Footer/btn_close/Text");
    }

    static void Game()
    {
        // The camera carries the MainCamera tag that Camera.main looks for. Program needs
        // Camera.main for taps and for the grid report.
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraBehaviour>();
        // The game behaviour is added before the canvas, so its Awake runs while the canvas does
        // not yet exist. Its Start runs in the next frame, after the whole scene is built.
        BubbleBreakerBehaviour game = new GameObject("Game").AddComponent<BubbleBreakerBehaviour>();

        Transform canvas = new GameObject("Canvas_Front").transform;
        Add<Text>(canvas, "Header/Score/txtScore", "Header/Record/txtRecord", "Header/txt_mode");
        Add<Image>(canvas, "Header/img_level");
        Transform gameOver = Add(canvas, "GameOverPanel/Table");
        Add<Text>(gameOver, "Header/Text", "Content/txt_message", "Content/txt_score_text", "Content/txt_score", "Content/txt_record_text",
            "Content/txt_record", "Footer/btn_main_menu/Text", "Footer/btn_reload/Text");
        Add<Text>(canvas, "ReloadingPanel/Table/Header/Text", "ReloadingPanel/Table/Content/Text");
        Transform settings = Add(canvas, "SettingsPanel");
        Add<Text>(settings, "Table/Header/Text", "Table/Content/txt_mode_text", "Table/Content/txt_level_text", "Table/Content/txt_music_text",
            "Table/Content/txt_sound_text", "Table/Footer/btn_save/Text", "Table/Footer/btn_cancel/Text", "Table/Footer/btn_main_menu/Text");
        ModeComboBox mode = ComboBox<ModeComboBox>(settings, "combo_box_mode", 2, false);
        LevelComboBox level = ComboBox<LevelComboBox>(settings, "combo_box_level", 3, true);
        mode.HideObjects = new List<GameObject> { ItemsPanel(level) };
        level.HideObjects = new List<GameObject> { ItemsPanel(mode) };
        Add<Toggle>(settings, "Table/Content/tgl_music", "Table/Content/tgl_sound_effects");
        Add<Text>(canvas, "ExitPanel/Table/Header/Text", "ExitPanel/Table/Content/Text", "ExitPanel/Table/Footer/btn_yes/Text", "ExitPanel/Table/Footer/btn_no/Text");

        Add<TextMesh>(new GameObject("PointsIndicator").transform, "txtPoints");
        new GameObject("SoundEffects").AddComponent<AudioSource>();

        // The bubble prefab stays out of the scene; the game clones it for every bubble.
        GameObject bubble = new GameObject("bubble", null, false);
        bubble.AddComponent<BoxCollider>();
        new GameObject("sphere", bubble.transform).AddComponent<Renderer>();
        // Show reads an active background child as a selected bubble, so the prefab starts
        // unselected.
        new GameObject("background", bubble.transform).SetActive(false);
        // The private BubbleGameObject field is set after the behaviour's Awake and before its
        // Start. Because the prefab is not in the scene, neither it nor its children are woken or
        // found by Find. Instantiate places each copy at the root as bubble(Clone) and wakes it.
        typeof(BubbleBreakerBehaviour).GetField("BubbleGameObject", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, bubble);
    }

    // A combo box with its list of items, closed, and its input field
    static T ComboBox<T>(Transform panel, string name, int items, bool image) where T : MonoBehaviour, new()
    {
        // For combo_box_level with 3 items this makes
        // ItemsPanel/ScrollRect/VerticalLayout/Item1/Text to Item3/Text under ComboBox, then
        // InputField/Text and InputField/Image.
        Transform box = Add(panel, "Table/Content/" + name + "/ComboBox");
        for (int i = 1; i <= items; i++)
        {
            Add<Text>(box, "ItemsPanel/ScrollRect/VerticalLayout/Item" + i + "/Text");
        }
        // The panel is made inactive before the behaviour is added, so the box's Awake sees it
        // closed.
        box.Find("ItemsPanel").gameObject.SetActive(false);
        Add<Text>(box, "InputField/Text");
        if (image)
        {
            Add<Image>(box, "InputField/Image");
        }
        // The behaviour is added last, so its Awake finds all the children in place.
        return box.gameObject.AddComponent<T>();
    }

    static GameObject ItemsPanel(Component comboBox)
    {
        // Transform.Find also matches inactive objects, so the closed panel is still found.
        return comboBox.transform.Find("ItemsPanel").gameObject;
    }

    // Finds or makes the objects along the path below parent
    static Transform Add(Transform parent, string path)
    {
        foreach (string part in path.Split('/'))
        {
            // An existing child of that name is reused, so ExitPanel/Table/Header/Text and then
            // ExitPanel/Table/Content/Text share ExitPanel and Table. The deepest object is
            // returned.
            parent = parent.Find(part) ?? new GameObject(part, parent).transform;
        }
        return parent;
    }

    static void Add<T>(Transform parent, params string[] paths) where T : Component, new()
    {
        foreach (string path in paths)
        {
            // The component goes on the last object of each path, such as Text on the Text leaf.
            Add(parent, path).gameObject.AddComponent<T>();
        }
    }
}
