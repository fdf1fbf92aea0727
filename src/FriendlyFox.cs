/*
 * Drives a ground animal that walks in lookDirection, turns around at walls, at turn triggers and
 * at ledges with no landing in reach, and jumps gaps or at jump triggers. Start derives gravity
 * and jump speed and must run before the first patrol step. Update picks ground or air speed and
 * mirrors the graphic. In FixedUpdate, Patrol runs checks that raise the changeDirection and
 * onJumpUp flags, then consumes them in the same call before moving through the controller. When
 * patrol is off, Patrol never runs, so the animal stays in place and the animator is told it is
 * stationary.
 */
using UnityEngine;

public class FriendlyFox : FriendlyAnimal
{
    [Header("Settings")]
    public bool patrol;
    public bool showGizmos;

    [Range(-1, 1)]
    public int lookDirection;

    [Header("FriendlyAnimal")]

    public GameObject friendlyAnimalGraphic;

    public LayerMask whatIsPlayer;

    private Controller2D controller;

    private Vector2 velocity;

    [Header("Movement")]
    public float accelerationTimeAirborne = .2f;

    public float accelerationTimeGrounded = .1f;

    public float moveSpeed;

    public float normalSpeed;

    /// <summary>
    /// Negative value derived in Start, not set in the Inspector.
    /// </summary>
    private float gravity;

    private float velocityXSmoothing;


    /// <summary>
    /// checkJumpLength is the length of the downward ground probes. Offset1 places the ledge probe
    /// ahead of the collider's leading edge, and offset2 places the landing probe and sets the
    /// wall-ray length.
    /// </summary>
    public float checkJumpLength;

    public float checkJumpPositionOffset1;

    public float checkJumpPositionOffset2;

    public LayerMask whatIsTrigger;

    public float climbStepsVelocity;

    [Header("JumpBoost")]

    public float horizontalJumpBoostUp;

    public float horizontalJumpBoostDown;

    /// <summary>
    /// Set by a jump so JumpBoostDown can apply its horizontal push once on the way down.
    /// </summary>
    private bool jumpBoost;

    [Header("Jump")]
    public float maxJumpHeight;

    public float timeToJumpApex;

    private float maxJumpVelocity;

    /// <summary>
    /// Jump request raised by the checks and consumed or cleared later in Patrol.
    /// </summary>
    private bool onJumpUp;

    public float jumpSpeed;

    [Header("Patrolling")]

    private bool changeDirection;

    [Header("TurnAround")]
    public float turnAroundTimerValue;

    private float turnAroundTimer;

    private bool climbSteps;

    [Header("Animations")]
    public Animator foxAnimator;

    public override KindOfAnimalType KindOfAnimal { get { return KindOfAnimalType.Fox; } }

    // Start is called before the first frame update
    public void Start()
    {
        controller = GetComponent<Controller2D>();

        turnAroundTimer = turnAroundTimerValue;

        // From h = g·t²/2 and v = g·t: with maxJumpHeight 2 and timeToJumpApex 0.5, gravity = -4 /
        // 0.25 = -16 and maxJumpVelocity = 8.
        gravity = -(2 * maxJumpHeight) / Mathf.Pow(timeToJumpApex, 2);

        maxJumpVelocity = Mathf.Abs(gravity) * timeToJumpApex;

        if (lookDirection == 0)
        {
            lookDirection = 1;
        }

        if (patrol == false)
        {
            if (foxAnimator != null)
            {
                foxAnimator.SetBool("Stationary", true);
            }
        }
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        if (controller.collisions.below)
        {
            moveSpeed = normalSpeed;
        }
        else
        {
            moveSpeed = jumpSpeed;
        }

        // The x scale is |x| × −lookDirection, so facing right (1) gives a negative scale.
        friendlyAnimalGraphic.transform.localScale = new Vector2(Mathf.Abs(friendlyAnimalGraphic.transform.localScale.x) * -lookDirection, friendlyAnimalGraphic.transform.localScale.y);
    }

