/*
 * Debug overlay toggled by holding Left Shift and pressing F7. It can load a typed scene name
 * after storing it as GameManager's current level and saving. It can also keep the Player object's
 * position in memory and put it back. Update flips the flag and the cursor state, and OnGUI draws
 * the controls only while the flag is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DevMenu : MonoBehaviour
{
    private bool show;
    private string levelName = "";
    private Vector3 position;

    private void Update()
    {
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.F7))
        {
            show = !show;
            Cursor.visible = show;
            Cursor.lockState = show ? CursorLockMode.None : CursorLockMode.Locked;
        }
    }

    private void OnGUI()
    {
        if (!show)
            return;

        levelName = GUI.TextField(new Rect(10, 10, 150, 25), levelName);

        if (GUI.Button(new Rect(165, 10, 100, 25), "Change Level"))
        {
            GameManager.instance.currentLevel = levelName;
            GameManager.instance.Save();
            SceneManager.LoadScene(levelName);
        }

        if (GUI.Button(new Rect(270, 10, 40, 25), "Save"))
            position = GameObject.Find("Player").transform.position;

        if (GUI.Button(new Rect(315, 10, 40, 25), "Load"))
            GameObject.Find("Player").transform.position = position;
    }
}
