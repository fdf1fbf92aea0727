/*
 * Runs a UnityEvent set in the inspector once a player-layer collider comes within range of the
 * graphic. It then spawns an optional effect and destroys itself.
 */
using UnityEngine;
using UnityEngine.Events;

public class Interactables : MonoBehaviour
{
    public UnityEvent interaction;

    PlayerManager playerManager;

    public LayerMask whatIsPlayer;
    public float ineractionRange;

    public Transform graphicTransform;

    public ParticleSystem interactableEffect;

    public Quest quest;

    void Start()
    {
        playerManager = FindObjectOfType<PlayerManager>();
    }

    void Update()
    {
        bool player = Physics2D.OverlapCircle(graphicTransform.position, ineractionRange, whatIsPlayer);
        if (player)
        {
            // When a quest is assigned, nothing happens until it can be fulfilled. The check
            // repeats every frame, so the pickup fires as soon as the flag turns true while the
            // player is in range.
            if(quest != null && !quest.canFullfillQuest)
            {
                return;
            }
            interaction.Invoke();
            if(interactableEffect != null)
            Instantiate(interactableEffect, graphicTransform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, ineractionRange);
    }
}
