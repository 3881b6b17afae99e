/*
 * Drives the game-mode drop-down, which shows Classic or Survival on its button. The value starts
 * from SettingsManager.IsSurvival and changes locally through OnSelect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Starts before the menu and the game, whose own Start already sets the shown value.
[DefaultExecutionOrder(-1)]
public class ModeComboBox : MonoBehaviour
{
    public List<GameObject> HideObjects;

    GameObject itemsPanel;
    Text inputFieldText;
    bool isSurvival;

    // Use this for initialization
    void Start()
    {
        itemsPanel = this.gameObject.transform.Find("ItemsPanel").gameObject;
        inputFieldText = this.gameObject.transform.Find("InputField/Text").gameObject.GetComponent<Text>();
        this.IsSurvival = SettingsManager.Instance.IsSurvival;
    }

    /// <summary>
    /// The setter writes to inputFieldText, so IsSurvival must not be assigned before Start has
    /// run.
    /// </summary>
    public bool IsSurvival
    {
        get { return isSurvival; }
        set
        {
            isSurvival = value;
            inputFieldText.text = this.GetModeString(value);
        }
    }

    string GetModeString(bool isSurvival)
    {
        if (isSurvival)
        {
            return I18NManager.Instance.GetText("GameModeSurvival");
        }
        else
        {
            return I18NManager.Instance.GetText("GameModeClassic");
        }
    }

    /// <summary>
    /// Each press deactivates every HideObjects entry and toggles the item list open or closed.
    /// </summary>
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
    /// Selecting an item stores the mode and closes the list. Nothing here writes it back to
    /// SettingsManager.
    /// </summary>
    public void OnSelect(bool isSurvival)
    {
        this.IsSurvival = isSurvival;
        itemsPanel.SetActive(false);
    }
}
