/*
 * Runs a 2D enemy as a four-state machine: patrol, a timed pause before reversing, lobbing a
 * projectile at the player, and running away. Each FixedUpdate step first runs the current state's
 * method, which sets velocity, moveSpeed and one-shot jump or wall-jump flags. FixedUpdate then
 * applies those flags, moves the Controller2D and clears vertical speed on floor or ceiling
 * contact. Update handles death, water, ground versus air speed, sprite facing and contact damage,
 * and LateUpdate copies the result into the Animator. A shot is split in two: RangeAttack fires an
 * animation trigger and sets shoot, and the public StartRangeAttack launches the projectile and
 * clears it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// currentHealthPoints, maxHealthPoints, getDamageSound and dieSound are inherited. GetDamage and
/// Die override base members.
/// </summary>
public class EnemySquirrel : EnemyAnimals
{
    /// <summary>
    /// TurnAround is a timed stop that ends by flipping lookDirection and returning to Patrolling.
    /// </summary>
    private enum SquirrelAI { Patrolling, TurnAround, RangeAttack, RunAway}
    [Header("Settings")]
    public bool showGizmos;
    /// <summary>
    /// Sign of the horizontal target speed (lookDirection * moveSpeed) and of the forward casts.
    /// The graphic's x scale is set to -lookDirection. A value of 0 gives a target speed of zero.
    /// </summary>
    [Range(-1,1)] public int lookDirection;

    [Header("Player")]
    public GameObject enemyGraphic;
    public LayerMask whatIsPlayer;
    public LayerMask whatIsHitable;

    private Controller2D controller;
    private Transform player;

    [Header("Movement")]
    public float accelerationTimeGrounded = .1f;
    public float moveSpeed = 6;
    public LayerMask whatIsWater;
    /// <summary>
    /// Current state. It is read only by the switch in FixedUpdate and changed by the state
    /// methods, CheckForJump and Movement.
    /// </summary>
    private SquirrelAI squirrelStates;

    [Header("Jump")]
    public float maxJumpHeight = 4;
    public float timeToJumpApex = .4f;
    public float accelerationTimeAirborne = .2f;

    private float gravity;
    /// <summary>
    /// Shared between Update, which uses it only for the fall after death, and FixedUpdate, which
    /// uses it otherwise. Knockback from GetDamage is written straight into it.
    /// </summary>
    private Vector3 velocity;
    private Vector2 directionalInput;

    public LayerMask whatIsTrigger;

    private float velocityXSmoothing;
    private bool changeDirection;

    public float checkJumpLength;
    public float checkJumpPositionOffset2;
    private float jumpVelocity;
    /// <summary>
    /// One-shot request set by CheckForJump and consumed by the next FixedUpdate after the state
    /// method runs.
    /// </summary>
    private bool onJumpUp;

    [Header("RangeAttack")]
    public EnemySquirrelProjectile projectile;

    private Vector3 targetPosition;
    /// <summary>
    /// True from the moment the attack animation is triggered until StartRangeAttack runs. While it
    /// is set, RangeAttack makes no decisions.
    /// </summary>
    private bool shoot;

    [Header("WallJump")]
    public Vector2 wallJumpClimb;
    public Vector2 wallLeap;

    public float wallClimbTimerValue;
    /// <summary>
    /// Counts down in FixedUpdate while onWallJumpUp is set. The climb fires once it drops below 0.
    /// </summary>
    private float wallClimbTimer;
    public float wallLeapTimerValue;
    /// <summary>
    /// Counts down while onWallJumpHorizintal is set. Until it expires, or a damage layer is
    /// detected, velocity.x is held at 0.
    /// </summary>
    private float wallLeapTimer;

    private bool onWallJumpUp;
    private bool onWallJumpHorizintal;
    public LayerMask whatIsDamage;

    public float checkDamageLength;
    public Vector2 checkDamageBoxSize;
    public Transform checkDamagePositionFront;
    public Transform checkDamagePositionBack;

    [Header("WallSlide")]
    public float wallSlideSpeed = 3;
    public float wallSlideTimerValue;
    private float wallSlideTimer;
    /// <summary>
    /// -1 when touching a wall on the left, otherwise 1, even with no wall at all. Wall jumps push
    /// along -wallDirX, away from the wall.
    /// </summary>
    private int wallDirX;
    private bool wallSliding;
    /// <summary>
    /// Set while moveSpeed's sign is reversed for sliding down a wall edge. Each set and clear in
    /// CheckForSpikes and CheckForTrigger pairs with a moveSpeed sign flip.
    /// </summary>
    private bool slideWall;
    [Header("Patrolling")]
    public float patrolSpeed;

    [Header("TurnAround")]
    public float turnAroundTimerValue;
    private float turnAroundTimer;
    [Header("RangeAttack")]
    public float rangeAttackRange;
    public float attackSoeed;
    public float rangeAttackTimerValue;
    private float rangeAttackTimer;
    public Transform attackTransform;
    public float nutTime;
    public float knockBackAmount;
    public float damageAmount;

    [Header("Combat")]
    public float accelerationTimeStun;
    public float stunTime;
    /// <summary>
    /// While above 0, FixedUpdate skips the state machine and only decays the knockback.
    /// </summary>
    private float stunTimer;
    public ParticleSystem getDamageEffect;
    private bool die;
    public Image healthBar;
    public Image healthbarHolder;

    [Header("RunAway")]
    public float runAwayRange;
    public float runAwaySpeed;

    [Header("Animation")]
    public Animator squirrelAnimator;
    public float checkNearWallLength;



    /// <summary>
    /// Editor-only drawing. The front and back damage transforms must be assigned whenever
    /// showGizmos is on.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (showGizmos)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(checkDamagePositionFront.position, checkDamageBoxSize);
            Gizmos.DrawWireSphere(transform.position, runAwayRange);

            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, rangeAttackRange);
            if (player != null)
            {
                Gizmos.DrawRay(transform.position, (player.transform.position - transform.position).normalized * rangeAttackRange);
            }

            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(checkDamagePositionBack.position, checkDamageBoxSize);
        }
    }

    void Start()
    {
        controller = GetComponent<Controller2D>();
        // Requires a PlayerManager in the scene when Start runs; otherwise .transform is taken on
        // null.
        player = FindObjectOfType<PlayerManager>().transform;

        squirrelStates = SquirrelAI.Patrolling;

        turnAroundTimer = turnAroundTimerValue;
        rangeAttackTimer = rangeAttackTimerValue;
        // Starts positive, so the System.Math.Sign in Update yields 1 until a wall-slide flip
        // makes it negative.
        moveSpeed = patrolSpeed;

        currentHealthPoints = maxHealthPoints;

        // Jump physics derived from apex height and time. For example, with maxJumpHeight 4 and
        // timeToJumpApex 0.4: gravity = -8 / 0.16 = -50, and jumpVelocity = 50 * 0.4 = 20.
        gravity = -(2 * maxJumpHeight) / Mathf.Pow(timeToJumpApex, 2);
        jumpVelocity = Mathf.Abs(gravity) * timeToJumpApex;
    }

    void Update()
    {
        // After Die, the body keeps falling under gravity. On the frame it lands, this script, the
        // controller and its collider are disabled, and the Move call still runs for that frame.
        if (die)
        {
            if (controller.collisions.below)
            {
                this.enabled = false;
                controller.enabled = false;
                controller.collider.enabled = false;
            }
            velocity.y += Time.deltaTime * gravity;
            controller.Move(velocity * Time.deltaTime);
            return;
        }


        // Touching anything on the whatIsWater layer within 0.2 units kills the squirrel. The
        // early return above stops Die from running again.
        if (Physics2D.OverlapCircle(transform.position, .2f, whatIsWater))
        {
            Die();
        }

        // Moves on the ground at patrolSpeed (runAwaySpeed while running away) and in the air at a
        // fixed 5, keeping the sign of moveSpeed. The sign is the wall-slide reversal that
        // CheckForSpikes flips. A moveSpeed of 0 set by a state change stays 0.
        if (controller.collisions.below)
        {
            moveSpeed = (squirrelStates == SquirrelAI.RunAway ? runAwaySpeed : patrolSpeed) * System.Math.Sign(moveSpeed);
        }
        else
        {
            moveSpeed = 5 * System.Math.Sign(moveSpeed);
        }

        if (wallSliding)
        {
            // While wall sliding, the graphic faces by wall side instead of lookDirection.
            // Mathf.Abs keeps the scale magnitude and replaces only the sign.
            enemyGraphic.transform.localScale = new Vector2(Mathf.Abs(enemyGraphic.transform.localScale.x) * -(wallDirX), enemyGraphic.transform.localScale.y);
        }
        else
        {
            enemyGraphic.transform.localScale = new Vector2(Mathf.Abs(enemyGraphic.transform.localScale.x) * -(lookDirection), enemyGraphic.transform.localScale.y);
        }

        if (controller.collisions.below)
        {
            // Refilled on the ground and drained in the air, so CheckForSpikes only starts an edge
            // slide within wallSlideTimerValue seconds of leaving the ground.
            wallSlideTimer = wallSlideTimerValue;
        }
        else
        {
            wallSlideTimer -= Time.deltaTime;
        }
        // Runs every rendered frame, so an overlapping player receives GetDamage once per frame
        // for as long as the overlap lasts.
        DoDamage();
    }

    private void FixedUpdate()
    {
        if (die)
        {
            return;
        }
        // Stunned: horizontal speed eases to 0 over accelerationTimeStun while gravity still
        // applies. The state, jump and wall-jump logic below is skipped, so their flags wait until
        // the stun ends.
        if (stunTimer > 0)
        {
            velocity.x = Mathf.SmoothDamp(velocity.x, 0, ref velocityXSmoothing, accelerationTimeStun);
            velocity.y += gravity * Time.deltaTime;
            controller.Move(velocity * Time.deltaTime);
            stunTimer -= Time.deltaTime;
            return;
        }
        // Runs before the flag handling below, so a flag set by CheckForJump or CheckForSpikes in
        // this call takes effect in the same physics step.
        switch (squirrelStates)
        {
            case SquirrelAI.Patrolling:
                Patrolling();
                break;
            case SquirrelAI.TurnAround:
                TurnAround();
                break;

            case SquirrelAI.RangeAttack:
                RangeAttack();
                break;
            case SquirrelAI.RunAway:
                RunAway();
                break;
        }

        // Overwrites vertical speed rather than adding to it.
        if (onJumpUp)
        {
            velocity.y = jumpVelocity;
            print("onjump");
            onJumpUp = false;
        }
        // Fires when the timer runs out, when grounded, or when a whatIsDamage collider lies
        // within 0.05 below. The result is wallJumpClimb, with x pointing away from the wall side.
        if (onWallJumpUp)
        {
            wallClimbTimer -= Time.deltaTime;

            Vector2 bottom = new Vector2(transform.position.x, controller.collider.bounds.min.y);
            RaycastHit2D groundFront = Physics2D.Raycast(bottom, Vector2.down, .05f, whatIsDamage);
            Debug.DrawRay(bottom, Vector2.down * .5f, Color.green);

            if (wallClimbTimer < 0 || controller.collisions.below || groundFront)
            {

                velocity.x = wallJumpClimb.x * -wallDirX;
                velocity.y = wallJumpClimb.y;
                squirrelAnimator.SetTrigger("Wallhop");
                onWallJumpUp = false;
            }
        }

        // Holds the squirrel against the wall (x = 0) until the timer runs out or damage is found
        // below or in the front box. It then leaps with wallLeap, with x pointing away from the
        // wall.
        if (onWallJumpHorizintal)
        {
            wallLeapTimer -= Time.deltaTime;
            Vector2 bottomBack = new Vector2(transform.position.x, controller.collider.bounds.min.y);
            RaycastHit2D groundBack = Physics2D.Raycast(bottomBack, Vector2.down, .05f, whatIsDamage);
            bool spikeFront = Physics2D.OverlapBox(checkDamagePositionFront.position,
                checkDamageBoxSize, transform.rotation.eulerAngles.z, whatIsDamage);


            if (wallLeapTimer < 0 || groundBack || spikeFront)
            {
                velocity.x = wallLeap.x * -wallDirX;
                velocity.y = wallLeap.y;
                onWallJumpHorizintal = false;
                squirrelAnimator.SetTrigger("WallLeap");
            }
            else
            {
                velocity.x = 0;
            }
        }
        controller.Move(velocity * Time.deltaTime);

        // Landing or hitting a ceiling zeroes vertical speed so gravity does not build up. On a
        // slope too steep to stand on, only the normal-scaled part of gravity is cancelled, so the
        // squirrel keeps sliding.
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

    private void LateUpdate()
    {
        if (squirrelAnimator != null)
        {
            UpdateAnimations();
        }
    }

    /// <summary>
    /// CheckForTrigger must run before Movement, because Movement consumes the changeDirection flag
    /// it sets in this same call.
    /// </summary>
    private void Patrolling()
    {
        CheckForSpikes();
        CheckForTrigger();
        Movement();


        // Runs after Movement, so it can override a TurnAround that Movement just set. The switch
        // to attacking waits for footing on the ground or a wall.
        if (CheckForPlayer(rangeAttackRange))
        {
            if (controller.collisions.below || wallSliding)
            {
                squirrelStates = SquirrelAI.RangeAttack;
                moveSpeed = 0;
                velocity.x = 0;
                onJumpUp = false;
                onWallJumpUp = false;
                onWallJumpHorizintal = false;
            }
        }
    }

    /// <summary>
    /// The player check does not return, so on the frame the timer expires the state is still set
    /// back to Patrolling.
    /// </summary>
    private void TurnAround()
    {
        if (CheckForPlayer(rangeAttackRange))
        {

            squirrelStates = SquirrelAI.RangeAttack;
            moveSpeed = 0;
            velocity.y = 0;
        }
        turnAroundTimer -= Time.deltaTime;

        // The timer is refilled only here, so a pause cut short by an attack resumes with the time
        // left. Setting moveSpeed to a positive patrolSpeed also drops any negative sign from a
        // wall slide.
        if (turnAroundTimer <= 0)
        {
            lookDirection *= -1;
            squirrelStates = SquirrelAI.Patrolling;
            turnAroundTimer = turnAroundTimerValue;
            moveSpeed = patrolSpeed;
            onWallJumpHorizintal = false;
            onWallJumpUp = false;
        }
        CalculateVelocity();
    }
    private void DoDamage()
    {
        // The contact box is the transform's local scale shrunk by 0.1 on each axis, centred on
        // the squirrel and rotated by its z angle. Only one collider on whatIsPlayer is returned.
        Collider2D player = Physics2D.OverlapBox(transform.position,
        new Vector2(transform.localScale.x - .1f, transform.localScale.y - .1f), transform.localEulerAngles.z, whatIsPlayer);


        if (player != null)
        {
            IDamage playerDamage = player.GetComponent<IDamage>();
            if (playerDamage != null)
            {
                // Knockback points from the squirrel toward the player, with length
                // knockBackAmount.
                Vector2 attack = (player.transform.position - transform.position).normalized * knockBackAmount;
                playerDamage.GetDamage(damageAmount, attack);
            }
        }
    }
    private void RangeAttack()
    {
        // Decisions are frozen while a projectile is in flight or a shot animation is pending.
        if (!projectile.shooting && !shoot)
        {
            // Points away from the player, so entering RunAway moves the squirrel off in that
            // direction with no further change.
            lookDirection = transform.position.x < player.position.x ? -1 : 1;
            if (!CheckForPlayer(rangeAttackRange))
            {
                squirrelStates = SquirrelAI.Patrolling;
                changeDirection = false;
                moveSpeed = patrolSpeed;
                return;
            }
            // Switches to RunAway, but the attack timer below still counts down in this call and
            // can queue a shot.
            if (CheckForPlayer(runAwayRange))
            {
                squirrelStates = SquirrelAI.RunAway;
                moveSpeed = runAwaySpeed;
                onWallJumpUp = false;
                onWallJumpHorizintal = false;
            }
            rangeAttackTimer -= Time.deltaTime;
            // Only triggers the animation. The projectile is launched when StartRangeAttack is
            // called, and the timer is refilled there rather than here.
            if (rangeAttackTimer <= 0)
            {
                squirrelAnimator.SetTrigger("Attack_Down");
                shoot = true;
            }
        }


        // On a wall the squirrel is held in place. Otherwise it eases to a stop under gravity.
        if (wallSliding)
        {
            velocity.y = 0;
            velocity.x = 0;
        }
        else
        {
            float targetVelocityX = 0;
            velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing,
                (controller.collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);
            velocity.y += gravity * Time.deltaTime;
        }
    }

    /// <summary>
    /// Public launch step, paired with the shoot flag. It aims at where the player is at this
    /// moment, not where the player will be.
    /// </summary>
    public void StartRangeAttack()
    {
        shoot = false;
        projectile.gameObject.SetActive(true);
        projectile.transform.position = attackTransform.position;
        targetPosition = player.position;
        // Clears contact flags left from the projectile's previous flight before it is given a new
        // velocity.
        projectile.controller.collisions.below = false;
        projectile.controller.collisions.above = false;
        projectile.controller.collisions.left = false;
        projectile.controller.collisions.right = false;
        projectile.shooting = true;
        rangeAttackTimer = rangeAttackTimerValue;
        // Aims so the projectile reaches the target after nutTime seconds, under the projectile's
        // own gravity.
        projectile.velocity = CalculateRangeAttackVelocity(targetPosition, attackTransform.position, projectile.gravity, nutTime);
        Debug.DrawRay(targetPosition, Vector2.up);
    }
    /// <summary>
    /// Dead squirrels ignore hits. The knockback replaces the current velocity and starts a stun of
    /// stunTime seconds.
    /// </summary>
    public override void GetDamage(float damage, Vector2 knockBack)
    {
        if (die) return;
        base.GetDamage(damage, knockBack);
        velocity = knockBack;
        stunTimer = stunTime;
        squirrelAnimator.SetTrigger("Stun");
        getDamageEffect.Play();

        // The bar shows the fraction of health left, as updated by the base call.
        healthBar.fillAmount = currentHealthPoints / maxHealthPoints;

        getDamageSound.Post(this.gameObject);
    }

    /// <summary>
    /// Only sets the flag and the effects. The fall and the disabling happen in Update.
    /// </summary>
    public override void Die()
    {
        squirrelAnimator.SetTrigger("Die");
        healthbarHolder.gameObject.SetActive(false);
        die = true;
        dieSound.Post(this.gameObject);
    }

    /// <summary>
    /// Unlike Patrolling, this state checks for ledge jumps but never reads turn triggers.
    /// </summary>
    private void RunAway()
    {
        CheckForJump();
        CheckForSpikes();
        Movement();


        // Uses a plain overlap with no line-of-sight test, unlike CheckForPlayer. The switch back
        // to attacking waits for footing on the ground or a wall.
        if (!Physics2D.OverlapCircle(transform.position, runAwayRange, whatIsPlayer))
        {
            if (controller.collisions.below || wallSliding)
            {
                squirrelStates = SquirrelAI.RangeAttack;
                moveSpeed = 0;
                velocity.x = 0;
                onJumpUp = false;
                onWallJumpUp = false;
                onWallJumpHorizintal = false;
            }
        }
    }

    /// <summary>
    /// Ballistic launch speed for a fixed flight time. Horizontal speed is horizontal distance /
    /// time, and vertical speed is dy / time + 0.5 * |g| * time. Example: target 6 right and 2 up,
    /// time 1, |g| 10 gives (6, 7), and y after 1 second is 7 - 5 = 2.
    /// </summary>
    Vector2 CalculateRangeAttackVelocity(Vector3 target, Vector3 origin, float projectileGravity, float time)
    {
        Vector3 distance = target - origin;
        Vector3 distanceXZ = distance;
        distanceXZ.y = 0;

        float sY = distance.y;
        float sXZ = distanceXZ.magnitude / time;

        float vXZ = sXZ;
        float vY = sY / time + 0.5f * Mathf.Abs(projectileGravity) * time;

        Vector2 result = distanceXZ.normalized;
        result *= vXZ;
        result.y = vY;

        return result;
    }

    /// <summary>
    /// Wall-jump detection runs before HandleWallSliding recomputes wallDirX, so a climb set here
    /// uses the wallDirX that is current when it fires in FixedUpdate.
    /// </summary>
    private void Movement()
    {
        CheckForWallJump();

        CalculateVelocity();
        HandleWallSliding();

        if (changeDirection)
        {
            changeDirection = false;
            velocity.x = 0;
            squirrelStates = SquirrelAI.TurnAround;
            moveSpeed = 0;
        }
    }
    /// <summary>
    /// Arms a climb only when blocked on the side the squirrel is heading, and only if no wall jump
    /// is already pending.
    /// </summary>
    private void CheckForWallJump()
    {
        if ((controller.collisions.right && lookDirection > 0) || (controller.collisions.left && lookDirection < 0))
        {
            if (!onWallJumpUp && !onWallJumpHorizintal)
            {
                onWallJumpUp = true;
                wallClimbTimer = wallClimbTimerValue;
            }

        }
    }
    /// <summary>
    /// Called only while running away. It decides between jumping a gap and turning back at a
    /// ledge.
    /// </summary>
    private void CheckForJump()
    {

        Vector2 bottom = new Vector2(transform.position.x, controller.collider.bounds.min.y);
        RaycastHit2D groundFront = Physics2D.Raycast(bottom, Vector2.down, checkJumpLength, controller.collisionMask);
        Debug.DrawRay(bottom, Vector2.down * checkJumpLength, Color.blue);

        // Reached at a ledge: there is no ground under the centre within checkJumpLength while
        // still grounded and not descending a slope.
        if (!groundFront && controller.collisions.below && !controller.collisions.descendingSlope)
        {
            Vector2 bottomCheckPosition;

            if (lookDirection >= 0)
            {
                // Probes checkJumpPositionOffset2 beyond the leading edge for ground to land on.
                bottomCheckPosition = new Vector2(controller.collider.bounds.max.x + checkJumpPositionOffset2 * lookDirection, controller.collider.bounds.min.y);
            }
            else
            {
                bottomCheckPosition = new Vector2(controller.collider.bounds.min.x + checkJumpPositionOffset2 * lookDirection, controller.collider.bounds.min.y);
            }
            RaycastHit2D groundBack = Physics2D.Raycast(bottomCheckPosition, Vector2.down, checkJumpLength, controller.collisionMask);
            Debug.DrawRay(bottomCheckPosition, Vector2.down * checkJumpLength, Color.blue);

            Vector2 sideCheckPosition;
            if (lookDirection >= 0)
            {
                sideCheckPosition = new Vector2(controller.collider.bounds.max.x, controller.collider.bounds.max.y);
            }
            else
            {
                sideCheckPosition = new Vector2(controller.collider.bounds.min.x, controller.collider.bounds.max.y);
            }
            // Casts forward from the top leading corner to find a wall at head height.
            RaycastHit2D sideHead = Physics2D.Raycast(sideCheckPosition, Vector2.right * lookDirection, checkJumpPositionOffset2, controller.collisionMask);
            Debug.DrawRay(sideCheckPosition, Vector2.right * lookDirection * checkJumpPositionOffset2, Color.blue);


            // With no landing ground ahead, or a wall at head height, the squirrel stops and
            // pauses instead of jumping.
            if (!groundBack || sideHead)
            {
                squirrelStates = SquirrelAI.TurnAround;
                velocity.x = velocity.y = 0;
                moveSpeed = 0;
                return;
            }

            onJumpUp = true;

        }
    }

    /// <summary>
    /// Handles sliding down a wall edge and the escapes from damage layers during that slide or a
    /// wall slide. It works by flipping the signs of moveSpeed and lookDirection and queuing wall
    /// jumps.
    /// </summary>
    private void CheckForSpikes()
    {

        Vector2 frontLowPos = lookDirection < 0 ? new Vector2(controller.collider.bounds.min.x, controller.collider.bounds.min.y) : new Vector2(controller.collider.bounds.max.x, controller.collider.bounds.min.y);
        RaycastHit2D frontLow = Physics2D.Raycast(frontLowPos, Vector2.right * lookDirection, checkJumpLength, controller.collisionMask);

        Vector2 backLowPos = lookDirection <= 0 ? new Vector2(controller.collider.bounds.max.x, controller.collider.bounds.min.y) : new Vector2(controller.collider.bounds.min.x, controller.collider.bounds.min.y);
        RaycastHit2D backLow = Physics2D.Raycast(backLowPos, Vector2.right * -lookDirection, 1, controller.collisionMask);
        Debug.DrawRay(backLowPos, Vector2.right * -lookDirection, Color.green);

        // Starts an edge slide: airborne, nothing within checkJumpLength ahead, a surface within 1
        // unit behind, and recently left the ground. Reversing moveSpeed's sign moves the squirrel
        // back toward that surface.
        if (!controller.collisions.below && !frontLow && !slideWall && backLow && wallSlideTimer > 0)
        {
            moveSpeed *= -1;
            slideWall = true;
        }

        // On landing, the reversal is undone so ground movement heads along lookDirection again.
        if (slideWall && controller.collisions.below)
        {
            moveSpeed *= -1;
            slideWall = false;
        }

        // While a leap is pending, no new wall decision is made.
        if (onWallJumpHorizintal)
        {
            return;
        }


        // While edge-sliding, a damage layer within 0.5 below triggers an escape.
        if (slideWall)
        {
            Vector2 checkDamageBottom = new Vector2(transform.position.x, controller.collider.bounds.min.y);
            RaycastHit2D checkDamageBottomFront = Physics2D.Raycast(checkDamageBottom, Vector2.down, .5f, whatIsDamage);
            Debug.DrawRay(checkDamageBottom, Vector2.down * .5f, Color.green);
            //If Bottom front are spikes
            if (checkDamageBottomFront)
            {
                bool spikeAtBack = Physics2D.OverlapBox(checkDamagePositionFront.position,
                    checkDamageBoxSize, transform.rotation.eulerAngles.z, whatIsDamage);

                RaycastHit2D wallInfront = Physics2D.Raycast(transform.position, Vector2.right * lookDirection, 5, controller.collisionMask);


                // With a wall within 5 units ahead and no damage in the front box, the squirrel
                // leaps across. Otherwise it reverses and climbs back up.
                if (!spikeAtBack && wallInfront)
                {
                    moveSpeed *= -1;
                    onWallJumpHorizintal = true;
                    wallLeapTimer = wallLeapTimerValue;
                    onWallJumpUp = false;
                    slideWall = false;
                    print("wallLeap");
                }
                else
                {
                    moveSpeed *= -1;
                    lookDirection *= -1;
                    onWallJumpUp = true;
                    // A zero timer goes negative on its first decrement, so the climb fires in the
                    // same FixedUpdate that called this.
                    wallClimbTimer = 0f;
                    slideWall = false;
                    print("wallchange");
                }
            }
        }

        else if (wallSliding)
        {
            // wallSliding here still holds the value from the previous step's HandleWallSliding,
            // which runs later in Movement. Damage within 2 units above triggers an escape.
            Vector2 checkDamageTop = new Vector2(transform.position.x, controller.collider.bounds.max.y);
            RaycastHit2D checkDamageTopFront = Physics2D.Raycast(checkDamageTop, Vector2.up, 2, whatIsDamage);
            Debug.DrawRay(checkDamageTop, Vector2.up, Color.green);

            bool spikeAtFront = Physics2D.OverlapBox(checkDamagePositionBack.position,
                    checkDamageBoxSize, transform.rotation.eulerAngles.z, whatIsDamage);

            if (checkDamageTopFront)
            {

                // If the back box is clear, the squirrel reverses and leaps off the wall.
                // Otherwise it switches to an edge slide back down.
                if (!spikeAtFront)
                {
                    lookDirection *= -1;

                    onWallJumpHorizintal = true;
                    wallLeapTimer = wallLeapTimerValue;
                    onWallJumpUp = false;
                    slideWall = false;
                    print("wallLeap");
                }
                else
                {
                    onWallJumpUp = false;
                    moveSpeed *= -1;
                    lookDirection *= -1;
                    slideWall = true;
                    print("slideWall");
                }
            }
        }
    }

    /// <summary>
    /// Reads one marker collider within 0.5 units, acted on only while touching the ground or a
    /// wall. The tag decides whether to turn around, queue a leap, or start or end an edge slide.
    /// </summary>
    private void CheckForTrigger()
    {
        Collider2D trigger = Physics2D.OverlapCircle(transform.position, .5f, whatIsTrigger);
        if (trigger != null)
        {
            if (controller.collisions.below || controller.collisions.right || controller.collisions.left)
            {
                // && binds tighter than ||, so each tag pairs with its own direction test. A turn
                // fires only when heading the opposite way to the one the trigger names.
                if (trigger.gameObject.tag == "TurnRightTrigger" && lookDirection < 0 ||
                    trigger.gameObject.tag == "TurnLeftTrigger" && lookDirection > 0)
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
                    onWallJumpUp = false;
                    slideWall = false;
                    print("wallLeap");
                }
                // The climb-up and climb-down tags are guarded by slideWall, so each flips
                // moveSpeed's sign only once per slide.
                if (trigger.gameObject.tag == "WallClimbUpTrigger" && slideWall)
                {
                    moveSpeed *= -1;
                    slideWall = false;
                    lookDirection *= -1;
                    onWallJumpHorizintal = false;
                    onWallJumpUp = false;
                }

                if (trigger.gameObject.tag == "WallClimbDownTrigger" && !slideWall)
                {
                    slideWall = true;
                    moveSpeed *= -1;
                    lookDirection *= -1;
                    onWallJumpHorizintal = false;
                    onWallJumpUp = false;
                }
            }
        }
    }

    /// <summary>
    /// Checks if player is in checkPlayerRange
    /// </summary>
    /// <param name="checkPlayerRange"></param>
    /// <returns></returns>
    private bool CheckForPlayer(float checkPlayerRange)
    {
        // The ray stops at the first collider on whatIsHitable. The result is true only when that
        // collider's GameObject is the player's own, so walls on that mask block sight.
        RaycastHit2D checkPlayerIsBlocked = Physics2D.Raycast(transform.position,
            (player.position - transform.position).normalized, checkPlayerRange, whatIsHitable);

        if (checkPlayerIsBlocked.collider != null && checkPlayerIsBlocked.collider.gameObject == player.gameObject)
        {
            return true;
        }

        return false;
    }

    private void HandleWallSliding()
    {
        // Recomputed every Movement call and read later by FixedUpdate, Update and
        // UpdateAnimations.
        wallDirX = (controller.collisions.left) ? -1 : 1;
        wallSliding = false;

        if ((controller.collisions.left || controller.collisions.right))
        {
            // Only counts as a wall slide while airborne and falling. Fall speed is then replaced,
            // not clamped, by -wallSlideSpeed.
            if (!controller.collisions.below && velocity.y < 0)
            {
                wallSliding = true;
                velocity.y = -wallSlideSpeed;
            }
        }
    }
    /// <summary>
    /// Eases velocity.x toward lookDirection * moveSpeed, faster on the ground than in the air, and
    /// adds one step of gravity. Inside FixedUpdate, Time.deltaTime is the fixed step.
    /// </summary>
    private void CalculateVelocity()
    {
        float targetVelocityX = lookDirection * moveSpeed;

        velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing,
            (controller.collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);
        velocity.y += gravity * Time.deltaTime;
    }

    public void UpdateAnimations () 
	{
        // Set animation state flags

        squirrelAnimator.SetBool("IsAirborn", !controller.collisions.below);

        // Any non-zero horizontal speed, however small, counts as running.
        if (velocity.x != 0)
            squirrelAnimator.SetBool("Running", true);
        
        else
            squirrelAnimator.SetBool("Running", false);

        // The walk animation speed scales with horizontal speed, so a speed of 6 plays at 2x.
        squirrelAnimator.SetFloat("Walk_Speed_Multiplier", Mathf.Abs(velocity.x / 3));
            

        // WALL CHECK LOGIC
        RaycastHit2D wallCheck;

        // While sliding, the near-wall ray points at the wall side. Otherwise it points where the
        // squirrel is heading.
        if(wallSliding)
        {
            wallCheck = Physics2D.Raycast(transform.position, Vector2.right * wallDirX, checkNearWallLength, controller.collisionMask);
            Debug.DrawRay(transform.position, Vector2.right * wallDirX *  checkNearWallLength, Color.green);
            squirrelAnimator.SetBool("Wall", true);
        }
        else
        {
            wallCheck = Physics2D.Raycast(transform.position, Vector2.right * lookDirection, checkNearWallLength, controller.collisionMask);
            Debug.DrawRay(transform.position, Vector2.right * lookDirection * checkNearWallLength, Color.green);
            squirrelAnimator.SetBool("Wall", false);
        }
        
        // Set the flag
        if (wallCheck)
            squirrelAnimator.SetBool("NearWall", true);
        else
            squirrelAnimator.SetBool("NearWall", false);
	}
}
