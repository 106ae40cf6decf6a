// Stand-in for the Unity engine's device side: a display, PlayerPrefs in a plain file, the
// Resources folder, audio that only keeps its state, and the camera.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine;

public struct Resolution
{
    public int width, height, refreshRate;
}

// A display with three sizes, each at more than one refresh rate.
public static class Screen
{
    public static Resolution[] resolutions = new[] { (1280, 720, 60), (1280, 720, 144), (1920, 1080, 60), (1920, 1080, 144), (2560, 1440, 60), (2560, 1440, 144) }
        .Select(r => new Resolution { width = r.Item1, height = r.Item2, refreshRate = r.Item3 }).ToArray();
    public static int width, height;
    public static bool fullScreen;

    public static void SetResolution(int _width, int _height, bool _fullScreen)
    {
        width = _width;
        height = _height;
        fullScreen = _fullScreen;
    }
}

public class Camera : Component
{
    public float aspect => (float)Screen.width / Screen.height;
}

// Kept as key=value lines in the file $PLAYERPREFS, or else in the user's local data folder.
public static class PlayerPrefs
{
    private static Dictionary<string, string> prefs;
    private static string file => Environment.GetEnvironmentVariable("PLAYERPREFS") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Platformer", "PlayerPrefs.txt");

    internal static void Read() => prefs = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new();

    private static string Get(string _key) => prefs.GetValueOrDefault(_key);

    private static void Set(string _key, string _value)
    {
        prefs[_key] = _value;
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
        File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
    }

    public static bool HasKey(string _key) => Get(_key) != null;
    public static string GetString(string _key) => Get(_key) ?? "";
    public static int GetInt(string _key) => int.TryParse(Get(_key), out int value) ? value : 0;
    public static float GetFloat(string _key) => float.TryParse(Get(_key), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 0f;
    public static void SetString(string _key, string _value) => Set(_key, _value);
    public static void SetInt(string _key, int _value) => Set(_key, _value.ToString(CultureInfo.InvariantCulture));
    public static void SetFloat(string _key, float _value) => Set(_key, _value.ToString(CultureInfo.InvariantCulture));
}

// Loads by path, without the file's extension, from the Resources folder beside the program.
public static class Resources
{
    public static T Load<T>(string _path) where T : Object, new()
    {
        string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(_path));
        string name = Path.GetFileName(_path);
        return (Directory.Exists(folder) && Directory.GetFiles(folder, name + ".*").Length > 0) ? new T { name = name } : null;
    }
}

public class AudioClip : Object
{
}

public class AudioSource : Component
{
    public float volume = 1f;
    public AudioClip clip;
    public bool mute;

    public bool isPlaying { get; private set; }

    public void Play() => isPlaying = clip;
    public void Stop() => isPlaying = false;
}