    /// <summary>
    /// In FixedUpdate, Unity's Time.deltaTime returns the fixed timestep, so the timers and motion
    /// in Patrol advance per physics step.
    /// </summary>
    private void FixedUpdate()
    {
        if (patrol)
        {
            Patrol();
        }
    }

    private void LateUpdate()
    {
        if (foxAnimator != null)
        {
            UpdateAnimations();
        }
    }

    private void Patrol()
    {
        Movement(lookDirection);

        CheckForObstacles();

        CheckForTrigger();

        CheckForJump();

        // While turning, the animal stands still, with no Move call and no gravity. Once the timer
        // runs out it flips, and any pending jump is dropped.
        if (changeDirection)
        {
            turnAroundTimer -= Time.deltaTime;

            velocity.x = 0;

            if (turnAroundTimer < 0)
            {
                lookDirection *= -1;

                turnAroundTimer = turnAroundTimerValue;

                changeDirection = false;

                onJumpUp = false;
            }
        }
        else
        {
            // The jump goes before CalculateVelocity, so its horizontal boost is the start value
            // that SmoothDamp then eases toward lookDirection × moveSpeed.
            if (onJumpUp)
            {
                JumpBoostUp();

                onJumpUp = false;
            }

            JumpBoostDown();

            CalculateVelocity();

            controller.Move(velocity * Time.deltaTime);

            // Landing or hitting a ceiling zeroes vertical speed, except when sliding down a
            // too-steep slope. There, the gravity share along the slope normal is added back so
            // the slide continues.
            if (controller.collisions.above || controller.collisions.below)
            {
                if (controller.collisions.slidingDownMaxSlope)
                {
                    velocity.y += controller.collisions.slopeNormal.y * -gravity * Time.deltaTime;
                }
                else
                {
                    velocity.y = 0;
                }
            }
        }
    }

    private void Movement(float lookDirection)
    {
        ClimbSteps();
    }

    private void ClimbSteps()
    { }

    /// <summary>
    /// While not climbing steps, a side collision in the facing direction asks for a turnaround.
    /// </summary>
    private void CheckForObstacles()
    {
        if (climbSteps == false)
        {
            if ((controller.collisions.right && lookDirection > 0) || (controller.collisions.left && lookDirection < 0))
            {
                changeDirection = true;
            }
        }
    }

    private void CheckForJump()
    {
        // The probe point sits at foot height just past the leading edge. If a downward ray finds
        // no ground there while grounded and not descending a slope, the animal stands at a ledge.
        Vector2 positionBeforePlatform;
        if (lookDirection >= 0)
        {
            positionBeforePlatform = new Vector2(controller.collider.bounds.max.x + checkJumpPositionOffset1 * lookDirection, controller.collider.bounds.min.y);
        }
        else
        {
            positionBeforePlatform = new Vector2(controller.collider.bounds.min.x + checkJumpPositionOffset1 * lookDirection, controller.collider.bounds.min.y);
        }

        RaycastHit2D noPlatformHit = Physics2D.Raycast(positionBeforePlatform, Vector2.down, checkJumpLength, controller.collisionMask);

        Debug.DrawRay(positionBeforePlatform, Vector2.down * checkJumpLength, Color.blue);
        if (!noPlatformHit && controller.collisions.below && !controller.collisions.descendingSlope)
        {
            Vector2 positionNextPlatform; // Gets the Position slightly after the while standing on the platform when x = 0 so it stands only on the next platform
            if (lookDirection >= 0)
            {
                positionNextPlatform = new Vector2(controller.collider.bounds.max.x + checkJumpPositionOffset2 * lookDirection, controller.collider.bounds.min.y);
            }
            else
            {
                positionNextPlatform = new Vector2(controller.collider.bounds.min.x + checkJumpPositionOffset2 * lookDirection, controller.collider.bounds.min.y);
            }

            // At a ledge, a second ray further ahead looks for a landing, and a horizontal ray
            // from the top leading corner looks for a wall. For example, offset1 0.1 and offset2 3
            // test for a drop 0.1 ahead and for ground 3 ahead.
            RaycastHit2D platformHit = Physics2D.Raycast(positionNextPlatform, Vector2.down, checkJumpLength, controller.collisionMask);

            Debug.DrawRay(positionNextPlatform, Vector2.down * checkJumpLength, Color.blue);

            Vector2 wallCheckRaycast;
            if (lookDirection >= 0)
            {
                wallCheckRaycast = new Vector2(controller.collider.bounds.max.x, controller.collider.bounds.max.y);
            }
            else
            {
                wallCheckRaycast = new Vector2(controller.collider.bounds.min.x, controller.collider.bounds.max.y);
            }

            RaycastHit2D wallHit = Physics2D.Raycast(wallCheckRaycast, Vector2.right * lookDirection, checkJumpPositionOffset2, controller.collisionMask);

            Debug.DrawRay(wallCheckRaycast, Vector2.right * lookDirection * checkJumpPositionOffset2, Color.blue);

            // With no landing or with a wall in the way, the animal stops and turns back;
            // otherwise it jumps the gap.
            if (!platformHit || wallHit)
            {
                velocity.x = velocity.y = 0;

                changeDirection = true;
            }
            else
            {
                onJumpUp = true;
            }
        }
    }

