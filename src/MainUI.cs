/*
 * Main menu controller. Start shows the Menu panel, writes default preferences for keys not yet
 * set, builds three save-slot cards and fills the settings widgets from the screen and
 * PlayerPrefs. Each public handler writes one widget's value back to the screen, the audio source
 * or PlayerPrefs. The resolutions array is filled in Start and indexed by the dropdown value, so
 * ChangeResolution depends on Start having run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// As a struct it compares by field values, so List.Contains can drop entries that share a size but
/// differ in refresh rate.
/// </summary>
public struct ScreenResolution {
    public int width, height;
}

public class MainUI : MonoBehaviour
{
    public GameObject Menu, Play, Settings, Credits;
    public Toggle fullscreenUI, bossHealthBarUI, musicUI;
    public Dropdown resolutionsUI;
    public Slider volumeUI;

    public GameObject saveUIPrefab;

    private ScreenResolution[] resolutions;

    private void Start()
    {
        UpdateUI("Menu");

        if (!PlayerPrefs.HasKey("volume"))
            PlayerPrefs.SetFloat("volume", 0.5f);

        if (!PlayerPrefs.HasKey("bossHealthBar"))
            PlayerPrefs.SetInt("bossHealthBar", 1);

        if (!PlayerPrefs.HasKey("music"))
            PlayerPrefs.SetInt("music", 1);

        // i runs through -1, 0 and 1, which offsets the cards by -335, 0 and 335 horizontally and
        // loads save IDs 1, 2 and 3.
        for (int i = -1; i < 2; i++)
        {
            GameObject saveUI = Instantiate(saveUIPrefab, Vector3.zero, Quaternion.identity, Play.transform);
            RectTransform rect = saveUI.GetComponent<RectTransform>();

            rect.offsetMin = new Vector2(i * 335, 0);
            rect.offsetMax = new Vector2(i * 335, 0);

            saveUI.GetComponent<SaveUI>().LoadData(i + 2);
        }

        // Settings

        // Fullscreen
        fullscreenUI.isOn = Screen.fullScreen;

        // Resolution
        List<ScreenResolution> resolutionTemp = new List<ScreenResolution>();
        foreach (var resolution in Screen.resolutions)
        {
            ScreenResolution res = new ScreenResolution() { width = resolution.width, height = resolution.height };

            if (!resolutionTemp.Contains(res))
                resolutionTemp.Add(res);
        }
            
        foreach (var option in resolutionTemp)
            resolutionsUI.options.Add(new Dropdown.OptionData(string.Format("{0} X {1}", option.width, option.height)));

        resolutions = resolutionTemp.ToArray();
        // FindIndex gives -1 when the current screen size is not among the listed resolutions.
        resolutionsUI.value = System.Array.FindIndex(resolutions, i => i.width == Screen.width && i.height == Screen.height);

        // Volume
        volumeUI.value = PlayerPrefs.GetFloat("volume");

        // Boss Health
        bossHealthBarUI.isOn = PlayerPrefs.GetInt("bossHealthBar") == 1;

        // Music
        musicUI.isOn = PlayerPrefs.GetInt("music") == 1;
    }

    public void UpdateUI(string _panel)
    {
        // One panel stays active when _panel matches one of the four names, and any other string
        // hides them all.
        Menu.SetActive("Menu" == _panel);
        Play.SetActive("Play" == _panel);
        Settings.SetActive("Settings" == _panel);
        Credits.SetActive("Credits" == _panel);
    }

    public void ChangeFullscreen()
    {
        Screen.fullScreen = fullscreenUI.isOn;
    }

    public void ChangeBossHealthBar()
    {
        PlayerPrefs.SetInt("bossHealthBar", (bossHealthBarUI.isOn) ? 1 : 0);
    }

    public void ChangeMusic()
    {
        PlayerPrefs.SetInt("music", (musicUI.isOn) ? 1 : 0);
    }

    public void ChangeResolution()
    {
        // Keeps the current fullscreen mode while changing only the size.
        Screen.SetResolution(resolutions[resolutionsUI.value].width, resolutions[resolutionsUI.value].height, Screen.fullScreen);
    }

    public void ChangeVolume()
    {
        // Changes the live volume at once and also stores it for scenes that read the volume key
        // at start.
        SoundPlayer.instance.audioSource.volume = volumeUI.value;
        PlayerPrefs.SetFloat("volume", volumeUI.value);
    }

    public void Exit()
    {
        Application.Quit();
    }
}
