/*
 * Holds an orthographic size and a lerp speed for a fixed camera view.
 */
using UnityEngine;

public class FixedCamera : MonoBehaviour
{
    public float orthographicSize;
    public float lerpSpeed;

    public void SetFixedCamera(ref float orthographicSize, ref float lerpSpeed)
    {

    }
}
