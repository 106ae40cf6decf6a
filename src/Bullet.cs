/*
 * A projectile that, on its first frame, moves along direction at speed, and is destroyed on its
 * first collision.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    [HideInInspector]
    public Vector3 direction;

    [SerializeField]
    private float speed = 15.0f;

    private void Start()
    {
        GetComponent<Rigidbody2D>().velocity = direction * speed;
    }

    private void OnCollisionEnter2D(Collision2D _collision)
    {
        Destroy(gameObject);
    }
}
