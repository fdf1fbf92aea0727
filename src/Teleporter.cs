/*
 * Starts the animator's "Teleport" trigger, either automatically when a collider on the player
 * layers is within triggerRange (isTrigger) or through OnInteract otherwise. The teleported flag
 * blocks repeat triggers until Teleport moves the player's transform to destination and clears it.
 * InNear and NotInNear show or hide the optional prompt text.
 */
using UnityEngine;

public class Teleporter : MonoBehaviour, IInteractable
{
    [Header("Settings")]
    public bool isTrigger = false;


    [Header("Teleporter")]
    public Transform destination;
    public float triggerRange; 
    public LayerMask whatIsPlayer;
    private Transform playerTransform;
    public GameObject text;
    public Animator teleportAnimator;


    private bool teleported;


    private void Start()
    {
        // Needs a PlayerManager in the scene at Start; its transform is the one Teleport moves.
        playerTransform = FindObjectOfType<PlayerManager>().transform;

        if (text != null)
        {
            text.SetActive(false);

        }
    }

    private void Update()
    {
        if (!isTrigger)
            return;

        if (Physics2D.OverlapCircle(transform.position, triggerRange, whatIsPlayer) && teleported == false)
        {
            teleportAnimator.SetTrigger("Teleport");
            teleported = true;
        }
    }

    public void OnInteract()
    {
        if(!isTrigger && !teleported)
        {
            teleportAnimator.SetTrigger("Teleport");
            teleported = true;
        }
    }

    public void InNear()
    {
        if(text != null)
        {
            text.SetActive(true);

        }
    }

    public void NotInNear()
    {
        if (text != null)
        {
            text.SetActive(false);

        }
    }

    public void Teleport()
    {
        playerTransform.position = destination.position;
        // Re-arms the teleporter, so in trigger mode it fires again if the player is still inside
        // triggerRange afterwards.
        teleported = false;
    }
    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, triggerRange);
    }
}
