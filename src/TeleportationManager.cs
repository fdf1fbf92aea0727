/*
 * Forwards Teleport calls to the referenced Teleporter, which moves the player.
 */
using UnityEngine;

public class TeleportationManager : MonoBehaviour
{
    public Teleporter tp;

    public void Teleport()
    {
        tp.Teleport();
    }
}
