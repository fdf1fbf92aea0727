/*
 * A trigger zone that tells the scene's FishBoss when a collider tagged Player enters or leaves
 * it, turning the boss's awareness on and off.
 */
using UnityEngine;

public class FishBossArea : MonoBehaviour
{
    public LayerMask whatIsPlayer;
    FishBoss fishBoss;

    void Start()
    {
        fishBoss = FindObjectOfType<FishBoss>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            fishBoss.OnAwareOfPlayerEnter();
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            fishBoss.OnAwareOfPlayerExit();
        }
    }
}