    private void CheckForTrigger()
    {
        // Only one trigger collider within 0.5 of the centre is used, and only while grounded. A
        // turn trigger fires only when the animal faces away from the side it names, for example
        // TurnRightTrigger while moving left.
        Collider2D hit = Physics2D.OverlapCircle(transform.position, 0.5f, whatIsTrigger);
        if (hit != null)
        {
            if (controller.collisions.below)
            {
                if ((hit.gameObject.tag == "TurnRightTrigger" && lookDirection < 0) || (hit.gameObject.tag == "TurnLeftTrigger" && lookDirection > 0))
                {
                    changeDirection = true;
                }
                else if (hit.gameObject.tag == "JumpTrigger")
                {
                    onJumpUp = true;
                }
            }
        }
    }

    private void JumpBoostDown()
    {
        // Fires once, on the first airborne frame after the apex, replacing horizontal speed with
        // the downward boost.
        if (velocity.y < 0 && jumpBoost && !controller.collisions.below)
        {
            velocity.x = horizontalJumpBoostDown * lookDirection;

            jumpBoost = false;
        }
    }

    public void JumpBoostUp()
    {
        jumpBoost = true;

        // When sliding down a too-steep slope, the jump follows the slope normal unless the animal
        // faces into it. For example, normal (0.6, 0.8) with speed 8 gives (4.8, 6.4); facing -1
        // against a normal with positive x skips the jump.
        if (controller.collisions.slidingDownMaxSlope)
        {
            if (lookDirection != -Mathf.Sign(controller.collisions.slopeNormal.x))
            { // not jumping against max slope
                velocity.y = maxJumpVelocity * controller.collisions.slopeNormal.y;
                velocity.x = maxJumpVelocity * controller.collisions.slopeNormal.x;
            }
        }
        else
        {
            // The jump speed is added to the current vertical speed rather than replacing it.
            velocity.y += maxJumpVelocity;

            velocity.x = horizontalJumpBoostUp * lookDirection;

            if (foxAnimator != null)
            {
                foxAnimator.SetTrigger("JumpTrigger");
            }
        }
    }

    private void CalculateVelocity()
    {
        // Target speed uses normalSpeed on the ground or jumpSpeed in the air, as chosen in
        // Update.
        float targetVelocityX = lookDirection * moveSpeed;

        velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, (controller.collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);

        velocity.y += gravity * Time.deltaTime;
    }

    private void UpdateAnimations()
    {
        foxAnimator.SetBool("IsAirborne", !controller.collisions.below);

        // The fall trigger is set again on every frame spent falling in the air.
        if (!controller.collisions.below && velocity.y < 0)
        {
            foxAnimator.SetTrigger("FallTrigger");
        }

        if (velocity.x != 0)
        {
            foxAnimator.SetBool("Walking", true);
        }
        else
        {
            foxAnimator.SetBool("Walking", false);
        }

        // Animation speed scales with horizontal speed: 6 units per second plays at 2×.
        foxAnimator.SetFloat("Walk_Speed_Multiplier", Mathf.Abs(velocity.x / 3));
    }
}
