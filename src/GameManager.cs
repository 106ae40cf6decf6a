using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public static string startLevel = "Level1";

    public int saveID;
    public string currentLevel;
    public int numberOfDeaths;

    /// <summary>
    /// Lives across scene loads, so the slot chosen in the menu is the one the level saves. The
    /// newest replaces the old one, so each visit of the menu starts from no deaths.
    /// </summary>
    private void Awake()
    {
        if (instance)
            Destroy(instance.gameObject);
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void Save()
    {
        PlayerPrefs.SetString("CurrentLevel_" + saveID, currentLevel);
        PlayerPrefs.SetInt("NumberOfDeaths_" + saveID, numberOfDeaths);
        PlayerPrefs.SetString("LastSave_" + saveID, System.DateTime.Now.ToString("g"));
    }

    public void Load()
    {
        currentLevel = PlayerPrefs.GetString("CurrentLevel_" + saveID);
        numberOfDeaths = PlayerPrefs.GetInt("NumberOfDeaths_" + saveID);
        SceneManager.LoadScene(currentLevel);
    }

    public void ChangeLevel(string _level)
    {
        currentLevel = _level;
        Save();
        SceneManager.LoadScene(currentLevel);
    }

    public Vector3 LoadPosition(Vector3 _position)
    {
        return _position;
    }
}
