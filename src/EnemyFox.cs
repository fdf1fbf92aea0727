/*
 * Drives a 2D fox enemy that patrols, pauses to turn around, hunts the player and attacks, moving
 * through Controller2D. Each physics step, FixedUpdate applies contact damage, then handles stun
 * or death, then runs the method for the current FoxAI state, which sets velocity and the state
 * and speed for the next step. After that it applies any requested jump and calls Move. The attack
 * animation drives StartAttack, StopAttack and the two leap methods from outside, and Attacking
 * reads the doDamage flag and velocity they set. Start must run before the first FixedUpdate
 * because it caches the controller and player and derives gravity.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyFox : EnemyAnimals
{
    [Header("Settings")]
    public bool showGizmos;
    [Header("Enemy")]
    public GameObject enemyGraphic;
    public LayerMask whatIsPlayer;
    private Transform player;
    private Controller2D controller;
    /// <summary>
    /// Facing sign: -1 is left and 1 is right. Start sets it to -1, and it is multiplied into
    /// target speeds, leap and boost velocities and every directional ray.
    /// </summary>
    private int lookDirection;
    /// <summary>
    /// Velocity in units per second; it is scaled by Time.deltaTime only when passed to Move, and y
    /// keeps gravity added to it between steps.
    /// </summary>
    private Vector2 velocity;
    public LayerMask whatIsWater;
    private FoxAI foxStates;
    /// <summary>
    /// moveSpeed is overwritten on every state change with patrolSpeed, huntingSpeed or 0, so its
    /// Inspector value matters only until Start.
    /// </summary>
    [Header("Movement")]
    public float moveSpeed;
    /// <summary>
    /// Defines Gravity.
    /// </summary>
    private float gravity;
    /// <summary>
    /// Smoothing time when changing velocity.
    /// </summary>
    private float velocityXSmoothing;
    /// <summary>
    /// SmoothDamp times for x velocity in CalculateVelocity, chosen by whether the controller
    /// reports ground below.
    /// </summary>
    public float accelerationTimeAirborne = 0.2f;
    public float accelerationTimeGrounded = 0.1f;
    /// <summary>
    /// Ray length for jumpCheck.
    /// </summary>
    public float checkJumpLength;
    /// <summary>
    /// Horizontal distances beyond the leading collider edge where CheckForJump starts its two
    /// downward ground rays; offset2 is also the length of its wall ray.
    /// </summary>
    public float checkJumpPositionOffset1;
    public float checkJumpPositionOffset2;
    public LayerMask whatIsTrigger;
    /// <summary>
    /// Speed of climping over the staggering.
    /// </summary>
    public float climbStepsVelocity;
    [Header("JumpBoost")]
    public float horizontalJumpBoostUp;
    public float horizontalJumpBoostDown;
    /// <summary>
    /// Set by JumpBoostUp and cleared by JumpBoostDown once the fox is falling; while it is set,
    /// Hunting does not turn the fox toward the player.
    /// </summary>
    private bool jumpBoost;
    [Header("Jump")]
    public float maxJumpHeight;
    public float timeToJumpApex;
    /// <summary>
    /// Max velocity added when jumping. This is calculated with the other jump parameters.
    /// </summary>
    private float maxJumpVelocity;
    /// <summary>
    /// Jump request set by CheckForJump or CheckForTrigger and consumed once in FixedUpdate after
    /// the state method runs.
    /// </summary>
    private bool onJumpUp;
    /// <summary>
    /// patrolRange is used only as the ray length for spotting the player during TurnAround.
    /// </summary>
    [Header("Patrolling")]
    public float patrolRange;
    public float patrolSpeed;
    /// <summary>
    /// Set by CheckForTrigger and consumed by Patrolling in the same step.
    /// </summary>
    private bool changeDirection;
    [Header("Hunting")]
    public float huntRange;
    public float huntingSpeed;
    /// <summary>
    /// Pause, in seconds, after entering Hunting before the fox starts moving.
    /// </summary>
    public float huntingTimerValue;
    private float huntingTimer;
    [Header("Attack")]
    public float attackRange;
    public float tripleAttackForce;
    public float closeAttackRange;
    /// <summary>
    /// True from the start of a triple or jump attack until attackTimer drops below zero.
    /// </summary>
    private bool attacking;
    /// <summary>
    /// Damage window opened by StartAttack and closed by StopAttack or GetDamage; while it is open,
    /// Attacking tests the attack box every step.
    /// </summary>
    private bool doDamage;
    public Transform attackTransform;
    public Vector2 attackSize;
    public float attackTimerJump;
    public float attackTimerTriple;
    private float attackTimer;
    public float chargeTimerValue;
    /// <summary>
    /// Countdown before each attack starts; it is reset on entering Attacking, after each attack
    /// and when hit.
    /// </summary>
    private float chargeTimer;
    public Vector2 jumpAttackVelocity;
    public float damageAmount;
    public float knockBackAmount;
    [Header("TurnAround")]
    public float turnAroundTimerValue;
    private float turnAroundTimer;
    [Header("Combat")]
    public float accelerationTimeHit;
    public float stunTime;
    /// <summary>
    /// While positive, FixedUpdate skips the AI and the leap methods do nothing.
    /// </summary>
    private float stunTimer;
    public ParticleSystem getDamageEffect;
    private bool die;
    public Image healthBar;
    public Image healthbarHolder;
    public Animator foxAnimator;


    private enum FoxAI
    {
        Patrolling,
        TurnAround,
        Hunting,
        Attacking
    }

    /// <summary>
    /// Start is called before the first frame update.
    /// </summary>
    private void Start()
    {
        controller = GetComponent<Controller2D>();
        foxStates = FoxAI.Patrolling;
        moveSpeed = patrolSpeed;
        lookDirection = -1;
        turnAroundTimer = turnAroundTimerValue;
        // Needs a PlayerManager in the scene when Start runs.
        player = FindObjectOfType<PlayerManager>().transform;
        currentHealthPoints = maxHealthPoints;
        // Set gravity and jumpVelocity according to jump parameters.
        gravity = -(2 * maxJumpHeight) / Mathf.Pow(timeToJumpApex, 2);
        // Standard jump kinematics: for example, maxJumpHeight 2 and timeToJumpApex 0.5 give
        // gravity -4/0.25 = -16 and maxJumpVelocity 16*0.5 = 8, and 8²/(2*16) = 2 recovers the
        // height.
        maxJumpVelocity = Mathf.Abs(gravity) * timeToJumpApex;
    }

    /// <summary>
    /// This function is called every fixed framerate frame.
    /// </summary>
    private void FixedUpdate()
    {
        if (die)
        {
            // After death the fox only falls; once grounded it disables this script, the
            // controller and its collider so it no longer updates or blocks anything.
            if (controller.collisions.below)
            {
                enabled = false;
                controller.enabled = false;
                controller.collider.enabled = false;
            }
            else
            {
                // Horizontal velocity keeps its last value while the dead fox falls.
                velocity.y += Time.deltaTime * gravity;
                controller.Move(velocity * Time.deltaTime, false);
            }
            
        }
        else
        {
            // Runs before the stun check, so touching the fox still hurts the player while the fox
            // is stunned.
            DoDamage();
            // Stunned
            if (stunTimer > 0)
            {
                // Stunned: knockback x eases to zero and gravity applies, and the return skips the
                // water check, facing, AI and jumps for this step.
                velocity.x = Mathf.SmoothDamp(velocity.x, 0, ref velocityXSmoothing, accelerationTimeHit);
                velocity.y += gravity * Time.deltaTime;
                controller.Move(velocity * Time.deltaTime, false);
                stunTimer -= Time.deltaTime;
                return;
            }
            // Check if Water.
            if (Physics2D.OverlapCircle(transform.position, 0.2f, whatIsWater))
            {
                // Touching the whatIsWater layer within 0.2 units of the pivot kills the fox.
                Die();
            }
            // Change LookDriection.
            enemyGraphic.transform.localScale = new Vector2(Mathf.Abs(enemyGraphic.transform.localScale.x) * -lookDirection, enemyGraphic.transform.localScale.y);
            // Run appropriate method  for current state.
            switch (foxStates)
            {
                case FoxAI.Patrolling:
                    Patrolling();
                    break;
                case FoxAI.TurnAround:
                    TurnAround();
                    break;
                case FoxAI.Hunting:
                    Hunting();
                    break;
                case FoxAI.Attacking:
                    Attacking();
                    break;
            }
            // Jump Action.
            if (onJumpUp)
            {
                // The jump is applied after the state method, so it adds on top of any gravity
                // that CalculateVelocity already added this step.
                JumpBoostUp();
                onJumpUp = false;
            }
            // Jump Action (Check for going down).
            JumpBoostDown();
            // All state logic only edits velocity; this is the single Move call for a living,
            // unstunned fox.
            controller.Move(velocity * Time.deltaTime, false);
            // Hit the ceiling/ground.
            if (controller.collisions.above || controller.collisions.below)
            {
                // For sliding down a slope.
                if (controller.collisions.slidingDownMaxSlope)
                {
                    // On a too-steep slope, y is not zeroed; a share of gravity scaled by
                    // slopeNormal.y is added back, so the fox keeps sliding.
                    velocity.y += controller.collisions.slopeNormal.y * -gravity * Time.deltaTime;
                }
                else
                {
                    // Zeroed on ground or ceiling so gravity does not pile up across steps.
                    velocity.y = 0f;
                }
            } 
        }
    }

    /// <summary>
    /// LateUpdate is called every frame, if the Behaviour is enabled.
    /// </summary>
    private void LateUpdate()
    {
        if (foxAnimator != null)
        {
            UpdateAnimations();
        }
    }

    /// <summary>
    /// Implement this OnDrawGizmos if you want to draw gizmos that are also pickable and always drawn.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (showGizmos)
        {
            // Draw a sphere
            Gizmos.DrawWireSphere(transform.position, 0.5f);

            // Draw ray for jump
            Collider2D col = GetComponent<Collider2D>();
            Gizmos.color = Color.yellow;
            // The rays start at the left collider edge shifted left by each offset, which matches
            // the positions CheckForJump uses when facing left.
            Gizmos.DrawRay(new Vector2(col.bounds.min.x + checkJumpPositionOffset1 * - 1f, col.bounds.min.y), Vector2.down * checkJumpLength);
            Gizmos.DrawRay(new Vector2(col.bounds.min.x + checkJumpPositionOffset2 * - 1f, col.bounds.min.y), Vector2.down * checkJumpLength);

            // Draw sphere for attackRange
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, attackRange);

            // Draw sphere for huntRange
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, huntRange);

            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position, closeAttackRange);

            // The attack box is drawn more opaque while the damage window is open.
            if (doDamage)
            {
                Gizmos.color = new Color(255f, 0, 0, 0.5f);
                Gizmos.DrawCube(attackTransform.position, attackSize);
            }
            else
            {
                Gizmos.color = new Color(255f, 0, 0, 0.2f);
                Gizmos.DrawCube(attackTransform.position, attackSize);
            }
           
           
        }
    }

    public override void GetDamage(float damage, Vector2 knockBack)
    {
        // Damage is ignored after death; otherwise, knockback replaces velocity and a stun starts.
        if (die) return;
        base.GetDamage(damage, knockBack);
        foxAnimator.SetTrigger("Stun");
        print("Stun");
        velocity = knockBack;
        stunTimer = stunTime;
        getDamageEffect.Play();
        // The fill ratio is read after the base call has run.
        healthBar.fillAmount = currentHealthPoints / maxHealthPoints;
        // Resetting the charge and cancelling any attack means the fox must charge again after the
        // stun.
        chargeTimer = chargeTimerValue;
        attacking = false;
        doDamage = false;
        getDamageSound.Post(gameObject);
    }

    /// <summary>
    /// Sets the die flag; FixedUpdate then handles the fall and the disabling.
    /// </summary>
    public override void Die()
    {
        healthbarHolder.gameObject.SetActive(false);
        die = true;
        foxAnimator.SetTrigger("Die");
        dieSound.Post(gameObject);
    }

    /// <summary>
    /// State Patrolling.
    /// </summary>
    private void Patrolling()
    {
        // Move.
        Movement(lookDirection);
        // Check for obstacles.
        CheckForObstacles();
        // Check for triggers
        CheckForTrigger();
        // Jump.
        CheckForJump();
        // Change Direction.
        if (changeDirection)
        {
            // Zeroing x before TurnAround makes the pause start from a standstill;
            // CalculateVelocity is skipped for this step.
            foxStates = FoxAI.TurnAround;
            velocity.x = 0f;
            changeDirection = false;
        }
        else
        {
            CalculateVelocity();
        }
        // Check for player.
        if (CheckForPlayer(huntRange))
        {
            // Checked last, so spotting the player overrides a TurnAround set earlier in the same
            // step by an obstacle, trigger or gap check.
            foxStates = FoxAI.Hunting;
            moveSpeed = huntingSpeed;
            velocity.x = 0f;
            huntingTimer = huntingTimerValue;
        }
    }

    /// <summary>
    /// TurnAround at Player reaches the end of the platform.
    /// </summary>
    private void TurnAround()
    {
        // Stop moving.
        velocity.x = 0f;
        
        // Check if player returns.
        if (CheckForPlayer(patrolRange))
        {
            // Uses patrolRange, which can differ from the huntRange used while patrolling.
            foxStates = FoxAI.Hunting;
            moveSpeed = huntingSpeed;
            huntingTimer = huntingTimerValue;
        }

        // Continue Patrolling after turnaround timer.
        turnAroundTimer -= Time.deltaTime;
        if (turnAroundTimer <= 0f)
        {
            // The direction flips only when the pause expires, and the timer is refilled for the
            // next turn.
            lookDirection *= -1;
            foxStates = FoxAI.Patrolling;
            turnAroundTimer = turnAroundTimerValue;
            moveSpeed = patrolSpeed;
        }
  
    }

    /// <summary>
    /// When player is near, hunt him.
    /// </summary>
    private void Hunting()
    {
        if (huntingTimer > 0f)
        {
            // During the initial pause no velocity changes are made; x was zeroed on entry.
            huntingTimer -= Time.deltaTime;
        }
        else
        {
            // Look at the player.
            if(!jumpBoost) lookDirection = transform.position.x < player.position.x ? 1 : -1;
            // Move.
            Movement(lookDirection);
            // The jump check below runs only when the player is no more than 0.5 units lower than
            // the fox, so the fox does not jump a gap to chase a player beneath it.
            CalculateVelocity();
            // Check for Jump.
            if(player.transform.position.y > transform.position.y - 0.5f) CheckForJump();
            // Check if Player is near.
            if (Physics2D.OverlapCircle(transform.position, attackRange, whatIsPlayer) && controller.collisions.below)
            {
                // An attack starts only when the fox is grounded, even if the player is within
                // attackRange.
                foxStates = FoxAI.Attacking;
                chargeTimer = chargeTimerValue;
                velocity.x = 0f;
                moveSpeed = 0f;
            }
            // Check if player runs away.
            if (!Physics2D.OverlapCircle(transform.position, huntRange + 1f, whatIsPlayer))
            {
                // huntRange + 1 leaves a one-unit margin, so a player standing near huntRange does
                // not make the fox switch back and forth between patrolling and hunting each step.
                foxStates = FoxAI.Patrolling;
                moveSpeed = patrolSpeed;
                print("patrol");
            }
        }
       
    }

    /// <summary>
    /// Contact damage: a box the size of the fox's own scale minus 0.1, rotated by its z angle.
    /// GetDamage is called on every step of overlap.
    /// </summary>
    private void DoDamage()
    {
        // Damageable
        Collider2D col = Physics2D.OverlapBox(transform.position, new Vector2(transform.localScale.x - 0.1f, transform.localScale.y - 0.1f), transform.localEulerAngles.z, whatIsPlayer);
        if (col != null)
        {
            IDamage iDamadeObject = col.GetComponent<IDamage>();
            if (iDamadeObject != null)
            {
                // Pushes the player straight away from the fox's centre, with knockBackAmount as
                // its length.
                Vector2 knockBack = (Vector2)(col.transform.position - transform.position).normalized * knockBackAmount;
                iDamadeObject.GetDamage(damageAmount, knockBack);
            }
        }
    }

    private void Attacking()
    {
        print(chargeTimer);
        // Wait while charging.
        if (chargeTimer > 0)
        {
            // While charging the fox stands still, and no gravity is added on those steps.
            chargeTimer -= Time.deltaTime;
            velocity.x = 0f;
        }
        else
        {
            float targetVelocityX;
            if (!attacking)
            {
                // Before each new attack, the directional rays must still find the player; if not,
                // the fox resumes hunting without the initial pause.
                if (!CheckForPlayer(attackRange))
                {
                    foxStates = FoxAI.Hunting;
                    moveSpeed = huntingSpeed;
                    return;
                }
                // Start attack.
                if (Physics2D.OverlapCircle(transform.position, closeAttackRange, whatIsPlayer))
                {
                    // Within closeAttackRange the fox uses the triple attack, otherwise the jump
                    // attack. Each sets its own duration, while the motion itself comes from
                    // TripleAttackLeap or JumpAttackLeap.
                    attacking = true;
                    attackTimer = attackTimerTriple;
                    foxAnimator.SetTrigger("TripleAttack");
                }
                else
                {
                    attacking = true;
                    attackTimer = attackTimerJump;
                    foxAnimator.SetTrigger("JumpAttack");
                }
                
            }
            else
            {
                // Do damage animation event.
                if (doDamage)
                {
                    // Damageable
                    Collider2D col = Physics2D.OverlapBox(attackTransform.position, attackSize, attackTransform.localEulerAngles.z, whatIsPlayer);
                    // This is a separate box at attackTransform, and it can hit on every step of
                    // the damage window; x is zeroed on a hit so the leap stops at the target.
                    if (col != null)
                    {
                        IDamage iDamadeObject = col.GetComponent<IDamage>();
                        if (iDamadeObject != null)
                        {
                            Vector2 knockBack = (Vector2)(col.transform.position - transform.position).normalized;
                            iDamadeObject.GetDamage(damageAmount, knockBack * knockBackAmount);
                            velocity.x = 0f;
                        }
                    }
                }
                // Cancel Attack.
                attackTimer -= Time.deltaTime;
                // When the attack ends, the fox charges again before the next one.
                if (attackTimer < 0)
                {
                    chargeTimer = chargeTimerValue;
                    attacking = false;
                }
            }
            targetVelocityX = 0f;
            // x eases toward 0 every attacking step, so leap velocity decays over
            // accelerationTimeGrounded.
            velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, accelerationTimeGrounded);
            velocity.y += gravity * Time.deltaTime;
        }

    }

    public void StartAttack()
    {
        doDamage = true;
    }

    public void StopAttack()
    {
        doDamage = false;
    }

    public void TripleAttackLeap()
    {
        // Ignored while stunned so a leap cannot override knockback; it sets only x, which
        // Attacking then eases back to zero.
        if (stunTimer > 0f) return;
        velocity.x = lookDirection * tripleAttackForce;
    }

    public void JumpAttackLeap()
    {
        if (stunTimer > 0f) return;
        // Sets both axes, producing an arc that gravity and the Attacking smoothing then shape.
        velocity.y = jumpAttackVelocity.y;
        velocity.x = jumpAttackVelocity.x * lookDirection;
    }

    /// <summary>
    /// Handles steps while moving.
    /// </summary>
    /// <param name="lookDirection">-1 for left, 1 for right. 0 for stop.</param>
    private void Movement(float lookDirection)
    {
        // End of steps / Climb steps.
        ClimbSteps();
    }

    private void ClimbSteps()
    {
    }

    /// <summary>
    /// Checks on specified range for player.
    /// </summary>
    /// <param name="range">Range of raycast.</param>
    /// <returns>Returns if player was found or not.</returns>
    private bool CheckForPlayer(float range)
    {
        // Casts two forward rays from the leading edge, first from its bottom corner and then from
        // its top corner, each of length range. A player behind the fox is never detected.
        Vector2 raycastOrigin;
        Vector2 raycastOrigin2;
        if (lookDirection < 0)
        {
            raycastOrigin = new Vector2(controller.collider.bounds.min.x, controller.collider.bounds.max.y);
            raycastOrigin2 = new Vector2(controller.collider.bounds.min.x, controller.collider.bounds.min.y);
        } 
        else
        {
            raycastOrigin = new Vector2(controller.collider.bounds.max.x, controller.collider.bounds.max.y);
            raycastOrigin2 = new Vector2(controller.collider.bounds.max.x, controller.collider.bounds.min.y);
        }

        RaycastHit2D hit = Physics2D.Raycast(raycastOrigin2, Vector2.right * lookDirection, range, whatIsPlayer);
        Debug.DrawRay(raycastOrigin2, Vector2.right * lookDirection * range, Color.yellow);

        if (hit)
        {
            return true;
        }
        else
        {
            RaycastHit2D hit2 = Physics2D.Raycast(raycastOrigin, Vector2.right * lookDirection, range, whatIsPlayer);
            Debug.DrawRay(raycastOrigin, Vector2.right * lookDirection * range, Color.yellow);
            if (hit2)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Obstacles.
    /// </summary>
    private void CheckForObstacles()
    {
        // Check for obstacles.
        if ((controller.collisions.right && lookDirection > 0) || (controller.collisions.left && lookDirection < 0))
        {
            // Blocked on the side the fox faces, so it stops and pauses before turning.
            foxStates = FoxAI.TurnAround;
            velocity.x = 0f;;
        }
    }

    /// <summary>
    /// Jump over the platforms.
    /// </summary>
    private void CheckForJump()
    {
        
        // The first ray drops from offset1 beyond the leading edge; if it finds ground, nothing
        // happens.
        Vector2 groundOrigin;
        if(lookDirection >=0)
        {
            groundOrigin = new Vector2(controller.collider.bounds.max.x + checkJumpPositionOffset1 * lookDirection, controller.collider.bounds.min.y);
        } 
        else
        {
            groundOrigin =  new Vector2(controller.collider.bounds.min.x + checkJumpPositionOffset1 * lookDirection, controller.collider.bounds.min.y);
        }
    
        RaycastHit2D hitGround = Physics2D.Raycast(groundOrigin, Vector2.down, checkJumpLength, controller.collisionMask);
        Debug.DrawRay(groundOrigin, Vector2.down * checkJumpLength, Color.blue);
        if (hitGround ==  false)
        {
            // On a gap, jumping is considered only when grounded and not descending a slope.
            if (controller.collisions.below && !controller.collisions.descendingSlope)
            {
                Vector2 groundOrigin2;
                if (lookDirection >= 0)
                {
                    groundOrigin2 = new Vector2(controller.collider.bounds.max.x + checkJumpPositionOffset2 * lookDirection, controller.collider.bounds.min.y);
                }
                else
                {
                    groundOrigin2 = new Vector2(controller.collider.bounds.min.x + checkJumpPositionOffset2 * lookDirection, controller.collider.bounds.min.y);
                }
    
                RaycastHit2D hitGround2 = Physics2D.Raycast(groundOrigin2, Vector2.down, checkJumpLength, controller.collisionMask);
                Debug.DrawRay(groundOrigin2, Vector2.down * checkJumpLength, Color.blue);

                Vector2 wallCheckOrigin;
                if (lookDirection >= 0)
                {
                    wallCheckOrigin = new Vector2(controller.collider.bounds.max.x, controller.collider.bounds.max.y);
                }
                else
                {
                    wallCheckOrigin = new Vector2(controller.collider.bounds.min.x, controller.collider.bounds.max.y);
                }

                RaycastHit2D hitWall = Physics2D.Raycast(wallCheckOrigin, Vector2.right * lookDirection, checkJumpPositionOffset2, controller.collisionMask);
                Debug.DrawRay(wallCheckOrigin, Vector2.right * lookDirection * checkJumpPositionOffset2, Color.blue);

                // For example, with offsets 0.3 and 1.5, a gap that starts within 0.3 but has
                // ground again by 1.5 leads to a jump. A wider gap, or a wall within 1.5 at head
                // height, makes the fox turn around instead.
                if (!hitGround2 || hitWall )
                {
                    foxStates = FoxAI.TurnAround;
                    // Both axes are zeroed, and the return skips the jump request.
                    velocity.x = velocity.y = 0f; ;
                    return;
                }
                onJumpUp = true;
            }
        }
    }

    private void CheckForTrigger()
    {
        // OverlapCircle returns a single collider within 0.5, and triggers count only while the
        // fox is grounded.
        Collider2D col = Physics2D.OverlapCircle(transform.position, 0.5f, whatIsTrigger);
        if (col != null && controller.collisions.below)
        {
            // A turn trigger acts only when the fox faces away from the direction the trigger's
            // tag names.
            if ((col.gameObject.tag == "TurnRightTrigger" && lookDirection < 0) || (col.gameObject.tag == "TurnLeftTrigger" && lookDirection > 0))
            {
                changeDirection = true;
            }
            else if(col.gameObject.tag == "JumpTrigger")
            {
                onJumpUp = true;
            }
        }
    }

    /// <summary>
    /// Only increases x velocity after down jump.
    /// </summary>
    private void JumpBoostDown()
    {
        // Fires once per boosted jump, at the first step the fox is moving down in the air,
        // replacing x with the downward boost.
        if(velocity.y < 0 && jumpBoost && !controller.collisions.below)
        {
            velocity.x = horizontalJumpBoostDown * lookDirection;
            jumpBoost = false;
        }
    }

    /// <summary>
    /// Jumps and increases x velocity while jumping.
    /// </summary>
    public void JumpBoostUp()
    {
        // jumpBoost is set even when the slope case below does not jump.
        jumpBoost = true;
        if (controller.collisions.slidingDownMaxSlope)
        {
            // On a too-steep slope the fox jumps along the surface normal, unless it faces into
            // the slope. For example, normal (0.6, 0.8) gives -Sign = -1: facing right it jumps
            // with x = 0.6*v and y = 0.8*v, and facing left it does not jump.
            if (lookDirection != -Mathf.Sign(controller.collisions.slopeNormal.x))
            {
                velocity.y = maxJumpVelocity * controller.collisions.slopeNormal.y;
                velocity.x = maxJumpVelocity * controller.collisions.slopeNormal.x;
            }
            
        }
        else
        {
            // Added to the current y rather than replacing it, and x is replaced by the boost.
            velocity.y += maxJumpVelocity;
            velocity.x = horizontalJumpBoostUp * lookDirection;
            foxAnimator.SetTrigger("JumpTrigger");
        }
    }

    private void CalculateVelocity()
    {
        // For example, moveSpeed 3 and lookDirection -1 give a target of -3, which x approaches
        // over the grounded or airborne time.
        float targetVelocityX = lookDirection * moveSpeed;
        velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, controller.collisions.below ? accelerationTimeGrounded : accelerationTimeAirborne);
        // Gravity is added only here and in Attacking, so states that skip both methods keep y
        // unchanged for that step.
        velocity.y += gravity * Time.deltaTime;
    }

    private void UpdateAnimations()
    {
        // Animations of the fox.
        foxAnimator.SetBool("IsAirborne", !controller.collisions.below);
        // Set on every frame of falling, not only once when the fall begins.
        if (!controller.collisions.below && velocity.y < 0)
        {
            foxAnimator.SetTrigger("FallTrigger");
        }
        // Only Patrolling and Hunting set the movement bools; in the other states the previous
        // values stay until x drops to 0.05 or below.
        if (Mathf.Abs(velocity.x) > 0.05f)
        {
            switch (foxStates)
            {
                case FoxAI.Patrolling:
                    foxAnimator.SetBool("Walking", true);
                    foxAnimator.SetBool("Running", false);
                    break;
                case FoxAI.Hunting:
                    foxAnimator.SetBool("Running", true);
                    foxAnimator.SetBool("Walking", false);
                    break;
            }
        }
        else
        {
            foxAnimator.SetBool("Walking", false);
            foxAnimator.SetBool("Running", false);
        }
        // Scales the walk animation by speed; for example, x = -4.5 gives 1.5.
        foxAnimator.SetFloat("Walk_Speed_Multiplier", Mathf.Abs(velocity.x / 3f));
    }

}
