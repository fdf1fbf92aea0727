/*
 * Pickup that works once a player-layer collider comes within range of the graphic. On first touch
 * it raises the player's potion capacity by one, refills potions and redraws the health bar. It
 * then spawns an effect and destroys itself.
 */
using UnityEngine;

public class HealPotion : MonoBehaviour
{
    PlayerManager playerManager;

    public LayerMask whatIsPlayer;
    public float ineractionRange;

    public ParticleSystem healthEffect;
    public Transform graphicTransform;

    bool used = false;

    void Start()
    {
        playerManager = FindObjectOfType<PlayerManager>();
    }

    void Update()
    {
        bool player = Physics2D.OverlapCircle(graphicTransform.position, ineractionRange, whatIsPlayer);
        if (player)
        {
            if (!used)
            {
                playerManager.maxHealthPotionAmount++;
                playerManager.healthPotionAmount = playerManager.maxHealthPotionAmount;
                playerManager.UpdateHealthbar();
                print("Healed " + used.ToString());
            }
            Instantiate(healthEffect, graphicTransform.position, Quaternion.identity);
            Destroy(gameObject);
            used = true;
        }
    }

    void OnDrawGizmos()
    {
        // The gizmo is drawn at the root position, but the check uses graphicTransform, so the two
        // match only when the graphic sits at the root.
        Gizmos.DrawWireSphere(transform.position, ineractionRange);
    }
}
