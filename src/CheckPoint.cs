/*
 * Turns a checkpoint on while a player-layer collider is inside a box around it, and off when the
 * collider leaves. Each frame Interact tests the box and compares the hit with the collider
 * remembered from the last frame. This way InNear runs once on arrival and NotInNear once on
 * leaving, not every frame. InNear stores this transform and the current animal on the
 * PlayerManager found at Start, then refills health, potions and spears.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
    [Header("SetCheckpoint")]
    public Animator checkpointAnimator;
    PlayerManager playerManager;

    [Header("CheckForPlayer")]
    public Vector2 interactionSize;
    public LayerMask whatIsPLayer;
    /// <summary>
    /// Collider found in the previous frame; null while nobody is in range.
    /// </summary>
    Collider2D currentPlayerCollider;

    void Start()
    {
        playerManager = FindObjectOfType<PlayerManager>();
    }

    void Update()
    {
        Interact();
    }

    void Interact()
    {
        // The box turns with the object's z angle, and OverlapBox gives back one collider or null.
        var colliders = Physics2D.OverlapBox(transform.position, interactionSize, transform.localEulerAngles.z, whatIsPLayer);

        if (colliders)
        {
            // A different collider also counts as a new arrival, so it runs the refill again.
            if (currentPlayerCollider != colliders)
            {
                InNear();

                currentPlayerCollider = colliders;
            }
        }
        else
        {
            if (currentPlayerCollider)
            {
                NotInNear();
                currentPlayerCollider = null;
            }
        }
    }

    public void InNear()
    {
        checkpointAnimator.SetBool("Activated", true);
        playerManager.lastCheckpointTransform = transform;
        playerManager.lastCheckpointAnimal = playerManager.currentAnimal;
        playerManager.currentHealthPoints = playerManager.maxHealthPoints;

        playerManager.healthPotionAmount = playerManager.maxHealthPotionAmount;
        playerManager.UpdateHealthbar();

        playerManager.currentSpearAmount = playerManager.maxSpearAmount;

        print("InNear");
    }

    public void NotInNear()
    {
        checkpointAnimator.SetBool("Activated", false);
        print("NotInNear");
    }

    public void OnInteract()
    {
    }

    void OnDrawGizmos() {
        Gizmos.DrawWireCube(transform.position, interactionSize);
    }
}
