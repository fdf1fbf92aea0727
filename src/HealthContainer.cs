/*
 * Pickup that works once a player-layer collider comes within range of the graphic. It adds one
 * maximum health point, fills health to the new maximum, redraws the bar, spawns an effect and
 * destroys itself.
 */
using UnityEngine;

public class HealthContainer : MonoBehaviour
{
    PlayerManager playerManager;

    public LayerMask whatIsPlayer;
    public float ineractionRange;

    public ParticleSystem healthEffect;
    public Transform graphicTransform;

    void Start()
    {
        playerManager = FindObjectOfType<PlayerManager>();
    }

    void Update()
    {
        bool player = Physics2D.OverlapCircle(graphicTransform.position, ineractionRange, whatIsPlayer);
        if (player)
        {
            playerManager.maxHealthPoints++;
            playerManager.currentHealthPoints = playerManager.maxHealthPoints;
            playerManager.UpdateHealthbar();
            // The trigger name is the new maximum as text. For example, going from 3 to 4 fires
            // trigger "4", so the animator needs one trigger for each reachable value.
            playerManager.healthBarAnimator.SetTrigger(playerManager.maxHealthPoints.ToString());
            Instantiate(healthEffect, graphicTransform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, ineractionRange);
    }
}
