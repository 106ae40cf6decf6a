// Stand-in for the Unity engine's UI controls, and the events a scene wires to them: calls of a
// named public method on a component, each with an optional string argument.
using System.Collections.Generic;

namespace UnityEngine.UI;

public class UnityEvent
{
    private readonly List<(Object target, string method, string argument)> calls = new();

    public void AddPersistentListener(Object _target, string _method, string _argument = null) => calls.Add((_target, _method, _argument));

    public void Invoke()
    {
        foreach (var (target, method, argument) in calls)
            Host.Call(target, target.GetType().GetMethod(method), (argument == null) ? null : new object[] { argument });
    }

    // The same calls, pointed at the copies where Instantiate copied the target.
    internal UnityEvent Copy(Dictionary<object, object> _map)
    {
        var copy = new UnityEvent();
        foreach (var (target, method, argument) in calls)
            copy.calls.Add((_map.TryGetValue(target, out object mapped) ? (Object)mapped : target, method, argument));
        return copy;
    }
}

public class Text : Component
{
    public string text = "";
}

public class Button : Component
{
    public UnityEvent onClick = new();
}

public class Toggle : Component
{
    public bool isOn;
    public UnityEvent onValueChanged = new();
}

public class Slider : Component
{
    public float value;
    public UnityEvent onValueChanged = new();
}

public class Dropdown : Component
{
    public class OptionData
    {
        public string text;

        public OptionData(string _text) => text = _text;
    }

    public List<OptionData> options = new();
    public UnityEvent onValueChanged = new();
    [SerializeField]
    private int selected;

    // Clamped to the options, as Unity's is.
    public int value
    {
        get => selected;
        set => selected = System.Math.Clamp(value, 0, System.Math.Max(0, options.Count - 1));
    }
}
