/*
 * Drives a custom language drop-down. Its button shows the current choice as a translated name and
 * a flag sprite, and its items panel lists the options. ShowPanel toggles the list and hides the
 * HideObjects, and OnSelect maps an item index to a language. The choice stays local in Selected
 * and is not applied to I18NManager here. The main menu reads it when saving.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Starts before the menu and the game, whose own Start already sets the shown value.
[DefaultExecutionOrder(-1)]
public class LanguageComboBox : MonoBehaviour
{
    public List<GameObject> HideObjects;

    GameObject itemsPanel;
    Text inputFieldText;
    Image inputFieldImage;
    SystemLanguage selected;
    Sprite englishSprite, spanishSprite, frenchSprite;

    // Use this for initialization
    void Start()
    {
        // The child paths ItemsPanel, InputField/Text and InputField/Image must exist under this
        // object, or these lookups throw.
        itemsPanel = this.gameObject.transform.Find("ItemsPanel").gameObject;
        inputFieldText = this.gameObject.transform.Find("InputField/Text").gameObject.GetComponent<Text>();
        inputFieldImage = this.gameObject.transform.Find("InputField/Image").gameObject.GetComponent<Image>();

        englishSprite = Resources.Load<Sprite>(@"Sprites/lang_en");
        spanishSprite = Resources.Load<Sprite>(@"Sprites/lang_es");
        frenchSprite = Resources.Load<Sprite>(@"Sprites/lang_fr");

        this.Selected = I18NManager.Instance.CurrentLanguage;
    }

    /// <summary>
    /// The setter writes to inputFieldText and inputFieldImage, which are only assigned in Start,
    /// so assigning Selected before this Start has run throws.
    /// </summary>
    public SystemLanguage Selected
    {
        get { return selected; }
        set
        {
            selected = value;
            inputFieldText.text = this.GetLanguageString(value);
            inputFieldImage.sprite = this.GetLanguageSprite(value);
        }
    }

    string GetLanguageString(SystemLanguage lang)
    {
        switch (lang)
        {
            case SystemLanguage.Spanish:
                return I18NManager.Instance.GetText("SettingsLanguageSpanish");
            case SystemLanguage.French:
                return I18NManager.Instance.GetText("SettingsLanguageFrench");
            default:
                return I18NManager.Instance.GetText("SettingsLanguageEnglish");
        }
    }

    Sprite GetLanguageSprite(SystemLanguage lang)
    {
        switch (lang)
        {
            case SystemLanguage.Spanish:
                return spanishSprite;
            case SystemLanguage.French:
                return frenchSprite;
            default:
                return englishSprite;
        }
    }

    public void ShowPanel()
    {
        // Every object in HideObjects is deactivated on each press, whether the list opens or
        // closes, and nothing in this class reactivates them.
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
    /// Item indices map 1 to Spanish and 2 to French. Zero and any other value give English.
    /// </summary>
    public void OnSelect(int lang)
    {
        SystemLanguage value = SystemLanguage.English;

        if (lang == 1)
        {
            value = SystemLanguage.Spanish;
        }
        else if (lang == 2)
        {
            value = SystemLanguage.French;
        }

        this.Selected = value;
        itemsPanel.SetActive(false);
    }
}
