/*
 * Holds fixed English, Spanish and French string tables and returns the entry for the current
 * language through a single persistent instance reached by Instance. Awake keeps the first
 * instance and destroys later copies. It fills the tables through Initialize before publishing the
 * instance, so other scripts get null from Instance until that Awake has run. The language comes
 * from the stored preference or, on first run, from the device language, and every change is
 * written back to PlayerPrefs. The TranslateTextElement overloads find a UI Text and set it from
 * GetText.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the game text translation
/// </summary>
public class I18NManager : MonoBehaviour
{
    /// <summary>
    /// Singleton instance for the I18NManager class
    /// </summary>
    private static I18NManager instance = null;
    /// <summary>
    /// Null until the first I18NManager's Awake has run, so reading it from another script's Awake
    /// can give null.
    /// </summary>
    public static I18NManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// One table per supported language, all keyed by the same identifiers. Initialize is the only
    /// place that fills them.
    /// </summary>
    Dictionary<string /*key*/, string /*value*/> englishDictionary;
    Dictionary<string /*key*/, string /*value*/> spanishDictionary;
    Dictionary<string /*key*/, string /*value*/> frenchDictionary;

    private SystemLanguage currentLanguage = SystemLanguage.English;
    /// <summary>
    /// The setter writes the value to PlayerPrefs under CurrentLanguage but does not call
    /// PlayerPrefs.Save. The choice reaches disk when some caller saves or when Unity writes
    /// preferences on quit.
    /// </summary>
    public SystemLanguage CurrentLanguage
    {
        get { return currentLanguage; }
        set
        {
            currentLanguage = value;
            PlayerPrefs.SetInt(@"CurrentLanguage", (int)value);
        }
    }

    private void Awake()
    {
        // A later copy, for example from reloading a scene that contains this object, destroys its
        // whole GameObject and skips initialization. The surviving instance and its language stay
        // unchanged.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            // The tables are filled before instance is set, so Instance never returns a manager
            // whose dictionaries are still null.
            this.Initialize();
            instance = this;
            // DontDestroyOnLoad keeps the manager and its language across scene loads.
            DontDestroyOnLoad(this.gameObject);
        }
    }

    /// <summary>
    /// Initializes the values for the I18NManager
    /// </summary>
    private void Initialize()
    {
        // The default int.MinValue marks a first run on which no language has been stored.
        int lang = PlayerPrefs.GetInt(@"CurrentLanguage", int.MinValue);

        if (lang == int.MinValue)
        {
            // Only Spanish and French device languages are recognised, and any other device
            // language becomes English. Assigning through CurrentLanguage also stores the result,
            // so later launches read the stored value instead.
            if (Application.systemLanguage == SystemLanguage.Spanish)
            {
                CurrentLanguage = SystemLanguage.Spanish;
            }
            else if (Application.systemLanguage == SystemLanguage.French)
            {
                CurrentLanguage = SystemLanguage.French;
            }
            else
            {
                CurrentLanguage = SystemLanguage.English;
            }
        }
        else
        {
            // Any stored integer is cast back as it is. A language outside the three tables is
            // served the English table by GetText.
            CurrentLanguage = (SystemLanguage)lang;
        }

        // Dictionary.Add throws on a duplicate key, so each key may appear only once per table. A
        // key added to only some tables gives an empty string in the other languages, because
        // GetText does not fall back to English.
        englishDictionary = new Dictionary<string, string>();
        spanishDictionary = new Dictionary<string, string>();
        frenchDictionary = new Dictionary<string, string>();

        englishDictionary.Add(@"SaveButton", @"Save");
        spanishDictionary.Add(@"SaveButton", @"Guardar");
        frenchDictionary.Add(@"SaveButton", @"Sauver");

        englishDictionary.Add(@"CancelButton", @"Cancel");
        spanishDictionary.Add(@"CancelButton", @"Cancelar");
        frenchDictionary.Add(@"CancelButton", @"Annuler");

        englishDictionary.Add(@"CloseButton", @"Close");
        spanishDictionary.Add(@"CloseButton", @"Cerrar");
        frenchDictionary.Add(@"CloseButton", @"Fermer");

        englishDictionary.Add(@"YesButton", @"Yes");
        spanishDictionary.Add(@"YesButton", @"Sí");
        frenchDictionary.Add(@"YesButton", @"Oui");

        englishDictionary.Add(@"NoButton", @"No");
        spanishDictionary.Add(@"NoButton", @"No");
        frenchDictionary.Add(@"NoButton", @"Non");

        englishDictionary.Add(@"MainMenuButton", @"Main Menu");
        spanishDictionary.Add(@"MainMenuButton", @"Inicio");
        frenchDictionary.Add(@"MainMenuButton", @"Accueil");

        englishDictionary.Add(@"RestartButton", @"Restart");
        spanishDictionary.Add(@"RestartButton", @"Reiniciar");
        frenchDictionary.Add(@"RestartButton", @"Redémarrer");

        englishDictionary.Add(@"GameModeClassicButton", @"Classic Mode");
        spanishDictionary.Add(@"GameModeClassicButton", @"Modo Clásico");
        frenchDictionary.Add(@"GameModeClassicButton", @"Mode Classique");

        englishDictionary.Add(@"GameModeSurvivalButton", @"Survival Mode");
        spanishDictionary.Add(@"GameModeSurvivalButton", @"Modo Supervivencia");
        frenchDictionary.Add(@"GameModeSurvivalButton", @"Mode Survie");

        englishDictionary.Add(@"GameModeClassic", @"Classic");
        spanishDictionary.Add(@"GameModeClassic", @"Clásico");
        frenchDictionary.Add(@"GameModeClassic", @"Classique");

        englishDictionary.Add(@"GameModeSurvival", @"Survival");
        spanishDictionary.Add(@"GameModeSurvival", @"Supervivencia");
        frenchDictionary.Add(@"GameModeSurvival", @"Survie");

        englishDictionary.Add(@"ExitGameTitle", @"Exit Game");
        spanishDictionary.Add(@"ExitGameTitle", @"Salir del Juego");
        frenchDictionary.Add(@"ExitGameTitle", @"Quitter le Jeu");

        englishDictionary.Add(@"ExitGameText", @"Are you sure you want to quit the game?");
        spanishDictionary.Add(@"ExitGameText", @"¿Seguro que deseas salir del juego?");
        frenchDictionary.Add(@"ExitGameText", @"Voulez-vous quitter le jeu?");

        englishDictionary.Add(@"LoadingTitle", @"Loading Game...");
        spanishDictionary.Add(@"LoadingTitle", @"Cargando Juego...");
        frenchDictionary.Add(@"LoadingTitle", @"Chargement du Jeu...");

        englishDictionary.Add(@"LoadingText", @"Loading game. Please wait...");
        spanishDictionary.Add(@"LoadingText", @"Cargando el juego. Por favor espere...");
        frenchDictionary.Add(@"LoadingText", @"Chargement du jeu. Veuillez patienter...");

        englishDictionary.Add(@"SettingsTitle", @"Settings");
        spanishDictionary.Add(@"SettingsTitle", @"Configuración");
        frenchDictionary.Add(@"SettingsTitle", @"Paramètres");

        englishDictionary.Add(@"SettingsLanguage", @"Language:");
        spanishDictionary.Add(@"SettingsLanguage", @"Idioma:");
        frenchDictionary.Add(@"SettingsLanguage", @"Langue:");

        englishDictionary.Add(@"SettingsMode", @"Mode:");
        spanishDictionary.Add(@"SettingsMode", @"Modo:");
        frenchDictionary.Add(@"SettingsMode", @"Mode:");

        englishDictionary.Add(@"SettingsLanguageEnglish", @"English");
        spanishDictionary.Add(@"SettingsLanguageEnglish", @"Inglés");
        frenchDictionary.Add(@"SettingsLanguageEnglish", @"Anglais");

        englishDictionary.Add(@"SettingsLanguageSpanish", @"Spanish");
        spanishDictionary.Add(@"SettingsLanguageSpanish", @"Español");
        frenchDictionary.Add(@"SettingsLanguageSpanish", @"Espagnol");

        englishDictionary.Add(@"SettingsLanguageFrench", @"French");
        spanishDictionary.Add(@"SettingsLanguageFrench", @"Francés");
        frenchDictionary.Add(@"SettingsLanguageFrench", @"Français");

        englishDictionary.Add(@"SettingsLevel", @"Level:");
        spanishDictionary.Add(@"SettingsLevel", @"Nivel:");
        frenchDictionary.Add(@"SettingsLevel", @"Niveau:");

        englishDictionary.Add(@"SettingsLevelEasy", @"Easy");
        spanishDictionary.Add(@"SettingsLevelEasy", @"Fácil");
        frenchDictionary.Add(@"SettingsLevelEasy", @"Facile");

        englishDictionary.Add(@"SettingsLevelNormal", @"Normal");
        spanishDictionary.Add(@"SettingsLevelNormal", @"Normal");
        frenchDictionary.Add(@"SettingsLevelNormal", @"Normal");

        englishDictionary.Add(@"SettingsLevelHard", @"Hard");
        spanishDictionary.Add(@"SettingsLevelHard", @"Difícil");
        frenchDictionary.Add(@"SettingsLevelHard", @"Difficile");

        englishDictionary.Add(@"SettingsMusic", @"Music:");
        spanishDictionary.Add(@"SettingsMusic", @"Música:");
        frenchDictionary.Add(@"SettingsMusic", @"Musique:");

        englishDictionary.Add(@"SettingsSoundEffects", @"Sound Effects:");
        spanishDictionary.Add(@"SettingsSoundEffects", @"Sonidos:");
        frenchDictionary.Add(@"SettingsSoundEffects", @"Effets sonores:");

        englishDictionary.Add(@"HighscoresTitle", @"Highscores");
        spanishDictionary.Add(@"HighscoresTitle", @"Mejores Puntuaciones");
        frenchDictionary.Add(@"HighscoresTitle", @"Meilleurs Scores");

        englishDictionary.Add(@"GameOverTitle", @"Game Over");
        spanishDictionary.Add(@"GameOverTitle", @"Juego Terminado");
        frenchDictionary.Add(@"GameOverTitle", @"Partie Terminée");

        englishDictionary.Add(@"GameOverMessage", @"No more movements available.");
        spanishDictionary.Add(@"GameOverMessage", @"No hay más movimientos posibles.");
        frenchDictionary.Add(@"GameOverMessage", @"Pas plus de mouvements disponibles.");

        englishDictionary.Add(@"GameOverScore", @"Score:");
        spanishDictionary.Add(@"GameOverScore", @"Puntos:");
        frenchDictionary.Add(@"GameOverScore", @"Score:");

        englishDictionary.Add(@"GameOverRecord", @"Record:");
        spanishDictionary.Add(@"GameOverRecord", @"Récord:");
        frenchDictionary.Add(@"GameOverRecord", @"Record:");

        englishDictionary.Add(@"GameOverNewRecord", @"New Record!");
        spanishDictionary.Add(@"GameOverNewRecord", @"¡Nuevo Récord!");
        frenchDictionary.Add(@"GameOverNewRecord", @"Nouveau Record !");
    }

    /// <summary>
    /// Returns the text that matches the key
    /// </summary>
    /// <param name="key">Key text</param>
    /// <returns>Returns the text that matches the key for the current language</returns>
    public string GetText(string key)
    {
        // English is used for every language other than Spanish and French, including any
        // unexpected stored value.
        Dictionary<string, string> selectedLanguageDictionary = englishDictionary;

        switch (CurrentLanguage)
        {
            case SystemLanguage.Spanish:
                selectedLanguageDictionary = spanishDictionary;
                break;
            case SystemLanguage.French:
                selectedLanguageDictionary = frenchDictionary;
                break;
        }

        // Check if the key exists, and return the value
        if (selectedLanguageDictionary.ContainsKey(key))
        {
            return selectedLanguageDictionary[key];
        }

        // An unknown key gives an empty string rather than an exception or the English text, so a
        // mistyped key shows up as a blank label. A null key throws inside ContainsKey.
        return string.Empty;
    }

    /// <summary>
    /// Translate a text element
    /// </summary>
    /// <param name="elementPath">Path of the text element</param>
    /// <param name="translateKey">Translation key</param>
    public void TranslateTextElement(string elementPath, string translateKey, GameObject parent = null)
    {
        // With a parent, elementPath is resolved below that parent, for example Table/Header/Text
        // under a panel. If the path matches nothing, FindChild returns null and the GetComponent
        // call throws.
        if (parent != null)
        {
            parent.transform.FindChild(elementPath).GetComponent<Text>().text = this.GetText(translateKey);
        }
        else
        {
            // Without a parent, the path is resolved from this manager's transform. A path that
            // starts with a slash, as the main menu passes, is searched from the scene root
            // instead.
            this.transform.Find(elementPath).GetComponent<Text>().text = this.GetText(translateKey);
        }
    }

    /// <summary>
    /// Overload for callers that already hold the Text component, so no path lookup is done.
    /// </summary>
    public void TranslateTextElement(Text text, string translateKey)
    {
        text.text = this.GetText(translateKey);
    }
}
