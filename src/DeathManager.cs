/*
 * Passes ResetPlayer on to the PlayerManager found in the scene at Start.
 */
using UnityEngine;

public class DeathManager : MonoBehaviour
{
    PlayerManager playerManager;

    void Start()
    {
        playerManager = FindObjectOfType<PlayerManager>();
    }

    public void ResetPlayer()
    {
        playerManager.ResetPlayer();
    }
}
