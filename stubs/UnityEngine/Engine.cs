// Stand-in for the Unity engine, the host that loads the game's scripts. Not Unity: a plain
// engine with only the members the scripts call and what the example needs to drive them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

// The host's side: scenes by name, the keys held, the developer GUI's input, one frame at a time.
public static class Host
{
    public static readonly List<GameObject> objects = new();
    public static readonly HashSet<KeyCode> held = new();
    public static readonly List<string> gui = new();
    // The text for GUI.TextField and the label of the GUI.Button clicked, for one frame.
    public static string typed, guiClick;
    public static bool quit;

    internal static readonly Dictionary<string, Action> scenes = new();
    internal static readonly List<Object> dying = new();
    internal static string activeScene, pendingScene;

    public static void Register(string _name, Action _build) => scenes[_name] = _build;

    // Keeps a built object out of the scene, as a prefab that Instantiate copies.
    public static void Prefab(GameObject _go) => _go.asset = true;

    // Starts afresh: no objects, prefs read again, time running, the display at 1920 x 1080 full
    // screen; then the scene's first frame.
    public static void Start(string _scene)
    {
        foreach (var go in objects.ToArray())
            go.Remove();
        PlayerPrefs.Read();
        Screen.SetResolution(1920, 1080, true);
        Time.timeScale = 1f;
        quit = false;
        Load(_scene);
        Frame();
    }

    // Tells whether the frame ended in a scene load.
    public static bool Frame()
    {
        Input.Next(held);
        // Unity calls Awake as soon as an active object or component is created. Here Awake and
        // Start both wait for the next Frame, so something created during Update wakes one frame
        // later.
        foreach (var b in Behaviours().Where(b => !b.awoken))
        {
            b.awoken = true;
            Send(b, "Awake");
        }
        foreach (var b in Behaviours().Where(b => !b.started))
        {
            b.started = true;
            Send(b, "Start");
        }
        // One frame is one fixed step; a time scale of 0 stops fixed updates and physics.
        if (Time.timeScale > 0f)
        {
            Time.deltaTime = Time.fixedDeltaTime;
            SendAll("FixedUpdate");
            Physics2D.Step();
        }
        Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
        SendAll("Update");
        SendAll("LateUpdate");
        gui.Clear();
        SendAll("OnGUI");
        typed = guiClick = null;
        foreach (var o in dying.ToArray())
            o.Remove();
        dying.Clear();
        if (pendingScene == null)
            return false;
        Load(pendingScene);
        return true;
    }

    public static void SendAll(string _message)
    {
        foreach (var b in Behaviours())
            Send(b, _message);
    }

    internal static void Send(Component _target, string _message, object _argument = null)
    {
        if (!(_target is MonoBehaviour) || _target.dying || !_target.gameObject.activeInHierarchy)
            return;
        MethodInfo method = _target.GetType().GetMethod(_message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (method != null)
            Call(_target, method, (_argument == null) ? null : new[] { _argument });
    }

    // A script's exception is logged and play goes on, as in Unity.
    internal static void Call(object _target, MethodInfo _method, object[] _arguments)
    {
        try
        {
            _method.Invoke(_target, _arguments);
        }
        catch (TargetInvocationException e)
        {
            Console.WriteLine("error: " + e.InnerException);
        }
    }

    private static MonoBehaviour[] Behaviours() => Object.FindObjectsOfType<MonoBehaviour>();

    private static void Load(string _scene)
    {
        pendingScene = null;
        foreach (var go in objects.ToArray())
            if (!go.transform.parent && !go.kept)
                go.Remove();
        activeScene = _scene;
        scenes[_scene]();
    }
}

public class Object
{
    public string name;
    internal bool destroyed, dying;

    public static implicit operator bool(Object _o) => !(_o is null) && !_o.destroyed;
    // A destroyed object equals null, as Unity's do.
    public static bool operator ==(Object _a, Object _b) => _a ? (object)_a == _b : !_b;
    public static bool operator !=(Object _a, Object _b) => !(_a == _b);
    public override bool Equals(object _o) => base.Equals(_o);
    public override int GetHashCode() => base.GetHashCode();

