// Stand-in for the Unity engine's 2D physics: plain axis-aligned boxes on layers, bodies moved by
// their velocity and pushed out of other boxes, overlap and line tests, collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public struct LayerMask
{
    public int value;

    public static implicit operator int(LayerMask _mask) => _mask.value;
    public static implicit operator LayerMask(int _value) => new LayerMask { value = _value };

    // The game's layers.
    public static int NameToLayer(string _name) => Array.IndexOf(new[] { "Default", "", "", "", "", "UI", "", "", "Level", "Rotator" }, _name);
}

public static class Physics
{
    public static Vector3 gravity = new Vector3(0f, -9.81f);
}

public enum RigidbodyConstraints2D
{
    None = 0,
    FreezeAll = 7
}

public class PhysicsMaterial2D : Object
{
    public float bounciness;
}

public class Collider2D : Component
{
}

public class BoxCollider2D : Collider2D
{
    public Vector2 size = new Vector2(1f, 1f);
}

public class Collision2D
{
    public GameObject gameObject;
}

public struct RaycastHit2D
{
    public Collider2D collider;

    public static implicit operator bool(RaycastHit2D _hit) => _hit.collider;
}

public class ConstantForce2D : Component
{
    public Vector2 force;
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float mass = 1f, gravityScale = 1f;
    public RigidbodyConstraints2D constraints;
    public PhysicsMaterial2D sharedMaterial;
    internal HashSet<Collider2D> touching = new();

    public void AddForce(Vector2 _force) => velocity += _force * Time.fixedDeltaTime / mass;
    public void AddRelativeForce(Vector2 _force) => AddForce(transform.rotation * _force);
}

public static class Physics2D
{
    public static Collider2D OverlapBox(Vector2 _point, Vector2 _size, float _angle, int _layerMask)
    {
        // The bounds of the turned box.
        float c = Math.Abs(MathF.Cos(_angle * MathF.PI / 180f)), s = Math.Abs(MathF.Sin(_angle * MathF.PI / 180f));
        var size = new Vector2(c * _size.x + s * _size.y, s * _size.x + c * _size.y);
        return Boxes(_layerMask).FirstOrDefault(b => Depth(b.transform.position - (Vector3)_point, b.size + size, 0f) != null);
    }

    // Tests points a hundredth of the line apart.
    public static RaycastHit2D Linecast(Vector2 _start, Vector2 _end, int _layerMask)
    {
        var hit = new RaycastHit2D();
        for (int i = 0; i <= 100 && !hit; i++)
            hit.collider = OverlapBox(_start + (_end - _start) * (i / 100f), Vector2.zero, 0f, _layerMask);
        return hit;
    }

    private static IEnumerable<BoxCollider2D> Boxes(int _layerMask) => Object.FindObjectsOfType<BoxCollider2D>().Where(b => (_layerMask & (1 << b.gameObject.layer)) != 0);

    // How deep two boxes overlap, from the distance of their centres and their sizes summed.
    private static Vector2? Depth(Vector2 _distance, Vector2 _sizes, float _skin)
    {
        var depth = new Vector2(_sizes.x / 2f - Math.Abs(_distance.x), _sizes.y / 2f - Math.Abs(_distance.y));
        return (depth.x > _skin && depth.y > _skin) ? depth : null;
    }

    // Moves each body by gravity, its constant force and its velocity, an axis at a time, pushed
    // out of the boxes it enters; the first touch of a box sends OnCollisionEnter2D to both.
    internal static void Step()
    {
        BoxCollider2D[] boxes = Object.FindObjectsOfType<BoxCollider2D>();
        foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>())
        {
            if (rb.constraints == RigidbodyConstraints2D.FreezeAll)
            {
                rb.velocity = Vector2.zero;
                continue;
            }
            ConstantForce2D constant = rb.GetComponent<ConstantForce2D>();
            rb.velocity += ((Vector2)Physics.gravity * rb.gravityScale + (constant ? constant.force / rb.mass : Vector2.zero)) * Time.fixedDeltaTime;

            BoxCollider2D box = rb.GetComponent<BoxCollider2D>();
            var touching = new HashSet<Collider2D>();
            for (int axis = 0; axis < 2; axis++)
            {
                Vector2 velocity = rb.velocity;
                Move(rb, axis, velocity[axis] * Time.fixedDeltaTime);
                if (!box)
                    continue;
                foreach (var other in boxes.Where(b => b.gameObject != rb.gameObject))
                {
                    Vector2 distance = rb.transform.position - other.transform.position;
                    // Thinner overlaps are contacts, not hits.
                    Vector2? depth = Depth(distance, box.size + other.size, 0.0001f);
                    if (depth == null)
                        continue;
                    float side = (distance[axis] < 0f) ? -1f : 1f;
                    Move(rb, axis, side * depth.Value[axis]);
                    // Moving into the box stops the body on that axis, or bounces it.
                    if (velocity[axis] * side < 0f)
                        velocity[axis] *= rb.sharedMaterial ? -rb.sharedMaterial.bounciness : 0f;
                    rb.velocity = velocity;
                    touching.Add(other);
                }
            }
            foreach (var other in touching.Except(rb.touching))
            {
                Message(rb.gameObject, other.gameObject);
                Message(other.gameObject, rb.gameObject);
            }
            rb.touching = touching;
        }
    }

    private static void Move(Rigidbody2D _rb, int _axis, float _distance)
    {
        Vector3 position = _rb.transform.position;
        if (_axis == 0)
            position.x += _distance;
        else
            position.y += _distance;
        _rb.transform.position = position;
    }

    private static void Message(GameObject _target, GameObject _other)
    {
        foreach (var c in _target.GetComponents<Component>())
            Host.Send(c, "OnCollisionEnter2D", new Collision2D { gameObject = _other });
    }
}
