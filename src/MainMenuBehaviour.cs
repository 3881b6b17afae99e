/*
 * Runs the main menu scene. It finds the settings, scores, exit and loading panels, translates
 * their labels, and opens one panel at a time in response to buttons and the Escape and Menu keys.
 * Settings edits stay in the combo boxes and toggles until SaveSettings copies them to I18NManager
 * and SettingsManager and flushes PlayerPrefs. Reopening the panel reloads the stored values.
 * Starting a game shows the loading panel for one frame, stores the chosen mode and loads scene 1,
 * and background music follows the music setting at start and after each save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Manages the main menu
/// </summary>
public class MainMenuBehaviour : MonoBehaviour
{
    GameObject settingsPanel;
    GameObject scoresPanel;
    GameObject exitPanel;
    GameObject loadingPanel;

    LevelComboBox cbSettingsLevel;
    LanguageComboBox cbSettingsLanguage;
    Toggle tglSettingsMusic;
    Toggle tglSettingsEffects;

    AudioSource backgroundMusic;

    Text txtScoreNormalEasy, txtScoreNormalMedium, txtScoreNormalHard;
    Text txtScoreSurvivalEasy, txtScoreSurvivalMedium, txtScoreSurvivalHard;

    I18NManager i18n;
    SettingsManager settings;

    // Use this for initialization
    void Start()
    {
        // Both singletons must already exist, because InitializeGUI uses them to translate labels
        // and fill the combo boxes.
        i18n = I18NManager.Instance;
        settings = SettingsManager.Instance;

        this.InitializeGUI();

        // The leading slash makes Find search from the scene root, so BackgroundMusic must be a
        // root object.
        backgroundMusic = this.transform.Find(@"/BackgroundMusic").gameObject.GetComponent<AudioSource>();

        // The isPlaying check keeps music that is already playing from being restarted.
        if (settings.MusicEnabled && !backgroundMusic.isPlaying)
        {
            backgroundMusic.Play();
        }
    }

    void Awake()
    {
        // Awake runs before Start, so the banner is requested as soon as the scene loads. An
        // existing banner is shown again; otherwise one is loaded. Nothing happens when the ad
        // manager instance is absent.
        if (AdmobManager.Instance != null)
        {
            if (AdmobManager.Instance.BannerView != null)
            {
                AdmobManager.Instance.BannerView.Show();
            }
            else
            {
                AdmobManager.Instance.LoadBanner();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Escape closes the first open panel in the order settings, exit, scores. If no panel is
        // open, it opens the exit prompt.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (settingsPanel.activeInHierarchy)
            {
                this.ShowSettingsPanel(false);
            }
            else if (exitPanel.activeInHierarchy)
            {
                this.ShowExitPanel(false);
            }
            else if (scoresPanel.activeInHierarchy)
            {
                this.ShowScoresPanel(false);
            }
            else
            {
                this.ShowExitPanel(true);
            }
        }
        else if (Input.GetKeyDown(KeyCode.Menu))
        {
            // Menu closes the settings panel if it is open; otherwise it closes the other panels
            // and opens settings.
            if (settingsPanel.activeInHierarchy)
            {
                this.ShowSettingsPanel(false);
            }
            else
            {
                this.ShowScoresPanel(false);
                this.ShowExitPanel(false);
                this.ShowSettingsPanel(true);
            }
        }
    }

    /// <summary>
    /// Each panel must be found before the controls inside it are looked up. HideAllPanels runs
    /// last, so the menu opens with no panel showing.
    /// </summary>
    private void InitializeGUI()
    {
        exitPanel = this.transform.Find(@"/Canvas/ExitPanel").gameObject;
        loadingPanel = this.transform.Find(@"/Canvas/LoadingPanel").gameObject;
        settingsPanel = this.transform.Find(@"/Canvas/SettingsPanel").gameObject;
        scoresPanel = this.transform.Find(@"/Canvas/ScoresPanel").gameObject;

        // Settings
        cbSettingsLevel = settingsPanel.transform.FindChild(@"Table/Content/combo_box_level/ComboBox").gameObject.GetComponent<LevelComboBox>();
        cbSettingsLanguage = settingsPanel.transform.FindChild(@"Table/Content/combo_box_language/ComboBox").gameObject.GetComponent<LanguageComboBox>();
        tglSettingsMusic = settingsPanel.transform.FindChild(@"Table/Content/tgl_music").gameObject.GetComponent<Toggle>();
        tglSettingsEffects = settingsPanel.transform.FindChild(@"Table/Content/tgl_sound_effects").gameObject.GetComponent<Toggle>();

        // Scores
        txtScoreNormalEasy = scoresPanel.transform.FindChild(@"Table/Content/txt_normal_easy").GetComponent<Text>();
        txtScoreNormalMedium = scoresPanel.transform.FindChild(@"Table/Content/txt_normal_medium").GetComponent<Text>();
        txtScoreNormalHard = scoresPanel.transform.FindChild(@"Table/Content/txt_normal_hard").GetComponent<Text>();
        txtScoreSurvivalEasy = scoresPanel.transform.FindChild(@"Table/Content/txt_survival_easy").GetComponent<Text>();
        txtScoreSurvivalMedium = scoresPanel.transform.FindChild(@"Table/Content/txt_survival_medium").GetComponent<Text>();
        txtScoreSurvivalHard = scoresPanel.transform.FindChild(@"Table/Content/txt_survival_hard").GetComponent<Text>();

        this.InitializeLanguageStrings();
        this.HideAllPanels();
    }

    /// <summary>
    /// Called once from InitializeGUI and again by SaveSettings when the language changes, so every
    /// step here must give the same result when repeated.
    /// </summary>
    private void InitializeLanguageStrings()
    {
        // Main Menu
        i18n.TranslateTextElement(@"/Canvas/PlayButtons/btn_play_classic/Text", @"GameModeClassicButton");
        i18n.TranslateTextElement(@"/Canvas/PlayButtons/btn_play_survival/Text", @"GameModeSurvivalButton");

        // Settings
        i18n.TranslateTextElement(@"Table/Header/Text", @"SettingsTitle", settingsPanel);
        i18n.TranslateTextElement(@"Table/Content/txt_language_text", @"SettingsLanguage", settingsPanel);
        i18n.TranslateTextElement(@"Table/Content/txt_level_text", @"SettingsLevel", settingsPanel);
        i18n.TranslateTextElement(@"Table/Content/txt_music_text", @"SettingsMusic", settingsPanel);
        i18n.TranslateTextElement(@"Table/Content/txt_sound_text", @"SettingsSoundEffects", settingsPanel);
        i18n.TranslateTextElement(@"Table/Footer/btn_save/Text", @"SaveButton", settingsPanel);
        i18n.TranslateTextElement(@"Table/Footer/btn_cancel/Text", @"CancelButton", settingsPanel);

        // Comboboxes
        cbSettingsLanguage.Selected = i18n.CurrentLanguage;
        // Setting Selected just above redraws the combo box's button in the new language. The item
        // labels are translated here by path inside the combo box.
        i18n.TranslateTextElement(@"ItemsPanel/ScrollRect/VerticalLayout/Item1/Text", @"SettingsLanguageEnglish", cbSettingsLanguage.gameObject);
        i18n.TranslateTextElement(@"ItemsPanel/ScrollRect/VerticalLayout/Item2/Text", @"SettingsLanguageSpanish", cbSettingsLanguage.gameObject);
        i18n.TranslateTextElement(@"ItemsPanel/ScrollRect/VerticalLayout/Item3/Text", @"SettingsLanguageFrench", cbSettingsLanguage.gameObject);
        
        // Comboboxes
        cbSettingsLevel.Level = cbSettingsLevel.Level;
        // Assigning Level to itself just above only reruns its setter, which retranslates the
        // shown level name without changing the value.
        i18n.TranslateTextElement(@"ItemsPanel/ScrollRect/VerticalLayout/Item1/Text", @"SettingsLevelEasy", cbSettingsLevel.gameObject);
        i18n.TranslateTextElement(@"ItemsPanel/ScrollRect/VerticalLayout/Item2/Text", @"SettingsLevelNormal", cbSettingsLevel.gameObject);
        i18n.TranslateTextElement(@"ItemsPanel/ScrollRect/VerticalLayout/Item3/Text", @"SettingsLevelHard", cbSettingsLevel.gameObject);

        // Exit Panel
        i18n.TranslateTextElement(@"Table/Header/Text", @"ExitGameTitle", exitPanel);
        i18n.TranslateTextElement(@"Table/Content/Text", @"ExitGameText", exitPanel);
        i18n.TranslateTextElement(@"Table/Footer/btn_yes/Text", @"YesButton", exitPanel);
        i18n.TranslateTextElement(@"Table/Footer/btn_no/Text", @"NoButton", exitPanel);

        // Loading Panel
        i18n.TranslateTextElement(@"Table/Header/Text", @"LoadingTitle", loadingPanel);
        i18n.TranslateTextElement(@"Table/Content/Text", @"LoadingText", loadingPanel);

        // Scores
        i18n.TranslateTextElement(@"Table/Header/Text", @"HighscoresTitle", scoresPanel);
        // The score table's mode headings reuse the button keys with a colon appended, for example
        // Classic Mode: in English.
        scoresPanel.transform.FindChild(@"Table/Content/txt_normal_mode").GetComponent<Text>().text = i18n.GetText(@"GameModeClassicButton") + ":";
        scoresPanel.transform.FindChild(@"Table/Content/txt_survival_mode").GetComponent<Text>().text = i18n.GetText(@"GameModeSurvivalButton") + ":";
        i18n.TranslateTextElement(@"Table/Footer/btn_close/Text", @"CloseButton", scoresPanel);
    }

    IEnumerator StartGame(bool isSurvival)
    {
        this.HideAllPanels();
        loadingPanel.SetActive(true);

        // Waiting one frame lets the loading panel be drawn before the scene change begins.
        yield return null;

        // The chosen mode is stored and preferences are written to disk before build index 1
        // replaces this scene.
        settings.IsSurvival = isSurvival;
        PlayerPrefs.Save();
        SceneManager.LoadScene(1);
    }

    private void HideAllPanels()
    {
        exitPanel.SetActive(false);
        loadingPanel.SetActive(false);
        settingsPanel.SetActive(false);
        scoresPanel.SetActive(false);
    }

    public void LoadGame(bool isSurvival)
    {
        // The coroutine is started by name, so StartGame must keep that name and its single
        // parameter for this call to find it.
        StartCoroutine(@"StartGame", isSurvival);
    }

    /// <summary>
    /// Opening hides the other panels and reloads the controls from the stored settings, which
    /// discards unsaved edits from an earlier visit. Closing only deactivates this panel.
    /// </summary>
    public void ShowSettingsPanel(bool show)
    {
        if (show)
        {
            this.HideAllPanels();
            
            cbSettingsLanguage.Selected = i18n.CurrentLanguage;
            cbSettingsLevel.Level = settings.CurrentLevel;
            tglSettingsMusic.isOn = settings.MusicEnabled;
            tglSettingsEffects.isOn = settings.SoundEffectsEnabled;
        }

        settingsPanel.SetActive(show);
    }

    public void SaveSettings()
    {
        // Labels are retranslated only when the language actually changes.
        if (i18n.CurrentLanguage != cbSettingsLanguage.Selected)
        {
            i18n.CurrentLanguage = cbSettingsLanguage.Selected;
            this.InitializeLanguageStrings();
        }

        settings.CurrentLevel = cbSettingsLevel.Level;
        settings.MusicEnabled = tglSettingsMusic.isOn;
        settings.SoundEffectsEnabled = tglSettingsEffects.isOn;

        // Writes PlayerPrefs to disk, including the language stored by the CurrentLanguage setter.
        PlayerPrefs.Save();

        // Music follows the saved toggle at once: it starts when enabled and not playing, and
        // stops when disabled and playing. The effects toggle only changes the stored setting
        // here.
        if (tglSettingsMusic.isOn)
        {
            if (!backgroundMusic.isPlaying)
            {
                backgroundMusic.Play();
            }
        }
        else
        {
            if (backgroundMusic.isPlaying)
            {
                backgroundMusic.Stop();
            }
        }
        
        settingsPanel.SetActive(false);
    }

    /// <summary>
    /// Each score line pairs a translated level name with its stored record, for example Easy: 120
    /// when RecordNormalLevel1 is 120. Records are read again on every opening.
    /// </summary>
    public void ShowScoresPanel(bool show)
    {
        if (show)
        {
            this.HideAllPanels();

            txtScoreNormalEasy.text = string.Format(@"{0}: {1}", i18n.GetText(@"SettingsLevelEasy"), settings.RecordNormalLevel1);
            txtScoreNormalMedium.text = string.Format(@"{0}: {1}", i18n.GetText(@"SettingsLevelNormal"), settings.RecordNormalLevel2);
            txtScoreNormalHard.text = string.Format(@"{0}: {1}", i18n.GetText(@"SettingsLevelHard"), settings.RecordNormalLevel3);
            txtScoreSurvivalEasy.text = string.Format(@"{0}: {1}", i18n.GetText(@"SettingsLevelEasy"), settings.RecordSurvivalLevel1);
            txtScoreSurvivalMedium.text = string.Format(@"{0}: {1}", i18n.GetText(@"SettingsLevelNormal"), settings.RecordSurvivalLevel2);
            txtScoreSurvivalHard.text = string.Format(@"{0}: {1}", i18n.GetText(@"SettingsLevelHard"), settings.RecordSurvivalLevel3);
        }

        scoresPanel.SetActive(show);
    }

    /// <summary>
    /// Closing only hides the exit panel, while opening hides the others first so that one panel
    /// shows at a time.
    /// </summary>
    public void ShowExitPanel(bool show)
    {
        if (show)
        {
            this.HideAllPanels();
        }

        exitPanel.SetActive(show);
    }

    public void ExitOnClick()
    {
        // Application.Quit has no effect when running in the editor.
        Application.Quit();
    }
}
