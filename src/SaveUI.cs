/*
 * One save-slot card. LoadData reads the slot's level, death count and last-save text from
 * PlayerPrefs keys ending in the id, then shows either Create or Load and Delete. Each button
 * first sets GameManager.saveID to this slot, then starts, loads or clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveUI : MonoBehaviour
{
    public Text SaveID, Deaths, LastSave;
    public GameObject Create, Load, Delete;

    private int id;
    private string currentLevel, lastSave;
    private int numberOfDeaths;

    public void LoadData(int _id)
    {
        id = _id;
        currentLevel = PlayerPrefs.GetString("CurrentLevel_" + id);
        numberOfDeaths = PlayerPrefs.GetInt("NumberOfDeaths_" + id);
        lastSave = PlayerPrefs.GetString("LastSave_" + id);

        // A missing CurrentLevel key reads as an empty string, which marks the slot as empty.
        bool hasSave = currentLevel != "";

        SaveID.text = "Save " + id;
        Deaths.text = (hasSave) ? numberOfDeaths.ToString() : "";
        LastSave.text = (hasSave) ? lastSave : "";

        Create.SetActive(!hasSave);
        Load.SetActive(hasSave);
        Delete.SetActive(hasSave);
    }

    public void CreateSave()
    {
        GameManager.instance.saveID = id;
        GameManager.instance.ChangeLevel(GameManager.startLevel);
    }

    public void LoadSave()
    {
        GameManager.instance.saveID = id;
        GameManager.instance.Load();
    }

    public void DeleteSave()
    {
        GameManager.instance.saveID = id;
        // Deleting stores an empty current level through Save, and the card switches to its empty
        // state directly instead of reading the keys again.
        GameManager.instance.currentLevel = "";
        GameManager.instance.Save();

        Deaths.text = "";
        LastSave.text = "";

        Create.SetActive(true);
        Load.SetActive(false);
        Delete.SetActive(false);
    }
}
