/*
 * Keeps the chosen mode, level and audio switches and the best score for each mode and level, with
 * one object for the whole run. The first copy's Awake reads every value from PlayerPrefs with its
 * default and marks the object to survive scene loads. Later copies destroy themselves. Each
 * setter updates its field and writes the same key to PlayerPrefs. PlayerPrefs holds the value in
 * memory until Save writes the file, which Application.Quit does.
 */
using UnityEngine;

/// <summary>
/// Manages the game settings and records, kept in PlayerPrefs
/// </summary>
public class SettingsManager : MonoBehaviour
{
    /// <summary>
    /// Singleton instance for the SettingsManager class
    /// </summary>
    private static SettingsManager instance = null;
    /// <summary>
    /// This stays null until the first copy has run Awake, and a destroyed duplicate never replaces
    /// it.
    /// </summary>
    public static SettingsManager Instance
    {
        get { return instance; }
    }

    // Survival mode refills the emptied columns; classic mode does not.
    private bool isSurvival = false;
    public bool IsSurvival
    {
        get { return isSurvival; }
        set
        {
            isSurvival = value;
            // Booleans are stored as 1 or 0. Initialize reads 1 as true and any other stored value
            // as false.
            PlayerPrefs.SetInt(@"IsSurvival", value ? 1 : 0);
        }
    }

    // Level 1 to 3: the number of bubble colours grows with it.
    private int currentLevel = 1;
    public int CurrentLevel
    {
        get { return currentLevel; }
        set
        {
            currentLevel = value;
            PlayerPrefs.SetInt(@"CurrentLevel", value);
        }
    }

    private bool musicEnabled = true;
    public bool MusicEnabled
    {
        get { return musicEnabled; }
        set
        {
            musicEnabled = value;
            PlayerPrefs.SetInt(@"MusicEnabled", value ? 1 : 0);
        }
    }

    private bool soundEffectsEnabled = true;
    public bool SoundEffectsEnabled
    {
        get { return soundEffectsEnabled; }
        set
        {
            soundEffectsEnabled = value;
            PlayerPrefs.SetInt(@"SoundEffectsEnabled", value ? 1 : 0);
        }
    }

    /// <summary>
    /// There are six records, one per mode and level, each stored under a key equal to its property
    /// name. A record reads 0 until one has been stored.
    /// </summary>
    private int recordNormalLevel1 = 0;
    public int RecordNormalLevel1
    {
        get { return recordNormalLevel1; }
        set
        {
            recordNormalLevel1 = value;
            PlayerPrefs.SetInt(@"RecordNormalLevel1", value);
        }
    }

    private int recordNormalLevel2 = 0;
    public int RecordNormalLevel2
    {
        get { return recordNormalLevel2; }
        set
        {
            recordNormalLevel2 = value;
            PlayerPrefs.SetInt(@"RecordNormalLevel2", value);
        }
    }

    private int recordNormalLevel3 = 0;
    public int RecordNormalLevel3
    {
        get { return recordNormalLevel3; }
        set
        {
            recordNormalLevel3 = value;
            PlayerPrefs.SetInt(@"RecordNormalLevel3", value);
        }
    }

    private int recordSurvivalLevel1 = 0;
    public int RecordSurvivalLevel1
    {
        get { return recordSurvivalLevel1; }
        set
        {
            recordSurvivalLevel1 = value;
            PlayerPrefs.SetInt(@"RecordSurvivalLevel1", value);
        }
    }

    private int recordSurvivalLevel2 = 0;
    public int RecordSurvivalLevel2
    {
        get { return recordSurvivalLevel2; }
        set
        {
            recordSurvivalLevel2 = value;
            PlayerPrefs.SetInt(@"RecordSurvivalLevel2", value);
        }
    }

    private int recordSurvivalLevel3 = 0;
    public int RecordSurvivalLevel3
    {
        get { return recordSurvivalLevel3; }
        set
        {
            recordSurvivalLevel3 = value;
            PlayerPrefs.SetInt(@"RecordSurvivalLevel3", value);
        }
    }

    private void Awake()
    {
        // Only one manager survives scene loads; a later copy destroys its whole GameObject.
        if (instance != null && instance != this)
        {
            // The return skips Initialize, so a duplicate never reads PlayerPrefs.
            Destroy(this.gameObject);
            return;
        }
        else
        {
            // Values are loaded before instance is set, so nothing reaches the manager through
            // Instance before its fields hold the stored values.
            this.Initialize();
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }

    /// <summary>
    /// Reads the stored values; the callers call PlayerPrefs.Save themselves
    /// </summary>
    private void Initialize()
    {
        // The defaults give classic mode, level 1, music and sound effects on, and zero records,
        // as on a first run with no saved file.
        isSurvival = PlayerPrefs.GetInt(@"IsSurvival", 0) == 1;
        currentLevel = PlayerPrefs.GetInt(@"CurrentLevel", 1);
        musicEnabled = PlayerPrefs.GetInt(@"MusicEnabled", 1) == 1;
        soundEffectsEnabled = PlayerPrefs.GetInt(@"SoundEffectsEnabled", 1) == 1;
        recordNormalLevel1 = PlayerPrefs.GetInt(@"RecordNormalLevel1", 0);
        recordNormalLevel2 = PlayerPrefs.GetInt(@"RecordNormalLevel2", 0);
        recordNormalLevel3 = PlayerPrefs.GetInt(@"RecordNormalLevel3", 0);
        recordSurvivalLevel1 = PlayerPrefs.GetInt(@"RecordSurvivalLevel1", 0);
        recordSurvivalLevel2 = PlayerPrefs.GetInt(@"RecordSurvivalLevel2", 0);
        recordSurvivalLevel3 = PlayerPrefs.GetInt(@"RecordSurvivalLevel3", 0);
    }
}
