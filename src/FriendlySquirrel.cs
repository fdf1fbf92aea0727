/*
 * Simulates a friendly squirrel that walks under gravity, turns at tagged trigger zones, creeps up
 * and down walls, and hops or leaps off walls to avoid colliders on the damage layer. Start
 * derives gravity and jump speed from jump height and apex time. Update fixes the speed magnitude
 * for ground or air, flips the graphic and runs a wall-slide grace timer. FixedUpdate patrols or
 * idles, but only when an animator is assigned. LateUpdate feeds the animator. The methods share
 * mode flags: changeDirection, slideWall, onWallJumpUp, onWallJumpHorizintal and wallSliding. The
 * horizontal target is lookDirection * moveSpeed, so the sign of both fields matters.
 */
using UnityEngine;

public class FriendlySquirrel : FriendlyAnimal
{
    [Header("Jump")]
    public float maxJumpHeight = 4;
    public float timeToJumpApex = .4f;
    public float accelerationTimeAirborne = .2f;

    [Header("Settings")]
    public bool patrol;
    public bool showGizmos;
    public bool ignorePlayer;
    /// <summary>
    /// Facing sign; Start turns 0 into 1, and the code afterwards only ever negates it.
    /// </summary>
    [Range(-1, 1)] public int lookDirection;

    [Header("WallSlide")]
    public float wallSlideSpeed = 3;

    [Header("FriendlySquirrel")]
    public GameObject friendlyAnimalGraphic;
    private Controller2D controller;
    private Transform playerTransform;
    private float gravity;
    private Vector3 velocity;

    [Header("Movement")]
    public float accelerationTimeGrounded;
    public float moveSpeed;
    /// <summary>
    /// Grounded speed magnitude captured in Start. moveSpeed itself carries a sign that the wall
    /// logic flips, and it is rebuilt from this value on the ground.
    /// </summary>
    float moveSpeedValue;
    public LayerMask whatIsTrigger;
    float velocityXSmoothing;
    private bool changeDirection;

    [Header("Patrolling")]
    public float turnTimerValue;
    public float playerInRange;
    public float playerInNear;
    float turnTimer;
    public float checkJumpLength;
    public float checkJumpPositionOffset2;
    private float jumpVelocity;
    private bool onJumpUp;
    public float wallSlideTimerValue;
    /// <summary>
    /// Grace period after leaving the ground during which CheckForSpikes may still start a slide
    /// down a wall.
    /// </summary>
    private float wallSlideTimer;

    private int wallDirX;
    private bool wallSliding;
    /// <summary>
    /// True while the squirrel is deliberately travelling down a wall, as opposed to wallSliding,
    /// which HandleWallSliding recomputes every step from collisions.
    /// </summary>
    private bool slideWall;

    [Header("WallJump")]
    public Vector2 wallJumpClimb;
    public Vector2 wallLeap;
    public float wallClimbTimerValue;
    public float checkDamageLength;
    public Vector2 checkDamageBoxSize;
    public Transform checkDamagePositionFront;
    public Transform checkDamagePositionBack;
    public LayerMask whatIsDamage;
    private float wallClimbTimer;
    public float wallLeapTimerValue;
    private float wallLeapTimer;
    private bool onWallJumpUp;
    private bool onWallJumpHorizintal;

    [Header("Animation")]
    public Animator squirrelAnimator;
    public float checkNearWallLength;




    public override KindOfAnimalType KindOfAnimal => KindOfAnimalType.Squirrel;

    private void OnDrawGizmos()
    {
        if (showGizmos)
        {
            Gizmos.DrawWireSphere(transform.position, playerInNear);
            Gizmos.DrawWireSphere(transform.position, playerInRange);
        }
    }

    public void Start()
    {
        turnTimer = turnTimerValue;

        controller = GetComponent<Controller2D>();
        playerTransform = FindObjectOfType<PlayerManager>().transform;
        moveSpeedValue = moveSpeed;

        // A zero facing would zero the horizontal target velocity and the ray directions, so it
        // defaults to facing right.
        if(lookDirection == 0)
        {
            lookDirection = 1;
        }

        // Kinematic jump setup: with maxJumpHeight 4 and timeToJumpApex 0.4, gravity = -(2*4)/0.16
        // = -50 and jumpVelocity = 50*0.4 = 20 units per second.
        gravity = -(2 * maxJumpHeight) / Mathf.Pow(timeToJumpApex, 2);
        jumpVelocity = Mathf.Abs(gravity) * timeToJumpApex;

        if (!patrol)
        {
            if(squirrelAnimator != null)
            {
                squirrelAnimator.SetBool("Sitting", true);
            }
            
        }
    }


