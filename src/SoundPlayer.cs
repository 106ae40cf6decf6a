using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
    public static SoundPlayer instance;
    public AudioSource audioSource;

    /// <summary>
    /// The first one plays on across scene loads; the menu's later copies go.
    /// </summary>
    private void Awake()
    {
        if (instance)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        // Follows the settings at once: the volume, and the music while "music" is 1.
        audioSource.volume = PlayerPrefs.GetFloat("volume");
        bool music = PlayerPrefs.GetInt("music") == 1;

        if (music && !audioSource.isPlaying)
            audioSource.Play();
        else if (!music && audioSource.isPlaying)
            audioSource.Stop();
    }
}
