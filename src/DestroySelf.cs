/*
 * Counts the timer down by frame time each Update and destroys its GameObject once it drops below
 * zero.
 */
using UnityEngine;

public class DestroySelf : MonoBehaviour
{
    public float timeUntilSelfDestruction = 1f;

    private void Update()
    {
        timeUntilSelfDestruction -= Time.deltaTime;

        if (timeUntilSelfDestruction < 0)
        {
            Destroy(gameObject);
        }
    }
}