    public override void Update()
    {
        if (controller.collisions.below)
        {
            // Keeps the sign chosen by the wall logic but resets the magnitude: moveSpeedValue on
            // the ground, a fixed 5 in the air. Mathf.Sign returns 1 for zero, so a speed zeroed
            // by Idle comes back positive.
            moveSpeed = moveSpeedValue * Mathf.Sign(moveSpeed);
        }
        else
        {
            moveSpeed = 5 * Mathf.Sign(moveSpeed);
        }

        base.Update();

        if (wallSliding)
        {
            // While sliding on a wall the graphic faces the wall side via wallDirX; otherwise it
            // faces lookDirection. The scale's magnitude is preserved.
            friendlyAnimalGraphic.transform.localScale = new Vector2(Mathf.Abs(friendlyAnimalGraphic.transform.localScale.x) * wallDirX,
                friendlyAnimalGraphic.transform.localScale.y);
        }
        else
        {
            friendlyAnimalGraphic.transform.localScale = new Vector2(Mathf.Abs(friendlyAnimalGraphic.transform.localScale.x) * lookDirection,
                friendlyAnimalGraphic.transform.localScale.y);
        }

        
        if (controller.collisions.below)
        {
            // Refilled on the ground and drained in the air, so the wall-slide start in
            // CheckForSpikes only fires within wallSlideTimerValue seconds of leaving a ledge.
            wallSlideTimer = wallSlideTimerValue;
        }
        else
        {
            wallSlideTimer -= Time.deltaTime;
        }
        
    }

    /// <summary>
    /// Movement runs in the fixed step, where Time.deltaTime returns the fixed timestep, so all
    /// timers and velocity integration in Patrolling advance per physics tick.
    /// </summary>
    private void FixedUpdate()
    {
        if (squirrelAnimator == null)
        {
            return;
        }

        if (patrol)
        {
            Patrolling();
        }
        else
        {
            Idle();
        }
    }

    private void LateUpdate()
    {
        if (squirrelAnimator != null)
        {
            UpdateAnimations();
        }
    }

