/*
 * Each frame, finds the hookable collider closest to this object within hookRange and moves a
 * marker transform onto it. When nothing is in range, the marker stays where it last was.
 */
using UnityEngine;

public class GrapplingHook : MonoBehaviour
{
    public float hookRange;
    public LayerMask whatIsHookable;
    private Transform objectToHook;
    public Transform objectToHookUI;

    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, hookRange);
    }

    void Update()
    {
        CheckForHookPoint();
    }

    void CheckForHookPoint()
    {
        Collider2D[] hookableInRange = Physics2D.OverlapCircleAll(transform.position, hookRange, whatIsHookable);
        if(hookableInRange != null && hookableInRange.Length > 0)
        {
            // Starts the best distance at the first hit's distance, so the loop always picks some
            // collider. Because the test is "<=", a tie goes to the collider that comes later in
            // the array.
            float distance = Vector2.Distance(transform.position, hookableInRange[0].transform.position);

            foreach (var hookable in hookableInRange)
            {
                float currentDistance = Vector2.Distance(transform.position, hookable.transform.position);

                if(currentDistance <= distance)
                {
                    distance = currentDistance;
                    objectToHook = hookable.transform;
                }

            }
            objectToHookUI.transform.position = objectToHook.position;
        }
    }

}
