/*
 * Fires the "Action" animator trigger when a Player-tagged collider enters or leaves this object's
 * 2D trigger, depending on the two flags.
 */
using UnityEngine;

public class PerformAction : MonoBehaviour
{
    public bool activateOnEnter = true;
    public bool activateOnExit = false;

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("Player") && activateOnEnter)
        {
            GetComponent<Animator>().SetTrigger("Action");
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if(other.CompareTag("Player") && activateOnExit)
        {
            GetComponent<Animator>().SetTrigger("Action");
        }
    }
}