    private void Patrolling()
    {
        // Player awareness only applies when grounded or on a wall slide. Within playerInRange the
        // squirrel faces the player; within playerInNear it also stops for this step while
        // touching ground or a wall, skipping movement entirely.
        if (Vector2.Distance(transform.position, playerTransform.position) < playerInRange)
        {
            if (controller.collisions.below || slideWall)
            {
                if (!ignorePlayer)
                {
                    if (Vector2.Distance(transform.position, playerTransform.position) > playerInNear)
                    {
                        lookDirection = transform.position.x < playerTransform.position.x ? 1 : -1;
                    }
                    else
                    {
                        lookDirection = transform.position.x < playerTransform.position.x ? 1 : -1;

                        if(controller.collisions.left || controller.collisions.right || controller.collisions.below)
                        {
                            return;
                        }
                    }
                }
            }
        }

        // During a turn the squirrel waits turnTimerValue seconds without calling Move, so no
        // gravity is applied. It then flips facing and cancels any wall jump.
        if (changeDirection)
        {
            turnTimer -= Time.deltaTime;

            velocity.x = 0;

            // turn around
            if(turnTimer < 0)
            {
                lookDirection *= -1;
                turnTimer = turnTimerValue;
                changeDirection = false;
                onWallJumpUp = false;
                onWallJumpHorizintal = false;

            }
        }
        else
        {
            // Order matters: the wall and spike checks and the triggers set the flags and speed
            // sign that Movement then turns into velocity for this step's Move.
            CheckForSpikes();

            CheckForTrigger();

            // actual movement after reaching endpoint or colliding
            Movement();

            controller.Move(velocity * Time.deltaTime, false);

            // After the move, vertical speed is cleared on floor or ceiling contact so gravity
            // does not accumulate. On a too-steep slope, part of gravity is added back along the
            // slope normal instead, so the squirrel keeps sliding.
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


    /// <summary>
    /// A non-patrolling squirrel only reacts while airborne: with moveSpeed zeroed the horizontal
    /// target is 0, so it just falls and settles. On the ground it does nothing.
    /// </summary>
    private void Idle()
    {
        if (!controller.collisions.below)
        {
            moveSpeed = 0;
            CalculateVelocity();
            controller.Move(velocity * Time.deltaTime, false);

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

    private void Movement()
    {
        // Runs before the velocity calculation so that walking into a wall arms the climb timer in
        // the same step.
        CheckForWallJump();

        // normal movement
        CalculateVelocity();

        // Runs after gravity is integrated so it can override the falling speed. It also sets
        // wallDirX, which the wall-jump branches below use in this same step.
        HandleWallSliding();

        // 45 degree jump
        if (onJumpUp)
        {
            velocity.y = jumpVelocity;
            print("onjump");
            onJumpUp = false;
        }

        // wall climb up
        if (onWallJumpUp)
        {
            wallClimbTimer -= Time.deltaTime;

            Vector2 rayStart = new Vector2(transform.position.x, controller.collider.bounds.min.y);
            RaycastHit2D groundCheck = Physics2D.Raycast(rayStart, Vector2.down, 0.05f, whatIsDamage);
            Debug.DrawRay(rayStart, Vector2.down * 0.5f, Color.green);

            // The hop off a wall fires when the climb timer runs out, on landing, or when damage
            // lies within 0.05 below the collider. With the wall on the right (wallDirX = 1) and
            // wallJumpClimb (3,10), velocity becomes (-3,10). A timer set to 0 by CheckForSpikes
            // fires on its first check.
            if (wallClimbTimer < 0 || controller.collisions.below || groundCheck)
            {
                velocity.x = wallJumpClimb.x * -wallDirX;
                velocity.y = wallJumpClimb.y;
                squirrelAnimator.SetTrigger("Wallhop");

                onWallJumpUp = false;
            }
        }

        // wall climb horizontal
        if (onWallJumpHorizintal)
        {
            wallLeapTimer -= Time.deltaTime;

            RaycastHit2D groundCheck = Physics2D.Raycast(new Vector2(transform.position.x, controller.collider.bounds.min.y),
                Vector2.down, 0.05f, whatIsDamage);

            bool overlap = Physics2D.OverlapBox(checkDamagePositionFront.position, checkDamageBoxSize,
                transform.rotation.eulerAngles.z, whatIsDamage);

            // Until the leap fires, horizontal speed is held at 0 so the squirrel waits at the
            // wall. It fires when the timer expires, when damage is directly below, or when the
            // front damage box overlaps something.
            if (wallLeapTimer < 0 || groundCheck || overlap)
            {
                velocity.x = wallLeap.x * -wallDirX;
                velocity.y = wallLeap.y;
                onWallJumpHorizintal = false;
                squirrelAnimator.SetTrigger("WallLeap");
                return;
            }
            else
            {
                velocity.x = 0;
            }
        }
    }

    private void CheckForTrigger()
    {
        // Triggers are sampled in a 0.5 radius and only acted on while touching ground or a wall.
        // Tag checks are independent, so one trigger can match at most one tag, but flags set
        // earlier in this method stay set.
        Collider2D trigger = Physics2D.OverlapCircle(transform.position, 0.5f, whatIsTrigger);

        if (trigger != null)
        {
            if (controller.collisions.below || controller.collisions.right || controller.collisions.left)
            {
                // A turn trigger only applies when facing against its direction, so crossing it
                // the other way is ignored.
                if ((trigger.gameObject.tag == "TurnRightTrigger" && lookDirection < 0) ||
                    (trigger.gameObject.tag == "TurnLeftTrigger" && lookDirection > 0))
                {
                    changeDirection = true;
                    onWallJumpUp = false;
                    onWallJumpHorizintal = false;
                }

                if (trigger.gameObject.tag == "WallLeapTrigger" && !onWallJumpHorizintal)
                {
                    lookDirection *= -1;
                    onWallJumpHorizintal = true;
                    wallLeapTimer = wallLeapTimerValue;

                    // just to make sure
                    onWallJumpUp = false;
                    slideWall = false;
                    print("wallLeap");

                }

                // down going move away from wall
                if (trigger.gameObject.tag == "WallClimbUpTrigger" && slideWall)
                {
                    // Negating both moveSpeed and lookDirection leaves the horizontal target
                    // unchanged: with look 1 and speed 4 the target is 4, and after both flips it
                    // is -1 * -4 = 4. Only the facing and the slide state change.
                    moveSpeed *= -1;
                    slideWall = false;
                    lookDirection *= -1;

                    // just to make sure
                    onWallJumpHorizintal = false;
                    onWallJumpUp = false;

                }

                // up going, move away from wall
                if (trigger.gameObject.tag == "WallClimbDownTrigger" && !slideWall)
                {
                    slideWall = true;
                    moveSpeed *= -1;

                    lookDirection *= -1;

                    // just to make sure
                    onWallJumpHorizintal = false;
                    onWallJumpUp = false;
                }
            }
        }

    }

    // For wall climbing up
    private void CheckForWallJump()
    {
        // Arms a climb only when the blocked side matches the facing, and never while another wall
        // jump is already in progress.
        if ((controller.collisions.right && lookDirection > 0) ||
            (controller.collisions.left && lookDirection < 0))
        {
            if (!onWallJumpUp && !onWallJumpHorizintal)
            {
                onWallJumpUp = true;
                wallClimbTimer = wallClimbTimerValue;
            }

        }
    }

    private void CheckForSpikes()
    {

        // check for wall in direction of movement
        Vector2 rayStart;
        // A forward ray from the bottom front corner detects a wall ahead within checkJumpLength.
        // A one-unit backward ray from the bottom rear corner confirms there is a wall behind,
        // telling a wall edge apart from a pit.
        if (lookDirection >= 0)
        {
            rayStart = new Vector2(controller.collider.bounds.max.x, controller.collider.bounds.min.y);
        }
        else
        {
            rayStart = new Vector2(controller.collider.bounds.min.x, controller.collider.bounds.min.y);
        }


        RaycastHit2D wallCheck = Physics2D.Raycast(rayStart, Vector2.right * lookDirection, checkJumpLength, controller.collisionMask);
        Debug.DrawRay(rayStart, Vector2.right * lookDirection * checkJumpLength, Color.green);


        // check for wall in -direction to check, wether its not a pit
        Vector2 rayStart2;
        if (lookDirection <= 0)
        {
            rayStart2 = new Vector2(controller.collider.bounds.max.x, controller.collider.bounds.min.y);
        }
        else
        {
            rayStart2 = new Vector2(controller.collider.bounds.min.x, controller.collider.bounds.min.y);
        }


        RaycastHit2D groundCheck = Physics2D.Raycast(rayStart2, Vector2.right * -lookDirection, 1, controller.collisionMask);
        Debug.DrawRay(rayStart2, Vector2.right * -lookDirection, Color.blue);


        // sliding down wall
        if (!controller.collisions.below && !wallCheck && !slideWall && groundCheck && wallSlideTimer > 0)
        {
            // Reversing moveSpeed flips the horizontal target back toward the wall the squirrel
            // just left, so it sticks to that wall and travels down it.
            moveSpeed *= -1;
            slideWall = true;

        }

        // deactive sliding down wall when below
        if (slideWall && controller.collisions.below)
        {
            // Landing ends the descent and restores the speed sign.
            moveSpeed *= -1;
            slideWall = false;
        }


        // if playerWallJump is active, do nothing
        if (onWallJumpHorizintal)
        {
            return;
        }

        // going down the wall
        if (slideWall)
        {
            // check if ground has spikes
            Vector2 rayStart3 = new Vector2(transform.position.x, controller.collider.bounds.min.y);
            // While descending, damage within 0.5 below triggers an escape. With the front box
            // clear and a wall within 5 units ahead it leaps across. Otherwise it flips and hops
            // back up at once, because wallClimbTimer = 0 fires on the next Movement.
            RaycastHit2D checkDamage = Physics2D.Raycast(rayStart3, Vector2.down, 0.5f, whatIsDamage);
            Debug.DrawRay(rayStart3, Vector2.down * 0.5f, Color.green);

            if (checkDamage)
            {
                bool overlap = Physics2D.OverlapBox(checkDamagePositionFront.position, checkDamageBoxSize, transform.rotation.eulerAngles.z, whatIsDamage);

                // change direction upwards if no spikes on other side
                RaycastHit2D checkNoWall = Physics2D.Raycast(transform.position, Vector2.right * lookDirection, 5f, controller.collisionMask);

                if (!overlap && checkNoWall)
                {
                    moveSpeed *= -1;

                    onWallJumpHorizintal = true;
                    wallLeapTimer = wallLeapTimerValue;
                    onWallJumpUp = false;
                    slideWall = false;
                    print("wallLeap");
                }

                // climb up wall if theres wall on other side and slam
                else
                {
                    moveSpeed *= -1;
                    lookDirection *= -1;

                    onWallJumpUp = true;
                    wallClimbTimer = 0;
                    slideWall = false;
                    print("wallchange");
                }
            }
        }

        // climbing the wall
        else if (wallSliding)
        {
            // check for spikes up;
            Vector2 rayStart4 = new Vector2(transform.position.x, controller.collider.bounds.max.y);
            RaycastHit2D wallCheckUp = Physics2D.Raycast(rayStart4, Vector2.up, 2f, whatIsDamage);
            Debug.DrawRay(rayStart4, Vector2.up, Color.green);

            bool overlap = Physics2D.OverlapBox(checkDamagePositionBack.position, checkDamageBoxSize, transform.rotation.eulerAngles.z, whatIsDamage);

            // While climbing with damage within 2 units above, it leaps sideways when the rear
            // damage box is clear. Otherwise it reverses and starts sliding back down.
            if (wallCheckUp)
            {
                // change direction horizontally if no spikes on other side
                if (!overlap)
                {
                    lookDirection *= -1;

                    onWallJumpHorizintal = true;
                    wallLeapTimer = wallLeapTimerValue;
                    onWallJumpUp = false;
                    slideWall = false;

                }
                // change direction downwards if wall on other side;
                else
                {
                    onWallJumpUp = false;
                    moveSpeed *= -1;
                    lookDirection *= -1;


                    slideWall = true;
                }

            }

        }
    }

    // for wall climbing down
    private void HandleWallSliding()
    {
        // wallDirX is -1 for a left contact and 1 otherwise, including when no wall is touched;
        // callers only rely on it while wallSliding is true.
        wallDirX = (controller.collisions.left) ? -1 : 1;
        wallSliding = false;

        if ((controller.collisions.left || controller.collisions.right))
        {

            // Wall sliding requires a side contact, being airborne and falling; the fall speed is
            // then held constant at wallSlideSpeed.
            if (!controller.collisions.below && velocity.y < 0)
            {
                wallSliding = true;
                velocity.y = -wallSlideSpeed;
            }

        }

        if (wallSliding)
        {
            squirrelAnimator.SetBool("Wall", true);
        }
        else
        {
            squirrelAnimator.SetBool("Wall", false);
        }
    }

    private void CalculateVelocity()
    {

        float targetVelocityX = lookDirection * moveSpeed;
        // Horizontal speed eases toward lookDirection * moveSpeed, using the grounded or airborne
        // smoothing time. Gravity is integrated every call, so callers must clear velocity.y on
        // contact.
        velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, (controller.collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);
        velocity.y += gravity * Time.deltaTime;

    }

    private void UpdateAnimations()
    {
        // airborn check
        squirrelAnimator.SetBool("IsAirborn", !controller.collisions.below);

        // walking check
        if (velocity.x != 0)
        {
            squirrelAnimator.SetBool("Walking", true);
        }
        else
        {
            squirrelAnimator.SetBool("Walking", false);
        }

        // Animation speed scales with horizontal speed; for example, 5 units per second plays the
        // walk at 2x.
        squirrelAnimator.SetFloat("Walk_Speed_Multiplier", Mathf.Abs(velocity.x / 2.5f));

        
        // near wall check
        RaycastHit2D wallCheck;
        // The near-wall probe points at the wall being slid on, otherwise along the facing.
        if (wallSliding)
        {
            wallCheck = Physics2D.Raycast(transform.position, Vector2.right * wallDirX, checkNearWallLength, controller.collisionMask);
            Debug.DrawRay(transform.position, Vector2.right * wallDirX * checkNearWallLength, Color.green);
        }        
        else
        {
            wallCheck = Physics2D.Raycast(transform.position, Vector2.right * lookDirection, checkNearWallLength, controller.collisionMask);
            Debug.DrawRay(transform.position, Vector2.right * lookDirection * checkNearWallLength, Color.green);
        }

        
        
        if (wallCheck)
        {
            squirrelAnimator.SetBool("NearWall", true);
        }
        else
        {
            squirrelAnimator.SetBool("NearWall", false);
        }
        
    }
}