    internal virtual void Remove() => destroyed = true;

    // Copies the whole hierarchy, the references inside it pointed at the copies.
    public static GameObject Instantiate(GameObject _original, Vector3 _position, Quaternion _rotation, Transform _parent = null)
    {
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        GameObject copy = _original.Copy(map);
        foreach (var pair in map.ToArray())
            if (pair.Key is Component c)
                c.CopyTo((Component)pair.Value, map);
        copy.name += "(Clone)";
        copy.transform.parent = _parent;
        copy.transform.position = _position;
        copy.transform.rotation = _rotation;
        return copy;
    }

    // Takes effect at the end of the frame.
    public static void Destroy(Object _o)
    {
        _o.dying = true;
        Host.dying.Add(_o);
    }

    public static T[] FindObjectsOfType<T>() where T : Object => Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

    // Keeps a root object.
    public static void DontDestroyOnLoad(Object _o) => ((_o as Component)?.gameObject ?? (GameObject)_o).kept = true;
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public int layer;
    public Transform transform;
    internal readonly List<Component> components = new();
    internal bool kept, asset;

    public GameObject(string _name)
    {
        name = _name;
        Add(typeof(Transform));
        Host.objects.Add(this);
    }

    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && !asset && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Only sets the flag: unlike Unity, no OnEnable or OnDisable message is sent.
    /// </summary>
    public void SetActive(bool _value) => activeSelf = _value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    public T AddComponent<T>() where T : Component => (T)Add(typeof(T));
    /// <summary>
    /// Matches the whole name only. Unity's GameObject.Find also accepts a slash-separated path,
    /// which here matches nothing unless an object's name contains the slash.
    /// </summary>
    public static GameObject Find(string _name) => Host.objects.FirstOrDefault(g => g.name == _name && g.activeInHierarchy);

    // A Transform added, such as a RectTransform, takes the place of the one there.
    internal Component Add(Type _type)
    {
        var c = (Component)Activator.CreateInstance(_type, true);
        c.gameObject = this;
        if (c is Transform t)
        {
            components.Remove(transform);
            t.parent = transform?.parent;
            if (transform)
                transform.parent = null;
            transform = t;
        }
        components.Add(c);
        return c;
    }

    internal GameObject Copy(Dictionary<object, object> _map)
    {
        var copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
        _map[this] = copy;
        foreach (var c in components)
            _map[c] = copy.Add(c.GetType());
        foreach (var child in transform.children)
            child.gameObject.Copy(_map).transform.parent = copy.transform;
        return copy;
    }

    internal override void Remove()
    {
        base.Remove();
        foreach (var child in transform.children.ToArray())
            child.gameObject.Remove();
        components.ForEach(c => c.destroyed = true);
        transform.parent = null;
        Host.objects.Remove(this);
    }
}

public class Component : Object
{
    public GameObject gameObject;

    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal override void Remove()
    {
        base.Remove();
        gameObject.components.Remove(this);
    }

    // Copies the serialized fields, public or [SerializeField], as Instantiate does.
    internal void CopyTo(Component _copy, Dictionary<object, object> _map)
    {
        for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                {
                    object value = f.GetValue(this);
                    if (value is UI.UnityEvent e)
                        value = e.Copy(_map);
                    else if (value != null && _map.TryGetValue(value, out object mapped))
                        value = mapped;
                    f.SetValue(_copy, value);
                }
    }
}

public class MonoBehaviour : Component
{
    internal bool awoken, started;
}

public class Transform : Component
{
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;
    internal readonly List<Transform> children = new();
    private Transform parentTransform;

    // Setting the parent keeps the local position.
    public Transform parent
    {
        get => parentTransform;
        // Unity's parent setter keeps the world position and changes localPosition. Here
        // localPosition stays, so reparenting can move an object in the world.
        set
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }
    }

