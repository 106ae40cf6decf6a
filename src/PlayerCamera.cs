/*
 * Follows the Player object in LateUpdate and clamps to the min and max markers when both are set.
 * The x limits move outward by (1.778612 - aspect) × 5: for example, an aspect of 1.5 gives about
 * 1.39 beyond each marker, and a wider aspect pulls them inward.
 */
using UnityEngine;

public class PlayerCamera : MonoBehaviour
{
    [SerializeField]
    private Transform min, max;

    private GameObject player;
    private float xOffset;

    private void Start()
    {
        float aspect = GetComponent<Camera>().aspect;
        xOffset = (1.778612f - aspect) * 5f;
    }

    private void LateUpdate()
    {
        if (player == null)
            player = GameObject.Find("Player");

        float y, x;

        if (min != null && max != null)
        {
            x = Mathf.Clamp(player.transform.position.x, min.position.x - xOffset, max.position.x + xOffset);
            y = Mathf.Clamp(player.transform.position.y, min.position.y, max.position.y);
        }
        else
        {
            x = player.transform.position.x;
            y = player.transform.position.y;
        }
        
        transform.position = new Vector3(x, y, transform.position.z);
    }
}
