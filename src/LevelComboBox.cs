/*
 * Drives the difficulty drop-down. The button shows a translated level name and icon for Level,
 * and the items panel lists the three levels. Level starts from SettingsManager's current level
 * and changes only locally through OnSelect. The main menu copies it back when saving.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Starts before the menu and the game, whose own Start already sets the shown value.
[DefaultExecutionOrder(-1)]
public class LevelComboBox : MonoBehaviour
{
    public List<GameObject> HideObjects;

    GameObject itemsPanel;
    Text inputFieldText;
    Image inputFieldImage;
    int level;
    Sprite lvl1Sprite, lvl2Sprite, lvl3Sprite;

    // Use this for initialization
    void Start()
    {
        itemsPanel = this.gameObject.transform.Find("ItemsPanel").gameObject;
        inputFieldText = this.gameObject.transform.Find("InputField/Text").gameObject.GetComponent<Text>();
        inputFieldImage = this.gameObject.transform.Find("InputField/Image").gameObject.GetComponent<Image>();

        lvl1Sprite = Resources.Load<Sprite>(@"Sprites/easy_icon");
        lvl2Sprite = Resources.Load<Sprite>(@"Sprites/medium_icon");
        lvl3Sprite = Resources.Load<Sprite>(@"Sprites/hard_icon");

        // SettingsManager.Instance must already exist when this Start runs, as must
        // I18NManager.Instance, which GetLevelString uses.
        this.Level = SettingsManager.Instance.CurrentLevel;
    }

    /// <summary>
    /// As with the language box, the setter needs the references set in Start. Reading Level before
    /// Start gives 0.
    /// </summary>
    public int Level
    {
        get { return level; }
        set
        {
            level = value;
            inputFieldText.text = this.GetLevelString(value);
            inputFieldImage.sprite = this.GetLevelSprite(value);
        }
    }

    /// <summary>
    /// Levels 2 and 3 map to Normal and Hard, while 1 and any other value show Easy. GetLevelSprite
    /// follows the same mapping.
    /// </summary>
    string GetLevelString(int level)
    {
        switch (level)
        {
            case 2:
                return I18NManager.Instance.GetText("SettingsLevelNormal");
            case 3:
                return I18NManager.Instance.GetText("SettingsLevelHard");
            default:
                return I18NManager.Instance.GetText("SettingsLevelEasy");
        }
    }

    Sprite GetLevelSprite(int level)
    {
        switch (level)
        {
            case 2:
                return lvl2Sprite;
            case 3:
                return lvl3Sprite;
            default:
                return lvl1Sprite;
        }
    }

    public void ShowPanel()
    {
        foreach (GameObject obj in HideObjects)
        {
            obj.SetActive(false);
        }

        if (itemsPanel.activeSelf)
        {
            itemsPanel.SetActive(false);
        }
        else
        {
            itemsPanel.SetActive(true);
        }
    }

    /// <summary>
    /// The value is stored exactly as passed, so Level keeps an out-of-range number even though it
    /// displays as Easy.
    /// </summary>
    public void OnSelect(int level)
    {
        this.Level = level;
        itemsPanel.SetActive(false);
    }
}