    public Vector3 position
    {
        get => parent ? parent.position + parent.rotation * Vector3.Scale(parent.Scale(), localPosition) : localPosition;
        set => localPosition = parent ? Vector3.Scale(Quaternion.Inverse(parent.rotation) * (value - parent.position), Inverse(parent.Scale())) : value;
    }

    public Quaternion rotation
    {
        get => parent ? parent.rotation * localRotation : localRotation;
        set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
    }

    private Vector3 Scale() => parent ? Vector3.Scale(parent.Scale(), localScale) : localScale;
    private static Vector3 Inverse(Vector3 _v) => new Vector3(1f / _v.x, 1f / _v.y, 1f / _v.z);

    /// <summary>
    /// Like Unity, this searches direct children by name, but a slash-separated path that Unity
    /// would follow finds nothing here.
    /// </summary>
    public Transform Find(string _name) => children.FirstOrDefault(c => c.gameObject.name == _name);
}

public class RectTransform : Transform
{
    public Vector2 offsetMin, offsetMax;
}

public class SerializeField : Attribute
{
}

public class HideInInspector : Attribute
{
}

public static class Time
{
    public static float deltaTime, timeScale = 1f;
    /// <summary>
    /// Read-only here, whereas Unity lets scripts set Time.fixedDeltaTime.
    /// </summary>
    public static readonly float fixedDeltaTime = 0.02f;
}

public enum KeyCode
{
    None, Space, Escape, A, D, F, R, S, W, UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, F7, Mouse0
}

public static class Input
{
    private static HashSet<KeyCode> now = new(), before = new();

    internal static void Next(IEnumerable<KeyCode> _held)
    {
        before = now;
        now = new HashSet<KeyCode>(_held);
    }

    public static bool GetKey(KeyCode _key) => now.Contains(_key);
    public static bool GetKeyDown(KeyCode _key) => now.Contains(_key) && !before.Contains(_key);
    public static bool GetKeyUp(KeyCode _key) => !now.Contains(_key) && before.Contains(_key);
    public static bool GetMouseButtonDown(int _button) => GetKeyDown(KeyCode.Mouse0 + _button);

    // Horizontal from A/D and the arrows, Vertical from S/W and the arrows.
    public static float GetAxisRaw(string _axis) => (_axis == "Horizontal")
        ? Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow)
        : Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow);

    private static float Axis(KeyCode _key, KeyCode _arrow) => (GetKey(_key) || GetKey(_arrow)) ? 1f : 0f;
}

public enum CursorLockMode
{
    None, Locked, Confined
}

public static class Cursor
{
    public static bool visible = true;
    public static CursorLockMode lockState;
}

public static class Application
{
    public static int targetFrameRate;

    /// <summary>
    /// Only sets the flag that ends the example's input loop, unlike Unity, which closes the
    /// player.
    /// </summary>
    public static void Quit() => Host.quit = true;
}

public static class Random
{
    private static readonly System.Random random = new();

    public static int Range(int _min, int _max) => random.Next(_min, _max);
}

public class Animator : Component
{
    private readonly Dictionary<string, bool> bools = new();

    public void SetBool(string _name, bool _value) => bools[_name] = _value;
    public bool GetBool(string _name) => bools.GetValueOrDefault(_name);
}

public static class Gizmos
{
    public static Color color;

    public static void DrawWireCube(Vector3 _center, Vector3 _size) => Console.WriteLine("gizmo " + color + " wire cube at " + _center + " size " + _size);
}

// Immediate-mode GUI fed by the host: the text typed and the button clicked.
public static class GUI
{
    public static string TextField(Rect _position, string _text)
    {
        _text = Host.typed ?? _text;
        Host.gui.Add("[" + _text + "]");
        return _text;
    }

    /// <summary>
    /// The position is ignored. The button counts as clicked only in the frame whose guiClick
    /// equals its label.
    /// </summary>
    public static bool Button(Rect _position, string _text)
    {
        Host.gui.Add("<" + _text + ">");
        return Host.guiClick == _text;
    }
}
