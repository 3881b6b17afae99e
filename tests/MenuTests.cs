/*
 * Checks the main menu scene: its language taken from the system culture, the settings panel with
 * its language and level pickers and toggles, loading a game, the highscores table, the exit
 * prompt and the back and menu keys. Each test starts a fresh program with its own prefs file, so
 * settings saved in one test carry only into a Restart within that same test. Pickers are driven
 * by sending ShowPanel and OnSelect to their ComboBox objects, and toggles by the toggle command.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    const string Language = MenuSettings + "combo_box_language/ComboBox", Level = MenuSettings + "combo_box_level/ComboBox";

    [Fact]
    public void OpensInTheSystemLanguageWithTheStoredPickersAndNoPanel()
    {
        // The culture is saved and restored in finally, so a failing assert cannot leave later
        // tests running in French.
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            // Restart builds the menu again, so it reads the culture set just before.
            string shown = Restart();

            Assert.Contains("/Canvas/PlayButtons/btn_play_classic/Text: Mode Classique", shown);
            Assert.Equal("Français", Text(Language + "/InputField/Text"));
            string settings = Run("send " + Menu + " ShowSettingsPanel true");
            Assert.Contains(Language + "/InputField/Image: image lang_fr", settings);
            Assert.Contains(Level + "/InputField/Image: image easy_icon", settings);
            // German gives the English texts.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Assert.Contains("btn_play_classic/Text: Classic Mode", Restart());
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        foreach (string panel in new[] { "SettingsPanel", "ExitPanel", "LoadingPanel", "ScoresPanel" })
        {
            Assert.False(Shown("/Canvas/" + panel));
        }
        string menu = Program.Show();
        Assert.Contains("music: playing", menu);
        Assert.Contains("banner: shown", menu);
    }

    [Fact]
    public void PlayShowsTheLoadingPanelThenStartsTheGameInItsMode()
    {
        // Only one frame runs, so the loading panel is seen before the game scene comes up with
        // the next command.
        EngineHost.Frame(() => Program.Send(Menu, "LoadGame", "true"));
        Assert.True(Shown("/Canvas/LoadingPanel"));
        Assert.Equal("Loading Game...", Text("/Canvas/LoadingPanel/Table/Header/Text"));

        string shown = Run("screen 720 1280");
        Assert.Contains("/Canvas_Front/Header/txt_mode: Survival", shown);
        // Playing survival stores the mode in the prefs file.
        Assert.Contains("IsSurvival=1", File.ReadAllText(PlayerPrefs.FilePath));

        Run("send " + Game + " LoadScene 0", "send " + Menu + " LoadGame false");
        Assert.Contains("/Canvas_Front/Header/txt_mode: Classic", Program.Show());
    }

    [Fact]
    public void SettingsSaveAtOnceOrCancel()
    {
        // Fresh prefs give music and sound effects on and the easy level.
        string shown = Run("send " + Menu + " ShowSettingsPanel true");
        Assert.Contains(MenuSettings + "tgl_music: on", shown);
        Assert.Contains(MenuSettings + "tgl_sound_effects: on", shown);
        Assert.Contains(Level + "/InputField/Text: Easy", shown);

        // A list opens, hiding the other's, and an item sets the label and icon and closes it
        Run("send " + Language + " ShowPanel");
        Assert.True(Shown(Language + "/ItemsPanel"));
        Run("send " + Level + " ShowPanel");
        Assert.True(Shown(Level + "/ItemsPanel"));
        Assert.False(Shown(Language + "/ItemsPanel"));
        shown = Run("send " + Level + " OnSelect 3");
        Assert.False(Shown(Level + "/ItemsPanel"));
        Assert.Contains(Level + "/InputField/Text: Hard", shown);
        Assert.Contains(Level + "/InputField/Image: image hard_icon", shown);

        // Cancel drops the changes
        Run("send " + Language + " OnSelect 1", "toggle " + MenuSettings + "tgl_music", "send " + Menu + " ShowSettingsPanel false");
        shown = Run("send " + Menu + " ShowSettingsPanel true");
        Assert.Contains(Level + "/InputField/Text: Easy", shown);
        Assert.Contains(Language + "/InputField/Text: English", shown);
        Assert.Contains(MenuSettings + "tgl_music: on", shown);

        // Save stores them, stops the music and retranslates the menu
        Run("send " + Language + " OnSelect 1", "send " + Level + " OnSelect 2", "toggle " + MenuSettings + "tgl_music", "toggle " + MenuSettings + "tgl_sound_effects");
        // Language 1 is Spanish; saving closes the panel, stops the music and retranslates even
        // the hidden panels and the picker's list items.
        shown = Run("send " + Menu + " SaveSettings");
        Assert.False(Shown("/Canvas/SettingsPanel"));
        Assert.Contains("music: stopped", shown);
        Assert.Contains("btn_play_classic/Text: Modo Clásico", shown);
        Assert.Equal("Guardar", Text("/Canvas/SettingsPanel/Table/Footer/btn_save/Text"));
        Assert.Equal("Salir del Juego", Text("/Canvas/ExitPanel/Table/Header/Text"));
        Assert.Equal("Francés", Text(Language + "/ItemsPanel/ScrollRect/VerticalLayout/Item3/Text"));
        // Reopening the panel shows what was stored: level 2 as Normal, Spanish, and sound effects
        // off.
        shown = Run("send " + Menu + " ShowSettingsPanel true");
        Assert.Contains(Level + "/InputField/Text: Normal", shown);
        Assert.Contains(Language + "/InputField/Text: Español", shown);
        Assert.Contains(MenuSettings + "tgl_sound_effects: off", shown);

        // Switching the music on again and saving restarts it.
        Run("toggle " + MenuSettings + "tgl_music");
        Assert.Contains("music: playing", Run("send " + Menu + " SaveSettings"));
    }

    [Fact]
    public void HighscoresListTheSixRecordsInTheCurrentLanguage()
    {
        // An all-red classic easy board cleared in two taps scores 25440, stored as the classic
        // easy record before returning to the menu.
        Run("send " + Menu + " LoadGame false");
        Lay((column, row) => "red");
        Run("tap 0 0", "tap 0 0", "send " + Game + " LoadScene 0");

        // Only that one of the six records is nonzero, and the labels follow the current language.
        string shown = Run("send " + Menu + " ShowScoresPanel true");
        Assert.Contains("/Canvas/ScoresPanel/Table/Header/Text: Highscores", shown);
        Assert.Contains("Content/txt_normal_mode: Classic Mode:", shown);
        Assert.Contains("Content/txt_normal_easy: Easy: 25440", shown);
        Assert.Contains("Content/txt_normal_medium: Normal: 0", shown);
        Assert.Contains("Content/txt_survival_easy: Easy: 0", shown);
        Assert.Contains("Content/txt_survival_hard: Hard: 0", shown);
        Assert.Contains("/Canvas/ScoresPanel/Table/Footer/btn_close/Text: Close", shown);
        Run("send " + Menu + " ShowScoresPanel false");
        Assert.False(Shown("/Canvas/ScoresPanel"));
    }

    [Fact]
    public void ExitPromptClosesOnNoAndQuitsOnYes()
    {
        Assert.Contains("Are you sure you want to quit the game?", Run("send " + Menu + " ShowExitPanel true"));
        // Answering no hides the prompt and the host keeps running.
        Run("send " + Menu + " ShowExitPanel false");
        Assert.False(Shown("/Canvas/ExitPanel"));
        Assert.True(EngineHost.Running);

        // ExitOnClick stops the host, and the prefs file exists afterwards.
        Run("send " + Menu + " ShowExitPanel true", "send " + Menu + " ExitOnClick");
        Assert.False(EngineHost.Running);
        Assert.True(File.Exists(PlayerPrefs.FilePath));
    }

    [Fact]
    public void BackAndMenuKeysCloseThePanelsInTheirOrder()
    {
        Run("key escape");
        Assert.True(Shown("/Canvas/ExitPanel"));
        Run("key escape");
        Assert.False(Shown("/Canvas/ExitPanel"));

        Run("send " + Menu + " ShowScoresPanel true", "key escape");
        Assert.False(Shown("/Canvas/ScoresPanel"));

        // The menu key swaps the scores panel for the settings panel and a second press closes it;
        // escape also closes settings without opening the exit prompt.
        Run("send " + Menu + " ShowScoresPanel true", "key menu");
        Assert.True(Shown("/Canvas/SettingsPanel"));
        Assert.False(Shown("/Canvas/ScoresPanel"));
        Run("key menu");
        Assert.False(Shown("/Canvas/SettingsPanel"));
        Run("key menu", "key escape");
        Assert.False(Shown("/Canvas/SettingsPanel"));
        Assert.False(Shown("/Canvas/ExitPanel"));
    }

    [Fact]
    public void SavedSettingsComeBackAtTheNextStart()
    {
        // Language 2 is French and level 3 is hard; both toggles go off before saving.
        Run("send " + Menu + " ShowSettingsPanel true", "send " + Language + " OnSelect 2", "send " + Level + " OnSelect 3",
            "toggle " + MenuSettings + "tgl_music", "toggle " + MenuSettings + "tgl_sound_effects", "send " + Menu + " SaveSettings");

        // Restart reads the prefs file back, so the French menu, the stopped music and both
        // toggles off all return.
        string shown = Restart();
        Assert.Contains("btn_play_classic/Text: Mode Classique", shown);
        Assert.Contains("music: stopped", shown);
        shown = Run("send " + Menu + " ShowSettingsPanel true");
        Assert.Contains(Language + "/InputField/Text: Français", shown);
        Assert.Contains(Level + "/InputField/Text: Difficile", shown);
        Assert.Contains(MenuSettings + "tgl_music: off", shown);
        Assert.Contains(MenuSettings + "tgl_sound_effects: off", shown);
    }
}
