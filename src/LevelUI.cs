/*
 * Level-wide interface reached through the static instance. Escape toggles a pause menu that stops
 * time and frees the cursor, and the buttons resume, return to MainMenu or quit. A boss bar
 * shrinks horizontally with health, and InitHealth has to run before UpdateHealth so that
 * maxHealth is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelUI : MonoBehaviour
{
    public static LevelUI instance;
    public GameObject skippingScreen;
    public GameObject deathScreen;
    public GameObject puaseMenu;
    public GameObject bossHealth;
    public GameObject android;
    public RectTransform bossHealthRect;

    private float maxHealth;
    private bool showPauseMenu;

    private void Awake()
    {
        // A newer LevelUI destroys the older component and takes its place as the static
        // reference.
        if (instance)
            Destroy(instance);
        instance = this;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            showPauseMenu = !showPauseMenu;
            UpdateUI();
        }
    }

    private void UpdateUI()
    {
        Time.timeScale = (showPauseMenu) ? 0 : 1;
        Cursor.visible = showPauseMenu;
        Cursor.lockState = (showPauseMenu) ? CursorLockMode.None : CursorLockMode.Locked;
        puaseMenu.SetActive(showPauseMenu);
    }

    public void Resume()
    {
        showPauseMenu = false;
        UpdateUI();
    }

    public void BackToMenu()
    {
        // Time scale is a global value, so it is set back to 1 before loading; otherwise a pause
        // at 0 would carry into the menu.
        Time.timeScale = 1f;
        SceneManager.LoadScene("MainMenu");
    }

    public void Exit()
    {
        Application.Quit();
    }

    public void InitHealth(float _maxHealth)
    {
        // A stored 0 under bossHealthBar keeps the bar hidden and leaves maxHealth as it was.
        if (PlayerPrefs.GetInt("bossHealthBar") == 0)
            return;

        bossHealth.SetActive(true);
        bossHealthRect.localScale = Vector3.one;
        maxHealth = _maxHealth;
    }

    public void UpdateHealth(float _health)
    {
        // Only the x scale follows health: for example, 30 of 120 gives a width factor of 0.25.
        bossHealthRect.localScale = new Vector3(_health / maxHealth, 1, 1);
    }
}
