/*
 * Drives a friendly mole that either digs back and forth along a chain of patrol points or sits in
 * a molehill and turns toward the player. Start picks the mode once, and only when an animator is
 * assigned: fewer than two patrol points or the stationary flag make it static. Update runs
 * Patrolling or Molehill after the base update. LateUpdate then turns the moleTurn transform
 * toward the next patrol point while patrolling. Patrolling steers playerGraphic toward
 * nextPatrolpoint and moves along the graphic's up vector, so the graphic's rotation also sets the
 * direction of travel.
 */
using UnityEngine;
using DG.Tweening;

public class FriendlyMole : FriendlyAnimal
{
    [Header("Settings")]
    public bool ignorePlayer;
    public bool showGizmos;
    public bool stationary;

    [Header("Player")]
    public GameObject playerGraphic;
    private Controller2D controller;
    public LayerMask whatIsPLayer;
    private Transform playerTransform;

    [Header("Movement")]
    public float rotationSpeed;
    public float digSpeed;
    private Vector3 velocity;
    /// <summary>
    /// Set once in Start; true selects Molehill each frame instead of Patrolling and also skips
    /// UpdateAnimations. It keeps its default false when moleAnimator is null, so a mole without an
    /// animator always patrols.
    /// </summary>
    private bool molestatic;

    [Header("Patrolling")]
    public float checkPlayerRange;
    public Vector2 patrolRange;
    public Transform[] patrolPoints;
    private int currentPatrolPoint;
    private bool goForward;
    private Vector2 nextPatrolpoint;
    private Vector2 startPosition;

    [Header("Stationary")]
    public float molehillRange;

    [Header("Animation")]
    public Animator moleAnimator;
    public Transform moleTurn;
    public Transform moleTurnInput;
    public float animationTurnAngleUp;

    public override KindOfAnimalType KindOfAnimal => KindOfAnimalType.Mole;

    public void Start()
    {
        controller = GetComponent<Controller2D>();
        playerTransform = FindObjectOfType<PlayerManager>().transform;
        startPosition = transform.position;

        // nextPatrolpoint is seeded only when there are two or more points; otherwise it keeps its
        // default value until Patrolling assigns it.
        if (patrolPoints.Length > 1)
        {
            nextPatrolpoint = patrolPoints[0].transform.position;
        }

        if (moleAnimator != null)
        {
            if (patrolPoints.Length < 2 || stationary)
            {
                moleAnimator.SetBool("Stationary", true);
                molestatic = true;
            }
            else
            {
                moleAnimator.SetBool("Stationary", false);
                molestatic = false;
            }
        }  
    }


    public override void Update()
    {
        base.Update();

        bool isStaticMole = gameObject.name == "StaticFriendlyMole" ? true : false;

        if (!molestatic)
        {
            Patrolling();
        }
        else
        {
            Molehill();
        }
    }

    private void LateUpdate()
    {
        if (moleAnimator != null)
        {
            if (!molestatic)
            {
                UpdateAnimations();
            }
        }

    }

    public override int SwitchAnimal()
    {
        return 2;
    }

    private void Patrolling()
    {

        Debug.DrawLine(transform.position, nextPatrolpoint, Color.green);

        // Arriving within one unit advances the index ping-pong style. With three points: 0 sets
        // goForward and goes to 1, then 2; at 2 goForward is cleared and it goes back to 1, then
        // 0, and the cycle repeats. Mathf.Max keeps the index from dropping below zero.
        if (Vector2.Distance(transform.position, nextPatrolpoint) < 1)
        {
            if (currentPatrolPoint == 0)
            {
                goForward = true;
            }
            if (currentPatrolPoint == patrolPoints.Length - 1)
            {
                goForward = false;
            }
            if (goForward)
            {
                currentPatrolPoint++;

            }
            else
            {
                currentPatrolPoint = Mathf.Max(currentPatrolPoint - 1, 0);
            }

            nextPatrolpoint = patrolPoints[currentPatrolPoint].transform.position;
        }

        if (!ignorePlayer)
        {
            foreach (var point in patrolPoints)
            {
                // If the player is inside checkPlayerRange of any patrol point, the mole is
                // redirected. The inner search runs once for each point that detects the player
                // and gives the same result each time.
                if (Physics2D.OverlapCircle(point.position, checkPlayerRange, whatIsPLayer))
                {
                    // Only points closer to the player than checkPlayerRange + 1 can win. The
                    // nearest of them becomes both currentPatrolPoint and the target, so after
                    // reaching it the ping-pong resumes from that index.
                    float currentShortestDistance = checkPlayerRange + 1;

                    // find out closest patrolPoint to player and move towards this point.
                    for (int i = 0; i < patrolPoints.Length; i++)
                    {
                        var distance = Vector2.Distance(patrolPoints[i].position, playerTransform.position);

                        if (distance < currentShortestDistance)
                        {
                            currentShortestDistance = distance;
                            currentPatrolPoint = i;

                            nextPatrolpoint = patrolPoints[currentPatrolPoint].transform.position;
                        }
                    }
                }
            }
        }


        Vector2 relative = nextPatrolpoint - new Vector2(transform.position.x, transform.position.y);
        // The -90 degrees turns an Atan2 heading into a rotation that points the graphic's up axis
        // at the target. A target straight to the right gives Atan2 = 0, a rotation of -90, and up
        // (0,1) becomes (1,0).
        var rotate = Quaternion.AngleAxis(Mathf.Atan2(relative.y, relative.x) * Mathf.Rad2Deg - 90, Vector3.forward);

        playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, rotate, Time.deltaTime * rotationSpeed);

