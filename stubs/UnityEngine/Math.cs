// Stand-in for the Unity engine's math: vectors, quaternions, Mathf, Color and Rect, with the
// members and operators that the scripts and the stand-in use.
using System;
using System.Globalization;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float _x, float _y)
    {
        x = _x;
        y = _y;
    }

    public static Vector2 zero => new Vector2(0f, 0f);
    public static Vector2 up => new Vector2(0f, 1f);

    /// <summary>
    /// Internal here, and any index other than 0 gives y, while Unity's public indexer throws for
    /// indices other than 0 and 1.
    /// </summary>
    internal float this[int _i]
    {
        get => (_i == 0) ? x : y;
        set
        {
            if (_i == 0)
                x = value;
            else
                y = value;
        }
    }

    public static Vector2 operator +(Vector2 _a, Vector2 _b) => new Vector2(_a.x + _b.x, _a.y + _b.y);
    public static Vector2 operator -(Vector2 _a, Vector2 _b) => new Vector2(_a.x - _b.x, _a.y - _b.y);
    public static Vector2 operator *(Vector2 _a, float _d) => new Vector2(_a.x * _d, _a.y * _d);
    public static Vector2 operator /(Vector2 _a, float _d) => new Vector2(_a.x / _d, _a.y / _d);
    public static implicit operator Vector2(Vector3 _v) => new Vector2(_v.x, _v.y);
    public static implicit operator Vector3(Vector2 _v) => new Vector3(_v.x, _v.y);

    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float _x, float _y, float _z = 0f)
    {
        x = _x;
        y = _y;
        z = _z;
    }

    public static Vector3 zero => new Vector3(0f, 0f);
    public static Vector3 one => new Vector3(1f, 1f, 1f);
    public static Vector3 up => new Vector3(0f, 1f);
    public static Vector3 down => new Vector3(0f, -1f);
    public static Vector3 left => new Vector3(-1f, 0f);
    public static Vector3 right => new Vector3(1f, 0f);

    public static Vector3 Scale(Vector3 _a, Vector3 _b) => new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z);
    public static Vector3 operator +(Vector3 _a, Vector3 _b) => new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z);
    public static Vector3 operator -(Vector3 _a, Vector3 _b) => new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z);
    public static Vector3 operator *(Vector3 _a, float _d) => new Vector3(_a.x * _d, _a.y * _d, _a.z * _d);

    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float _x, float _y, float _z, float _w)
    {
        x = _x;
        y = _y;
        z = _z;
        w = _w;
    }

    public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

    // The game turns only about z.
    public static Quaternion Euler(float _x, float _y, float _z) => new Quaternion(0f, 0f, MathF.Sin(_z * MathF.PI / 360f), MathF.Cos(_z * MathF.PI / 360f));

    // The angle about z, 0 to 360.
    public Vector3 eulerAngles => new Vector3(0f, 0f, (MathF.Atan2(z, w) * 360f / MathF.PI + 360f) % 360f);

    public static Quaternion Inverse(Quaternion _q) => new Quaternion(-_q.x, -_q.y, -_q.z, _q.w);

    public static Quaternion Lerp(Quaternion _a, Quaternion _b, float _t)
    {
        _t = Mathf.Clamp(_t, 0f, 1f);
        // The shorter way round: q and -q are the same turn.
        float s = (_a.x * _b.x + _a.y * _b.y + _a.z * _b.z + _a.w * _b.w < 0f) ? -_t : _t, r = 1f - _t;
        var q = new Quaternion(r * _a.x + s * _b.x, r * _a.y + s * _b.y, r * _a.z + s * _b.z, r * _a.w + s * _b.w);
        float length = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
        return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
    }

    public static Quaternion operator *(Quaternion _a, Quaternion _b) => new Quaternion(
        _a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y,
        _a.w * _b.y - _a.x * _b.z + _a.y * _b.w + _a.z * _b.x,
        _a.w * _b.z + _a.x * _b.y - _a.y * _b.x + _a.z * _b.w,
        _a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);

    public static Vector3 operator *(Quaternion _q, Vector3 _v)
    {
        Quaternion r = _q * new Quaternion(_v.x, _v.y, _v.z, 0f) * Inverse(_q);
        return new Vector3(r.x, r.y, r.z);
    }
}

public static class Mathf
{
    public static float Max(float _a, float _b) => Math.Max(_a, _b);
    public static float Min(float _a, float _b) => Math.Min(_a, _b);
    /// <summary>
    /// Math.Clamp throws when _min is greater than _max, while Unity's Mathf.Clamp does not throw.
    /// </summary>
    public static float Clamp(float _value, float _min, float _max) => Math.Clamp(_value, _min, _max);
}

public struct Color
{
    /// <summary>
    /// There is no alpha channel, and ToString prints RGB with no fixed format, while Unity's Color
    /// carries a and prints RGBA with three decimals.
    /// </summary>
    public float r, g, b;

    public static Color red => new Color { r = 1f };
    public static Color green => new Color { g = 1f };

    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGB({0}, {1}, {2})", r, g, b);
}

public struct Rect
{
    /// <summary>
    /// All four arguments are ignored and nothing is stored, unlike Unity's Rect, which keeps its
    /// position and size.
    /// </summary>
    public Rect(float _x, float _y, float _width, float _height)
    {
    }
}
