/*
 * Base interactable that logs when it is used and when the player comes near; subclasses override
 * these hooks.
 */
using UnityEngine;

public class NPC : MonoBehaviour, IInteractable
{
    public virtual void OnInteract()
    {
        print("Hello");
    }

    public virtual void InNear()
    {
        print("InNear");
    }

    public virtual void NotInNear()
    { 

    }
}