        // The mole moves along its current facing rather than straight at the target, so it curves
        // toward the point at a rate set by rotationSpeed. Move is given a step that is already
        // scaled by the frame time.
        velocity = (playerGraphic.transform.up * Time.deltaTime) * digSpeed;

        controller.Move(velocity, false);
    }

    private void Molehill()
    {
        // Static mode: while the player is within molehillRange the head tracks the player,
        // otherwise it eases back to the graphic's up direction.
        if (Physics2D.OverlapCircle(transform.position, molehillRange, whatIsPLayer))
        {
            moleAnimator.SetBool("NearPlayer", true);

            Vector2 relative = playerTransform.position - transform.position;
            var angle = Mathf.Atan2(relative.y, relative.x) * Mathf.Rad2Deg;

            // moleTurnInput is only a probe: setting its world rotation and reading back its local
            // z gives the player's angle relative to its parent, in the range 0 to 360.
            moleTurnInput.rotation = Quaternion.Euler(0, 0, angle - 90);

            // The player counts as inside the turn cone when the local angle lies within
            // animationTurnAngleUp of straight up on either side. With animationTurnAngleUp = 45,
            // local angles of 30 or 330 follow the player directly; 100 or 260 fall outside the
            // cone and are clamped to its edge.
            if (moleTurnInput.localEulerAngles.z < animationTurnAngleUp || moleTurnInput.localEulerAngles.z > 360 - animationTurnAngleUp)
            {
                moleTurn.rotation = LerpTowardsVector(relative, 7, 90);
            }
            else
            {
                // Angles below 180 are counterclockwise from up, so the head is held at the
                // +animationTurnAngleUp edge. Larger angles use the -animationTurnAngleUp edge, in
                // both cases measured from the graphic's up.
                if (moleTurnInput.localEulerAngles.z < 180)
                {
                    // rotate to right
                    moleTurn.rotation = LerpTowardsVector(RotateVector(playerGraphic.transform.up, animationTurnAngleUp), 7, 90);
                }
                else
                {
                    // rotate to left
                    moleTurn.rotation = LerpTowardsVector(RotateVector(playerGraphic.transform.up, -animationTurnAngleUp), 7, 90);
                }
            }
        }
        else
        {
            moleAnimator.SetBool("NearPlayer", false);

            // Out of range, the head eases back to the body's up direction at the fixed rate 7.
            Vector2 relative = playerGraphic.transform.up;
            var rotate = Quaternion.AngleAxis(Mathf.Atan2(relative.y, relative.x) * Mathf.Rad2Deg - 90, Vector3.forward);

            moleTurn.rotation = Quaternion.Slerp(moleTurn.rotation, rotate, Time.deltaTime * 7);
        }
    }

    private void UpdateAnimations()
    {

        // Same heading math as Patrolling, applied to the head only. Because it runs in
        // LateUpdate, it uses the target Patrolling chose this frame.
        Vector2 relative = nextPatrolpoint - new Vector2(transform.position.x, transform.position.y);
        var rotate = Quaternion.AngleAxis(Mathf.Atan2(relative.y, relative.x) * Mathf.Rad2Deg - 90, Vector3.forward);
        moleTurn.rotation = Quaternion.Slerp(moleTurn.rotation, rotate, Time.deltaTime * 7);
    }

    /// <summary>
    /// Converts a direction into a Z rotation: its Atan2 angle minus angleOffset, where 90 points
    /// the up axis along the vector. It returns one Slerp step from moleTurn's current rotation by
    /// deltaTime * lerpSpeed; callers must assign the result themselves.
    /// </summary>
    private Quaternion LerpTowardsVector(Vector2 targetVector, float lerpSpeed, float angleOffset)
    {
        Vector2 relative = targetVector;
        var rotate = Quaternion.AngleAxis(Mathf.Atan2(relative.y, relative.x) * Mathf.Rad2Deg - angleOffset, Vector3.forward);
        var rotation = Quaternion.Slerp(moleTurn.transform.rotation, rotate, Time.deltaTime * lerpSpeed);

        return rotation;
    }

    /// <summary>
    /// Rotates a 2D vector counterclockwise by the given degrees with the standard rotation matrix.
    /// For example, (0,1) rotated by 90 gives cos = 0 and sin = 1, so x = -1 and y = 0.
    /// </summary>
    public Vector2 RotateVector(Vector2 v, float degrees)
    {
        float sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
        float cos = Mathf.Cos(degrees * Mathf.Deg2Rad);

        float tx = v.x;
        float ty = v.y;
        v.x = (cos * tx) - (sin * ty);
        v.y = (sin * tx) + (cos * ty);

        return v;
    }

    private void OnDrawGizmos()
    {
        if (showGizmos)
        {
            // Editor-only visualisation of the patrol box, the current target, each point's
            // player-detection circle, the molehill range and the two edges of the head-turn cone.
            Gizmos.color = new Color(255, 0, 0, 0.2f);
            Gizmos.DrawCube(transform.position, patrolRange);

            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(nextPatrolpoint, 0.5f);

            foreach (var point in patrolPoints)
            {
                Gizmos.DrawWireSphere(point.transform.position, checkPlayerRange);
            }

            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(transform.position, molehillRange);

            Gizmos.color = Color.green;
            Gizmos.DrawRay(moleTurn.position, RotateVector(playerGraphic.transform.up, animationTurnAngleUp));
            Gizmos.DrawRay(moleTurn.position, RotateVector(playerGraphic.transform.up, -animationTurnAngleUp));
        }
    }
}
