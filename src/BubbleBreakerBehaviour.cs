/*
 * Runs one scene of a tile-matching game on a 10 × 16 grid of bubble objects. A click raycasts to
 * a bubble and a flood fill highlights its connected same-color group. A second click on a group
 * of two or more destroys it, scores n × (n − 1), drops bubbles down and packs columns to the
 * right. Start caches the UI, loads materials and sounds, reads mode, level and record from the
 * settings singleton, and fills the grid; ReinitializeGame builds a new grid without reloading the
 * scene. bubblesArray, each bubble's "column_row" name and its position must agree, because clicks
 * and deletion read indices back from names and PaintBubbles rebuilds positions from indices.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class BubbleBreakerBehaviour : MonoBehaviour
{
    // Bubbles max width and height: constants defined to valid array sizes
    private const int BUBBLE_COLUMNS = 10;
    /* The max bubble number in a column. For insestance:
     * <-20, 20, 0->
     * The highest bubble has its position in y axis as 20.0.
     * The floor bubble has its position in y axis as  0.0. 
     * 20 - 0 = 20 (max distance from first bubble to the floor)
     * 0 + 1     = 1  (the floor bubble position)
     * 20 + 1   = 21  (max bubble count)
     * 16 rows is the bubble count that fits the screen
     */
    private const int BUBBLE_ROWS = 16;
    /// <summary>
    /// A group needs at least this many connected same-color bubbles to stay selected, show points
    /// or be destroyed.
    /// </summary>
    private const int MIN_SELECTED_BUBBLES = 2;
    /* The scale used in the bubble prefab (in this game - once as there is no level up -> level indicates start bubble colors)
     * <-[1f]->
     * This causes some visual <-----[1.165f] distance. <---->. The floor bubble should have his position in y axis
     * as 0.0. However, the bubble scale content that distance between bubbles.
     * The final mathematical evidence was calculated as the following:
     * distance / scale value -> result
     **/
    private const float BUBBLE_SCALE = 0.65f;
    // Bubbles position in z axis
    private const float FLOOR_DISTANCE = 0.0f;

    /// <summary>
    /// Prefab cloned once per cell; CreateBubble and PaintBubbles expect a BoxCollider and children
    /// named "sphere" (with a Renderer) and "background" (the highlight).
    /// </summary>
    [SerializeField]
    private GameObject BubbleGameObject;


    // The matrix of bubbles
    private GameObject[,] bubblesArray;

    // The list of selected bubbles
    private List<GameObject> selectedBubbles = new List<GameObject>();

    // GUI properties
    private Text scoreText;
	/// <summary>
	/// Header record for the current mode and level; it is refreshed only at start and on restart.
	/// </summary>
	private Text recordText;
	private Text gameMode;
	private Image imgLevel;
    /// <summary>
    /// World-space object with a TextMesh child "txtPoints", placed by ShowPointsIndicator and
    /// hidden whenever no group is selected.
    /// </summary>
    private GameObject pointsIndicator;
    private GameObject gameOverPanel;
    private GameObject reloadingPanel;
    private GameObject settingsPanel;
    private GameObject exitPanel;

    // Gameover panel elements
    private Text gameOverTitle;
    private Text gameOverScore;
    private Text gameOverRecord;

    // Settings panel elements
    private ModeComboBox cbSettingsMode;
    private LevelComboBox cbSettingsLevel;
    private Toggle tglSettingsMusic;
    private Toggle tglSettingsEffects;


    // Game properties
    private int currentRecord = 0;
    /// <summary>
    /// Read from settings; it picks the level icon and the record slot and gives the color count
    /// (level + 3) in CreateBubble.
    /// </summary>
    private int currentLevel;
    /// <summary>
    /// In survival, ReallocateBubbles refills empty columns after each destruction; it also selects
    /// the record slot.
    /// </summary>
    private bool isSurvival = false;
    /// <summary>
    /// True only while a highlighted group of at least MIN_SELECTED_BUBBLES exists; it decides what
    /// the next click does.
    /// </summary>
    private bool areBubblesSelected = false;
    private bool isGameOver = false;
    /// <summary>
    /// Reset only in ReinitializeGame; GameOver compares it with currentRecord.
    /// </summary>
    private int score = 0;

    // Game resources
    private Material redMaterial;
    private Material greenMaterial;
    private Material blueMaterial;
    private Material yellowMaterial;
    private Material purpleMaterial;
    private Material orangeMaterial;
    private AudioSource soundEffects;
    /// <summary>
    /// tickEffect plays on a successful selection and tockEffect on destruction, both only when
    /// sound effects are enabled.
    /// </summary>
    private AudioClip tickEffect, tockEffect;

    private Sprite lvl1Sprite;
    private Sprite lvl2Sprite;
    private Sprite lvl3Sprite;

    /// <summary>
    /// Optional; stays null when no BackgroundMusic instance exists, and SaveSettings then skips
    /// play and stop.
    /// </summary>
    private AudioSource backgroundMusic;

    private I18NManager i18n;
    private SettingsManager settings;




    //--[ METHODS ]-------------------------------------------------------------------
    // Initialization
    void Start()
    {
        // Order matters: InitializeScene writes into UI fields found by InitializeGUI and sets the
        // singletons, level and empty array that the later steps use, and CreateBubble needs the
        // materials loaded by InitializeResources.
        InitializeGUI();
        InitializeResources();
        InitializeScene();
        InitializeLanguageStrings();
        InitializeBubbles();
    }

    // Hides the banner, or loads it when there is none yet
    void Awake()
    {
        // Awake runs before Start; an existing banner is hidden in this scene, and a banner load
        // is requested when the manager exists without one. With no AdmobManager instance nothing
        // happens.
        if (AdmobManager.Instance != null && AdmobManager.Instance.BannerView != null)
        {
            AdmobManager.Instance.BannerView.Hide();
        }
        else if (AdmobManager.Instance != null)
        {
            AdmobManager.Instance.LoadBanner();
        }
    }

    void Update()
    {
        /* Handles android button event behaviour. In this way game becomes
         * innteresting to SO version ^___^ */
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes the topmost panel in this order: exit, then game over (which leaves to
            // scene 0), then settings; with none open it opens the exit panel.
            if (exitPanel.activeInHierarchy)
            {
                // hide exit panel
                ShowExitPanel(false);
            }
            else if (gameOverPanel.activeInHierarchy)
            {
                // back to the main menu
                LoadScene(0);
            }
            else if (settingsPanel.activeInHierarchy)
            {
                // hide settings panel
                ShowSettingsPanel(false);
            }
            else
            {
                ShowExitPanel(true);
            }

        }
        else if (Input.GetKeyDown(KeyCode.Menu))
        {
            // show settings panel if there is no game over"
            if (!gameOverPanel.activeInHierarchy && !settingsPanel.activeInHierarchy)
            {
                // The Menu key opens settings only while neither game over nor settings is already
                // showing.
                HideAllPanels();
                ShowSettingsPanel(true);
            }
        }


        // Grid clicks are ignored while the exit, settings or game-over panel is active, which
        // also stops play after game over.
        if (!exitPanel.activeInHierarchy && !settingsPanel.activeInHierarchy && !gameOverPanel.activeInHierarchy)
        {

            // Mouse or touchpad selection
            if (Input.GetButtonDown("Fire1"))
            {
                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                if (Physics.Raycast(ray, out hit, Mathf.Infinity))
                {
                    GameObject clickedPlace = hit.transform.gameObject;
                    // Cell indices come from the hit object's name in "column_row" form, set by
                    // CreateBubble and kept current by ReallocateBubbles; a hit on "3_7" reads
                    // cell [3, 7].
                    int mouseClickColumn = int.Parse(clickedPlace.name.Split('_')[0]);
                    int mouseClickRow = int.Parse(clickedPlace.name.Split('_')[1]);

                    GameObject selectedBubble = bubblesArray[mouseClickColumn, mouseClickRow];

                    // With a group highlighted, clicking any of its members destroys it; any other
                    // click clears the highlight and tries the clicked bubble as a new group.
                    if (areBubblesSelected)
                    {
                        if (selectedBubbles.Contains(selectedBubble) && selectedBubbles.Count >= MIN_SELECTED_BUBBLES)
                        {
                            // Besides the selected bubble is the current selected bubbles, the selected bubbles will be removed
                            DestroySelectedBubbles();
                        }
                        else
                        {
                            // else, some bubble of the selected bubble list should be selected
                            foreach (GameObject b in selectedBubbles)
                            {
                                // Removes the old group's highlight before a new flood fill
                                // replaces the list.
                                b.transform.FindChild("background").gameObject.SetActive(false);
                            }

                            if (selectedBubble != null && selectedBubbles.Count >= MIN_SELECTED_BUBBLES)
                            {
                                // the bubble or another one is selected
                                SelectBubbles(selectedBubble, mouseClickColumn, mouseClickRow);
                            }
                            else
                            {
                                // deselect the current selected bubbles
                                areBubblesSelected = false;
                                pointsIndicator.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        // select the bubble when no one is selected
                        SelectBubbles(selectedBubble, mouseClickColumn, mouseClickRow);
                    }
                }

                // Game over checking
                isGameOver = CheckIsGameOver();
                // CheckIsGameOver runs after every grid click, including clicks that hit nothing,
                // and returns false while a group is highlighted.
                if (isGameOver)
                {
                    // Show an interstitial ad on every game over, or load one for the next time
                    if (AdmobManager.Instance != null && AdmobManager.Instance.Interstitial != null && AdmobManager.Instance.Interstitial.IsLoaded())
                    {
                        AdmobManager.Instance.Interstitial.Show();
                    }
                    else if (AdmobManager.Instance != null)
                    {
                        AdmobManager.Instance.LoadInterstitial();
                    }

                    // GameOver fills and shows the panel, whose active state then blocks further
                    // grid clicks.
                    StartCoroutine(GameOver());
                }
            }
        }
    }

    /// <summary>
    /// Caches UI objects by hierarchy path and starts with every panel and the points indicator
    /// hidden. It must run before InitializeScene, which writes the header texts and the level
    /// image.
    /// </summary>
    void InitializeGUI()
    {
        // Score and record texts
        scoreText = transform.Find("/Canvas_Front/Header/Score/txtScore").gameObject.GetComponent<Text>();
        recordText = transform.Find("/Canvas_Front/Header/Record/txtRecord").gameObject.GetComponent<Text>();

        gameMode = transform.Find("/Canvas_Front/Header/txt_mode").gameObject.GetComponent<Text>();
        imgLevel = transform.Find("/Canvas_Front/Header/img_level").gameObject.GetComponent<Image>();

        // Panels
        gameOverPanel = transform.Find("/Canvas_Front/GameOverPanel").gameObject;
        reloadingPanel = transform.Find("/Canvas_Front/ReloadingPanel").gameObject;
        settingsPanel = transform.Find("/Canvas_Front/SettingsPanel").gameObject;
        cbSettingsMode = settingsPanel.transform.FindChild("Table/Content/combo_box_mode/ComboBox").gameObject.GetComponent<ModeComboBox>();
        cbSettingsLevel = settingsPanel.transform.FindChild("Table/Content/combo_box_level/ComboBox").gameObject.GetComponent<LevelComboBox>();
        tglSettingsMusic = settingsPanel.transform.FindChild("Table/Content/tgl_music").gameObject.GetComponent<Toggle>();
        tglSettingsEffects = settingsPanel.transform.FindChild("Table/Content/tgl_sound_effects").gameObject.GetComponent<Toggle>();
        exitPanel = transform.Find("/Canvas_Front/ExitPanel").gameObject;

        // Gameover panel elements
        gameOverTitle = gameOverPanel.transform.FindChild("Table/Header/Text").GetComponent<Text>();
        gameOverScore = gameOverPanel.transform.FindChild("Table/Content/txt_score").GetComponent<Text>();
        gameOverRecord = gameOverPanel.transform.FindChild("Table/Content/txt_record").GetComponent<Text>();

        // Points indicator
        pointsIndicator = transform.Find("/PointsIndicator").gameObject;
        pointsIndicator.SetActive(false);

        HideAllPanels();
    }

    /// <summary>
    /// Loads assets by Resources path; it must run before InitializeBubbles, because CreateBubble
    /// assigns these materials.
    /// </summary>
    void InitializeResources()
    {
        // Sprites for level images
        lvl1Sprite = Resources.Load<Sprite>("Sprites/easy_icon");
        lvl2Sprite = Resources.Load<Sprite>("Sprites/medium_icon");
        lvl3Sprite = Resources.Load<Sprite>("Sprites/hard_icon");

        // Resources/Materials
        redMaterial = Resources.Load<Material>("Materials/red");
        greenMaterial = Resources.Load<Material>("Materials/green");
        blueMaterial = Resources.Load<Material>("Materials/blue");
        yellowMaterial = Resources.Load<Material>("Materials/yellow");
        purpleMaterial = Resources.Load<Material>("Materials/purple");
        orangeMaterial = Resources.Load<Material>("Materials/orange");

        // Resources/Sounds
        tickEffect = Resources.Load<AudioClip>("Sounds/tick");
        tockEffect = Resources.Load<AudioClip>("Sounds/blop");
    }

    /// <summary>
    /// I18NManager and SettingsManager must already exist here. ReinitializeGame reads level and
    /// record again, but not isSurvival, which SaveSettings keeps current.
    /// </summary>
    void InitializeScene()
    {
        // settings and i18n should be instantiated before this point
        this.i18n = I18NManager.Instance;
        this.settings = SettingsManager.Instance;

        if (BackgroundMusic.Instance != null)
        {
            backgroundMusic = BackgroundMusic.Instance.gameObject.GetComponent<AudioSource>();
        }

        // Bubbles matrix initialization
        bubblesArray = new GameObject[BUBBLE_COLUMNS, BUBBLE_ROWS];

        // currentLevel is set before GetLevelSprite and GetCurrentRecord, which both switch on it.
        currentLevel = settings.CurrentLevel;
        imgLevel.sprite = GetLevelSprite();

        isSurvival = settings.IsSurvival;
        // GetCurrentRecord depends on isSurvival and currentLevel, so both are read first.
        currentRecord = GetCurrentRecord();

        if (!isSurvival)
        {
            gameMode.text = i18n.GetText("GameModeClassic");
        }
        else
        {
            gameMode.text = i18n.GetText("GameModeSurvival");
        }

        scoreText.text = score.ToString();
        recordText.text = currentRecord.ToString();

        // Sound effects
        soundEffects = transform.Find("/SoundEffects").GetComponent<AudioSource>();
    }

    /// <summary>
    /// Translates labels by child path under each panel and combo box; it needs i18n, which
    /// InitializeScene sets.
    /// </summary>
    void InitializeLanguageStrings()
    {
        // Settings panel
        i18n.TranslateTextElement("Table/Header/Text", "SettingsTitle", settingsPanel);
        i18n.TranslateTextElement("Table/Content/txt_mode_text", "SettingsMode", settingsPanel);
        i18n.TranslateTextElement("Table/Content/txt_level_text", "SettingsLevel", settingsPanel);
        i18n.TranslateTextElement("Table/Content/txt_music_text", "SettingsMusic", settingsPanel);
        i18n.TranslateTextElement("Table/Content/txt_sound_text", "SettingsSoundEffects", settingsPanel);
        i18n.TranslateTextElement("Table/Footer/btn_save/Text", "SaveButton", settingsPanel);
        i18n.TranslateTextElement("Table/Footer/btn_cancel/Text", "CancelButton", settingsPanel);
        i18n.TranslateTextElement("Table/Footer/btn_main_menu/Text", "MainMenuButton", settingsPanel);

        //settingsMode
        cbSettingsMode.IsSurvival = cbSettingsMode.IsSurvival;
        i18n.TranslateTextElement("ItemsPanel/ScrollRect/VerticalLayout/Item1/Text", "GameModeClassic", cbSettingsMode.gameObject);
        i18n.TranslateTextElement("ItemsPanel/ScrollRect/VerticalLayout/Item2/Text", "GameModeSurvival", cbSettingsMode.gameObject);

        //settingsLevel
        cbSettingsLevel.Level = cbSettingsLevel.Level;
        i18n.TranslateTextElement("ItemsPanel/ScrollRect/VerticalLayout/Item1/Text", "SettingsLevelEasy", cbSettingsLevel.gameObject);
        i18n.TranslateTextElement("ItemsPanel/ScrollRect/VerticalLayout/Item2/Text", "SettingsLevelNormal", cbSettingsLevel.gameObject);
        i18n.TranslateTextElement("ItemsPanel/ScrollRect/VerticalLayout/Item3/Text", "SettingsLevelHard", cbSettingsLevel.gameObject);

        // Exit Panel
        i18n.TranslateTextElement("Table/Header/Text", "ExitGameTitle", exitPanel);
        i18n.TranslateTextElement("Table/Content/Text", "ExitGameText", exitPanel);
        i18n.TranslateTextElement("Table/Footer/btn_yes/Text", "YesButton", exitPanel);
        i18n.TranslateTextElement("Table/Footer/btn_no/Text", "NoButton", exitPanel);

        // Loading panel
        i18n.TranslateTextElement("Table/Header/Text", "LoadingTitle", reloadingPanel);
        i18n.TranslateTextElement("Table/Content/Text", "LoadingText", reloadingPanel);

        //Gameover
        i18n.TranslateTextElement("Table/Header/Text", "GameOverTitle", gameOverPanel);
        i18n.TranslateTextElement("Table/Content/txt_message", "GameOverMessage", gameOverPanel);
        i18n.TranslateTextElement("Table/Content/txt_score_text", "GameOverScore", gameOverPanel);
        i18n.TranslateTextElement("Table/Content/txt_record_text", "GameOverRecord", gameOverPanel);
        i18n.TranslateTextElement("Table/Footer/btn_main_menu/Text", "MainMenuButton", gameOverPanel);
        i18n.TranslateTextElement("Table/Footer/btn_reload/Text", "RestartButton", gameOverPanel);
    }

    /// <summary>
    /// Creates one bubble per cell, so the grid starts full with 10 × 16 = 160 bubbles.
    /// </summary>
    void InitializeBubbles()
    {
        // The goal here is crop all bubbles of the array
        for (int i = 0; i < BUBBLE_COLUMNS; i++)
        {
            // The goal here is crop all bubbles of a single column
            for (int j = 0; j < BUBBLE_ROWS; j++)
            {
                // Creates new bubble
                CreateBubble(i, j);
            }
        }
    }

    /// <summary>
    /// Restarts in place over several frames: it hides the panels, refreshes the header from
    /// settings and zeroes the score, destroys every bubble, then resets the selection state and
    /// creates a full grid.
    /// </summary>
    IEnumerator ReinitializeGame()
    {
        HideAllPanels();
        yield return null;

        currentLevel = settings.CurrentLevel;
        imgLevel.sprite = GetLevelSprite();
        currentRecord = GetCurrentRecord();

        if (!isSurvival)
        {
            gameMode.text = i18n.GetText("GameModeClassic");
        }
        else
        {
            gameMode.text = i18n.GetText("GameModeSurvival");
        }

        score = 0;
        scoreText.text = score.ToString();
        recordText.text = currentRecord.ToString();

        for (int i = 0; i < BUBBLE_COLUMNS; i++)
        {
            for (int j = 0; j < BUBBLE_ROWS; j++)
            {
                if (bubblesArray[i, j] != null)
                {
                    // DestroyImmediate removes the object at once instead of at the end of the
                    // frame, before a new grid with the same names is built.
                    DestroyImmediate(bubblesArray[i, j]);
                    bubblesArray[i, j] = null;
                }
            }
        }

        yield return null;

        // The list is replaced because its objects were just destroyed.
        selectedBubbles = new List<GameObject>();
        areBubblesSelected = false;
        pointsIndicator.SetActive(false);
        bubblesArray = new GameObject[BUBBLE_COLUMNS, BUBBLE_ROWS];
        // Cleared so the next game-over check can set it again.
        isGameOver = false;
        InitializeBubbles();

        yield return null;
    }

    /// <summary>
    /// Runs as a coroutine but finishes in one frame. A score above currentRecord changes the title
    /// and color, writes the record for the current mode and level, and calls PlayerPrefs.Save.
    /// </summary>
    IEnumerator GameOver()
    {
        Color scoreColor = Color.red;
        gameOverTitle.text = i18n.GetText("GameOverTitle");
        if (score > currentRecord)
        {
            gameOverTitle.text = i18n.GetText("GameOverNewRecord");
            scoreColor = Color.green;

            SetCurrentRecord(score);
            PlayerPrefs.Save();
        }

        gameOverScore.color = scoreColor;
        gameOverScore.text = score.ToString();
        // currentRecord is not changed by SetCurrentRecord, so this shows the record read at start
        // or at the last restart.
        gameOverRecord.text = currentRecord.ToString();
        gameOverPanel.SetActive(true);

        yield return null;
    }

    /// <summary>
    /// Starts a new group at the clicked bubble: MarkBubbles fills a fresh list with the connected
    /// same-color bubbles and highlights them. A group of one is un-highlighted at once and leaves
    /// no selection. Two or more show the points indicator and play the tick sound. A null bubble
    /// changes nothing.
    /// </summary>
    void SelectBubbles(GameObject selectedBubble, int column, int row)
    {
        if (selectedBubble != null)
        {
            // Reset selected bubble list
            selectedBubbles = new List<GameObject>();

            // Mark all neighbour bubbles with the same color
            MarkBubbles(selectedBubble, column, row, selectedBubble.tag);

            // If the selectedBubbles is less than minimum requirement, auto discard the selection
            if (selectedBubbles.Count < MIN_SELECTED_BUBBLES)
            {
                // Only the starting bubble can be in the list here, since the count is below two.
                foreach (GameObject b in selectedBubbles)
                {
                    b.transform.FindChild("background").gameObject.SetActive(false);
                }

                pointsIndicator.SetActive(false);
                areBubblesSelected = false;
            }
            else
            {
                // show hand bubble with number of points for hit
                ShowPointsIndicator();

                // Set bubbles selected
                areBubblesSelected = true;

                //play sound effect
                if (settings.SoundEffectsEnabled)
                {
                    soundEffects.PlayOneShot(tickEffect);
                }
            }
        }
    }

    /// <summary>
    /// Scores n × (n − 1) for n bubbles, the same formula the indicator shows: 5 bubbles give 20
    /// and 2 give 2. Each bubble's cell comes from its name; the object is destroyed and the cell
    /// cleared. The grid is then compacted and repainted.
    /// </summary>
    void DestroySelectedBubbles()
    {
        // Increases score
        score += selectedBubbles.Count * (selectedBubbles.Count - 1);
        scoreText.text = score.ToString();

        foreach (GameObject b in selectedBubbles)
        {
            int x = int.Parse(b.name.Split('_')[0]);
            int y = int.Parse(b.name.Split('_')[1]);

            // Destroy takes effect at the end of the frame, so the cell is cleared right away for
            // ReallocateBubbles and the game-over check, which test for null.
            Destroy(bubblesArray[x, y]);
            bubblesArray[x, y] = null;
        }

        // Reallocates all bubbles to the downside
        ReallocateBubbles();

        // Hide the indicator and paint other bubbles
        pointsIndicator.SetActive(false);
        // The vertical pass of ReallocateBubbles moves array entries and names but not transforms,
        // so PaintBubbles must follow to place every bubble at its cell.
        PaintBubbles();
        areBubblesSelected = false;

        // Sound effect
        if (settings.SoundEffectsEnabled)
        {
            soundEffects.PlayOneShot(tockEffect);
        }

    }

    /// <summary>
    /// Picks a random color from the first currentLevel + 3 entries; Random.Range with ints
    /// excludes the maximum, so level 1 gives indices 0–3 (four colors) and level 3 gives 0–5
    /// (six). The color name becomes the tag that MarkBubbles and CheckIsGameOver compare, so each
    /// name must be a tag defined in the project. The clone is stored in bubblesArray and named
    /// "column_row".
    /// </summary>
    void CreateBubble(int column, int row)
    {
        // Red is the fallback for any index outside 0–5.
        string color = "red";
        Material m = redMaterial;

        // 0, 1, 2, 3 -> by Level (Level 0 is 3 Colors, Level 1 is 4 Colors and so on...)
        int colorIndex = UnityEngine.Random.Range(0, currentLevel + 3);

        // Colors selection
        if (colorIndex == 0)
        {
            m = redMaterial;
            color = "red";
        }
        else if (colorIndex == 1)
        {
            m = greenMaterial;
            color = "green";
        }
        else if (colorIndex == 2)
        {
            m = blueMaterial;
            color = "blue";
        }
        else if (colorIndex == 3)
        {
            m = yellowMaterial;
            color = "yellow";
        }
        else if (colorIndex == 4)
        {
            m = purpleMaterial;
            color = "purple";
        }
        else if (colorIndex == 5)
        {
            m = orangeMaterial;
            color = "orange";
        }

        // Create bubble in new position
        Vector3 position = new Vector3(column * BUBBLE_SCALE, row * BUBBLE_SCALE, FLOOR_DISTANCE);
        // Cells are BUBBLE_SCALE apart: row 0 is at y = 0 and row 15 at 15 × 0.65 = 9.75, and
        // column 9 is at x = 5.85.
        GameObject clone = (GameObject)Instantiate(BubbleGameObject, position, Quaternion.identity);

        // Assign tag (store color)
        clone.tag = color;

        // Ajust objects to scaled scene
        BoxCollider bubbleCollider = clone.GetComponent<BoxCollider>();
        Transform spHoleSphere = clone.transform.FindChild("sphere");
        Transform imgBackground = clone.transform.FindChild("background");

        // These fixed sizes are repeated in PaintBubbles after every move.
        bubbleCollider.size = new Vector3(0.64f, 0.64f, 0.64f);
        imgBackground.transform.localScale = new Vector3(BUBBLE_SCALE, BUBBLE_SCALE, BUBBLE_SCALE);
        spHoleSphere.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);


        // Assign new clone bubble to the bubble matrix
        bubblesArray[column, row] = clone;

        // Set the name with the collum and row position in arrays
        clone.name = column + "_" + row;

        // Assign material to the object (shown color)
        Renderer sphereRenderer = spHoleSphere.GetComponent<Renderer>();
        sphereRenderer.material = m;
    }

    /// <summary>
    /// Rebuilds the scene from the array: each bubble moves to (i × 0.65, j × 0.65) for its cell
    /// [i, j] and has its collider and child scales set again; empty cells are skipped.
    /// </summary>
    void PaintBubbles()
    {
        // Scroll all bubble matrix
        for (int i = 0; i < BUBBLE_COLUMNS; i++)
        {
            for (int j = 0; j < BUBBLE_ROWS; j++)
            {
                // Get bubble object
                GameObject clone = bubblesArray[i, j];

                if (clone != null)
                {
                    // Set position scaled
                    Vector3 position = new Vector3(i * BUBBLE_SCALE, j * BUBBLE_SCALE, FLOOR_DISTANCE);
                    clone.transform.localPosition = position;

                    // Adjust objects scaled
                    BoxCollider bubbleCollider = clone.GetComponent<BoxCollider>();
                    Transform spHoleSphere = clone.transform.FindChild("sphere");
                    Transform imgBackground = clone.transform.FindChild("background");

                    bubbleCollider.size = new Vector3(0.64f, 0.64f, 0.64f);
                    imgBackground.transform.localScale = new Vector3(BUBBLE_SCALE, BUBBLE_SCALE, BUBBLE_SCALE);
                    spHoleSphere.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                }
            }
        }
    }

    /// <summary>
    /// Recursive flood fill over the four neighbours. A bubble is added only if its tag matches the
    /// start tag and it is not yet in selectedBubbles; that check prevents revisits and ends the
    /// recursion. Empty cells and other colors end a branch, and depth is at most the group size,
    /// 160 or less.
    /// </summary>
    void MarkBubbles(GameObject bubble, int column, int row, string colorToCompare)
    {
        // Found an invalid bubble, stop!
        if (bubble != null)
        {
            // Color comparison (all same-color neighbor
            // bubbles should be marked. if color doesn't match,
            // the program stop to scroll marking)
            if (bubble.tag == colorToCompare)
            {

                // Check if the bubble was already selected
                if (selectedBubbles.Contains(bubble))
                {
                    return;
                }

                else
                {
                    // Enlight (mark) bubble
                    bubble.transform.FindChild("background").gameObject.SetActive(true);

                    // Add bubble to the list
                    selectedBubbles.Add(bubble);

                    // Sample illustration for the array and position variables:
                    // | |o| | | |
                    // | |o| | | |
                    // | |o| | | |
                    // |o| |o| |o|
                    // | |o| | | |
                    // y
                    // ^
                    // |-->x

                    // Scroll "north" (in array illustration)
                    if (row > 0)
                    {
                        // row − 1 is the cell one step toward row 0, which is lower on screen
                        // since y = row × 0.65.
                        MarkBubbles(bubblesArray[column, row - 1], column, row - 1, colorToCompare);
                    }

                    // Scroll "west" (in array illustration)
                    if (column > 0)
                    {
                        // Each direction is bounds-checked so indices stay within columns 0–9 and
                        // rows 0–15.
                        MarkBubbles(bubblesArray[column - 1, row], column - 1, row, colorToCompare);
                    }

                    // Scroll "east" (in array illustration)
                    if (column < (BUBBLE_COLUMNS - 1))
                    {
                        MarkBubbles(bubblesArray[column + 1, row], column + 1, row, colorToCompare);
                    }

                    // Scroll "south" (in array illustration)
                    if (row < (BUBBLE_ROWS - 1))
                    {
                        MarkBubbles(bubblesArray[column, row + 1], column, row + 1, colorToCompare);
                    }
                }
            }
            else
            {
                // Found a bubble with a different color
                return;
            }
        }

    }

    /// <summary>
    /// Compacts the grid in two passes: each column's bubbles drop toward row 0 without gaps, then
    /// empty columns move left while filled ones shift right. In survival mode, empty columns are
    /// then refilled from the left.
    /// </summary>
    void ReallocateBubbles()
    {

        for (int i = 0; i < BUBBLE_COLUMNS; i++)
        {
            // Bubble-sort style: in each sweep, every bubble above an empty cell moves down by at
            // most one, and the shrinking range still lets a bubble at row 15 reach row 0.
            // Example: a column [A, _, _, B] becomes [A, _, B, _] after the first sweep and [A, B,
            // _, _] after the second.
            for (int j = BUBBLE_ROWS - 1; j >= 0; j--)
            {
                for (int r = 0; r <= j - 1; r++)
                {
                    if (bubblesArray[i, r] == null)
                    {
                        if (bubblesArray[i, r + 1] != null)
                        {
                            bubblesArray[i, r] = bubblesArray[i, r + 1];
                            bubblesArray[i, r + 1] = null;
                            // Only the name follows the move; the transform keeps its old position
                            // until PaintBubbles.
                            bubblesArray[i, r].name = i + "_" + r;
                        }
                    }

                }
            }
        }


        // After the vertical pass, an empty row 0 means the whole column is empty. Each sweep
        // moves a filled column t − 1 into an empty column t, so bubbles gather toward column 9
        // and empty columns collect at low indices: columns [X, _, Y] become [_, X, Y].
        for (int k = BUBBLE_COLUMNS - 1; k >= 0; k--)
        {
            for (int t = 1; t <= k; t++)
            {

                if (bubblesArray[t, 0] == null)
                {
                    if (bubblesArray[t - 1, 0] != null)
                    {
                        for (int kr = 0; kr < BUBBLE_ROWS; kr++)
                        {
                            if (bubblesArray[t - 1, kr] == null)
                            {
                                // Empty source cells are skipped; the target column is empty, so
                                // nothing is overwritten.
                                continue;
                            }

                            bubblesArray[t, kr] = bubblesArray[t - 1, kr];
                            bubblesArray[t - 1, kr] = null;
                            // Shifts the transform one cell right; PaintBubbles later sets the
                            // position again from the new index.
                            bubblesArray[t, kr].transform.position += new Vector3(BUBBLE_SCALE, 0, 0);
                            bubblesArray[t, kr].name = t + "_" + kr;
                        }
                    }
                }

            }
        }

        // Survival refills each empty column from column 0 upward with 16 new bubbles and stops at
        // the first filled column, because the pass above leaves empty columns at the left.
        if (isSurvival)
        {
            for (int m = 0; m < BUBBLE_COLUMNS; m++)
            {
                if (bubblesArray[m, 0] == null)
                {
                    for (int rw = 0; rw < BUBBLE_ROWS; rw++)
                    {
                        CreateBubble(m, rw);
                    }
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Levels 2 and 3 have their own icon; level 1 and any other value use the easy icon.
    /// </summary>
    Sprite GetLevelSprite()
    {
        switch (currentLevel)
        {
            case 2:
                return lvl2Sprite;
            case 3:
                return lvl3Sprite;
            default:
                return lvl1Sprite;
        }
    }

    /// <summary>
    /// Game over means no bubble has a same-tag bubble beside or above or below it, so no group of
    /// two is left; an empty grid therefore also returns true. A highlighted group counts as a
    /// remaining move.
    /// </summary>
    bool CheckIsGameOver()
    {
        if (areBubblesSelected)
        {
            return false;
        }

        for (int i = 0; i < BUBBLE_COLUMNS; i++)
        {
            for (int j = 0; j < BUBBLE_ROWS; j++)
            {
                if (bubblesArray[i, j] == null)
                {
                    continue;
                }

                // check bottom bubble
                if (j + 1 < BUBBLE_ROWS && bubblesArray[i, j + 1] != null && bubblesArray[i, j].tag == bubblesArray[i, j + 1].tag)
                {
                    return false;
                }

                // check top bubble
                if (j - 1 > 0 && bubblesArray[i, j - 1] != null && bubblesArray[i, j].tag == bubblesArray[i, j - 1].tag)
                {
                    return false;
                }

                // check right bubble
                if (i + 1 < BUBBLE_COLUMNS && bubblesArray[i + 1, j] != null && bubblesArray[i, j].tag == bubblesArray[i + 1, j].tag)
                {
                    return false;
                }

                // check left bubble
                if (i - 1 > 0 && bubblesArray[i - 1, j] != null && bubblesArray[i, j].tag == bubblesArray[i - 1, j].tag)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Places the score marker near the group and shows n × (n − 1). The anchor is the member with
    /// the greatest y, with ties broken by greatest x. If its x is at least 5.85 (column 9, 9 ×
    /// 0.65), the anchor becomes the greatest-y member with the smallest x, and the marker goes
    /// half a cell (0.325) up and left; otherwise it goes half a cell up and right.
    /// </summary>
    void ShowPointsIndicator()
    {
        // Get bottom and right bubble
        if (selectedBubbles.Count > 1)
        {
            GameObject bottomRightBubble = selectedBubbles.OrderByDescending(b => b.transform.position.y) // bottom bubble
                                                          .ThenByDescending(b => b.transform.position.x) // right bubble
                                                          .First();


            // Set the position
            if (bottomRightBubble.transform.position.x >= 5.85f)
            {

                bottomRightBubble = selectedBubbles.OrderByDescending(b => b.transform.position.y) // bottom bubble
                    .ThenBy(b => b.transform.position.x) // left bubble
                    .First();

                pointsIndicator.transform.position = new Vector3(bottomRightBubble.transform.position.x - 0.325f,
                                                                bottomRightBubble.transform.position.y + 0.325f,
                                                                pointsIndicator.transform.position.z);
            }
            else
            {
                pointsIndicator.transform.position = new Vector3(bottomRightBubble.transform.position.x + 0.325f,
                                                               bottomRightBubble.transform.position.y + 0.325f,
                                                              pointsIndicator.transform.position.z);
            }

            

            // Set the text
            TextMesh pointsText = pointsIndicator.transform.FindChild("txtPoints").gameObject.GetComponent<TextMesh>();
            pointsText.text = (selectedBubbles.Count * (selectedBubbles.Count - 1)).ToString();

            // Ajust scale to the resolution
            if (Screen.width > Screen.height)
            {
                // Landscape screens get scale 0.75; portrait or square screens get 0.5.
                pointsIndicator.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
            }
            else
            {
                pointsIndicator.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            }

            // Show bubble
            pointsIndicator.SetActive(true);
        }
    }

    /// <summary>
    /// Six stored records, one per mode and level; any level other than 2 or 3 uses the level 1
    /// slot.
    /// </summary>
    int GetCurrentRecord()
    {
        if (isSurvival)
        {
            switch (currentLevel)
            {
                case 2:
                    return settings.RecordSurvivalLevel2;
                case 3:
                    return settings.RecordSurvivalLevel3;
                default:
                    return settings.RecordSurvivalLevel1;
            }
        }
        else
        {
            switch (currentLevel)
            {
                case 2:
                    return settings.RecordNormalLevel2;
                case 3:
                    return settings.RecordNormalLevel3;
                default:
                    return settings.RecordNormalLevel1;
            }
        }
    }

    /// <summary>
    /// Writes the same slot GetCurrentRecord reads; the caller calls PlayerPrefs.Save.
    /// </summary>
    void SetCurrentRecord(int value)
    {
        if (isSurvival)
        {
            switch (currentLevel)
            {
                case 2:
                    settings.RecordSurvivalLevel2 = value;
                    break;
                case 3:
                    settings.RecordSurvivalLevel3 = value;
                    break;
                default:
                    settings.RecordSurvivalLevel1 = value;
                    break;
            }
        }
        else
        {
            switch (currentLevel)
            {
                case 2:
                    settings.RecordNormalLevel2 = value;
                    break;
                case 3:
                    settings.RecordNormalLevel3 = value;
                    break;
                default:
                    settings.RecordNormalLevel1 = value;
                    break;
            }
        }
    }

    /// <summary>
    /// Called before a panel opens, so only one panel is visible at a time; ReinitializeGame also
    /// calls it to clear the game-over panel.
    /// </summary>
    void HideAllPanels()
    {
        gameOverPanel.SetActive(false);
        reloadingPanel.SetActive(false);
        settingsPanel.SetActive(false);
        exitPanel.SetActive(false);
    }

    //--[ GUI EVENTS ]----------------------------------------------------------------
    public void ReloadGame(bool isGameOver)
    {
        // Starts ReinitializeGame by name, restarting in place without loading a scene.
        StartCoroutine("ReinitializeGame");
    }

    public void LoadScene(int i)
    {
        SceneManager.LoadScene(i);
    }

    /// <summary>
    /// Opening hides the other panels first; closing hides only the exit panel.
    /// </summary>
    public void ShowExitPanel(bool show)
    {
        if (show)
        {
            HideAllPanels();
        }

        exitPanel.SetActive(show);
    }

    /// <summary>
    /// The controls are loaded from the live mode and level and the stored audio flags each time
    /// the panel opens, so edits left by closing without saving are dropped.
    /// </summary>
    public void ShowSettingsPanel(bool show)
    {
        if (show)
        {
            HideAllPanels();

            cbSettingsMode.IsSurvival = isSurvival;
            cbSettingsLevel.Level = currentLevel;
            tglSettingsMusic.isOn = settings.MusicEnabled;
            tglSettingsEffects.isOn = settings.SoundEffectsEnabled;
        }

        settingsPanel.SetActive(show);
    }

    /// <summary>
    /// A change of mode or level is copied to the fields and to settings, and it starts a new game,
    /// since colors, refills and the record slot depend on them. The audio flags are stored without
    /// a restart, and PlayerPrefs.Save is called after all writes.
    /// </summary>
    public void SaveSettings()
    {
        bool modified = false;

        if (cbSettingsMode.IsSurvival != isSurvival)
        {
            isSurvival = cbSettingsMode.IsSurvival;
            settings.IsSurvival = isSurvival;
            modified = true;
        }
        if (cbSettingsLevel.Level != currentLevel)
        {
            currentLevel = cbSettingsLevel.Level;
            settings.CurrentLevel = currentLevel;
            modified = true;
        }

        settings.MusicEnabled = tglSettingsMusic.isOn;
        settings.SoundEffectsEnabled = tglSettingsEffects.isOn;
        PlayerPrefs.Save();

        // Starts or stops the music right away to match the toggle, when a music source exists.
        if (backgroundMusic != null)
        {
            if (tglSettingsMusic.isOn)
            {
                if (backgroundMusic != null && !backgroundMusic.isPlaying)
                {
                    backgroundMusic.Play();
                }
            }
            else
            {
                if (backgroundMusic != null && backgroundMusic.isPlaying)
                {
                    backgroundMusic.Stop();
                }
            }
        }

        if (modified)
        {
            ReloadGame(false);
        }

        // The panel closes in this call; a restart begun above also hides all panels on its first
        // frame.
        settingsPanel.SetActive(false);
    }
}
