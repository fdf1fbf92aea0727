/*
 * A Unity elevator that rises at a fixed speed while anything on the player layers overlaps a box
 * around it, otherwise falls with growing speed until its Controller2D reports ground below. Each
 * frame it first re-parents riders so they move with it, then moves, then stretches the rope line
 * between two transforms.
 */
using System;
using System.Linq;
using UnityEngine;

public class Bucket : MonoBehaviour
{
    [Header("Elevator")]
    public float downwardsSpeed;
    public float upwardsSpeed;
    Controller2D controller;
    Vector2 velocity;
    public LayerMask whatIsPlayer;
    public Vector2 goUpRange;
    public Transform lineStart, lineEnd;
    public LineRenderer lineRenderer;

    [Header("MovePassenger")]
    public LayerMask passengerMask;
    Collider2D[] passengers;
    void Start ()
    {
        controller = GetComponent<Controller2D>();
    }

    void Update ()
    {
        MovePassenger();
        MoveBucket();

        lineRenderer.SetPosition(0, lineStart.position);
        lineRenderer.SetPosition(1, lineEnd.position);
    }

    void MoveBucket()
    {
        // The box is centred on the bucket, sized by goUpRange and turned by its local z angle.
        if (Physics2D.OverlapBox(transform.position, goUpRange, transform.localEulerAngles.z, whatIsPlayer))
        {
            velocity.y = upwardsSpeed;
        }
        else if (!controller.collisions.below)
        {
            // Speed grows each second by downwardsSpeed, so with 10 it falls at 10 units per
            // second after one second.
            velocity.y -= Time.deltaTime * downwardsSpeed;
        }
        else
        {
            // Resetting on ground stops fall speed building up while resting.
            velocity.y = 0;
        }

        controller.Move(velocity * Time.deltaTime, false);
    }

    void MovePassenger ()
    {
        // Padding the scale by 0.1 counts colliders that only touch the edges.
        Collider2D[] newPassengers = Physics2D.OverlapBoxAll(transform.position, new Vector2(transform.localScale.x + 0.1f, transform.localScale.y + 0.1f), transform.eulerAngles.z, passengerMask);

        if (passengers != null)
        {
            foreach (Collider2D Passenger in passengers)
            {
                // Riders that left the box are released to the scene root.
                if (!newPassengers.Contains(Passenger))
                {
                    Passenger.transform.parent = null;
                }
            }
        }

        foreach (Collider2D colliders in newPassengers)
        {
            colliders.transform.parent = transform;
        }

        passengers = newPassengers;
    }

    void OnDrawGizmos ()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(transform.position, goUpRange);
    }
}
