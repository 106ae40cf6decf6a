/*
 * Carries only an Orientation value, which the scene sets when it is built.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public Orientation orientation;
}
