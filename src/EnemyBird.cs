/*
 * A flying enemy run from FixedUpdate by a three-state machine. It returns to its spawn point
 * while patrolling, chases the player once a raycast sees them within rangeToHunt, and within
 * attackRange it hovers, dives, then flies to a point beyond the player before chasing again. The
 * state methods only choose a velocity and turn the graphic; FixedUpdate moves through
 * Controller2D once at the end. Damage sets a knockback velocity and a stun timer that override
 * the states, and death switches to a falling branch that disables the components on landing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EnemyBird : EnemyAnimals
{
    [Header("Enemy")] public GameObject enemyGraphic;
    public GameObject enemySprite;

    private Transform playerPosition;

    public LayerMask whatIsPlayer;
    public LayerMask whatIsHitable;
    private Controller2D controller;


    private Vector2 velocity;
    /// <summary>
    /// Set to 1 or -1 when a dive starts, by whether the player is right or left of the bird; it
    /// pushes the return point further past the player.
    /// </summary>
    private float lookDirection;
    public LayerMask whatIsWater;

    private enum BirdAI
    {
        Patrolling,
        Hunting,
        Attacking
    }

    /// <summary>
    /// Starts as Patrolling, the enum's default value.
    /// </summary>
    private BirdAI birdStates;

    [Header("Patrolling")] public float patrolSpeed;
    public float patrolRotationSpeed;

    private Vector2 startPosition;


    [Header("Hunting")] public float rangeToHunt;
    public float huntSpeed;
    public float huntRotationSpeed;


    [Header("Attack")] public float attackRange;
    public float waitAttackTimerValue;
    /// <summary>
    /// Counts down while hovering in the attack state, and a dive starts once it goes below zero.
    /// It is refilled on entering Attacking, on starting a dive and on every stunned step.
    /// </summary>
    private float waitAttackTimer;
    public float dashAttackSpeed;

    public float returnSpeed;
    public float returnRotationSpeed;
    public float returnPointOffSet;
    private float tParam;
    /// <summary>
    /// The attack cycle is selected by two flags: both false means hovering, attack alone means
    /// diving, and both true means flying back toward attackPoint3.
    /// </summary>
    private bool attack;
    private bool dashAttack;
    private Vector3 attackPoint1;
    private Vector3 attackPoint2;

    /// <summary>
    /// Target of the return flight after a dive; reaching within 2 units of it ends the cycle.
    /// </summary>
    private Vector3 attackPoint3;
    /// <summary>
    /// Unit vector from bird to player, fixed when the dive starts, so the dive holds this heading
    /// even if the player moves.
    /// </summary>
    private Vector2 dashAttackDirection;
    public float damageAmount;
    public float knockBackAmount;

    [Header("Combat")] public float accelerationTimeStun;
    public float stunTime;
    /// <summary>
    /// While positive, FixedUpdate skips the state machine and only damps the knockback velocity
    /// toward zero.
    /// </summary>
    private float stunTimer;
    public ParticleSystem getDamageEffect;
    private bool die;
    public Image healthBar;
    public Image healthbarHolder;
    /// <summary>
    /// SmoothDamp keeps its own running velocity in these two fields between steps, so each must
    /// stay with the axis it damps.
    /// </summary>
    private float velocityXSmoothing;
    private float velocityYSmoothing;
    public float gravity;

    [Header("Animation")] public Animator birdAnimator;

    /// <summary>
    /// Threshold on the dot product of world right with the graphic's up axis. Headings with a dot
    /// between -flipCone and flipCone leave the facing unchanged, so the bird does not flip back
    /// and forth near vertical.
    /// </summary>
    public float flipCone;

    /// <summary>
    /// True after a flip for a leftward heading (positive x scale), false after a rightward one
    /// (negative x scale).
    /// </summary>
    private bool fliped;

    /// <summary>
    /// Editor visuals: the three attack points in blue, the attack range in red and the hunting
    /// range in green.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;

        Gizmos.DrawWireSphere(attackPoint1, 0.2f);
        Gizmos.DrawWireSphere(attackPoint2, 0.2f);
        Gizmos.DrawWireSphere(attackPoint3, 0.2f);

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, attackRange);

        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, rangeToHunt);
    }

    /// <summary>
    /// Caches the controller and player, records the spawn point that patrolling returns to, and
    /// fills the attack timer and health to their starting values.
    /// </summary>
    private void Start()
    {
        controller = GetComponent<Controller2D>();
        playerPosition = FindObjectOfType<PlayerManager>().transform;
        startPosition = transform.position;
        waitAttackTimer = waitAttackTimerValue;
        currentHealthPoints = maxHealthPoints;


        if (birdAnimator != null)
        {
            birdAnimator.SetBool("Idle", true);
            birdAnimator.SetBool("IsAirborn", true);
            Vector2 directionNormalized = Vector2.down;
            float angle = Mathf.Atan2(directionNormalized.y, directionNormalized.y) * Mathf.Rad2Deg;
            enemyGraphic.transform.rotation = Quaternion.Euler(0, 0, angle - 135);
        }
    }

    /// <summary>
    /// Each step follows a fixed order. The death branch returns early, contact damage is checked
    /// next, stun then overrides everything, water contact kills, and finally the current state
    /// picks a velocity and the controller moves once.
    /// </summary>
    void FixedUpdate()
    {
        if (die)
        {
            // Once dead, the bird falls under gravity with horizontal speed damped to zero. On
            // ground contact it turns off this script, the controller and its collider, so it
            // stops updating and can no longer be hit.
            if (controller.collisions.below)
            {
                enabled = false;
                controller.enabled = false;
                controller.collider.enabled = false;
                Vector2 directionNormalized = Vector2.up;
                float angle = Mathf.Atan2(directionNormalized.y, directionNormalized.x) * Mathf.Rad2Deg;
                // Atan2(1, 0) is 90 degrees, so the graphic ends at a z rotation of 0, upright.
                enemyGraphic.transform.rotation = Quaternion.Euler(0, 0, angle - 90);

                birdAnimator.SetBool("Dead", true);
            }
            else
            {
                velocity.y -= gravity * Time.deltaTime;
                velocity.x = Mathf.SmoothDamp(velocity.x, 0, ref velocityXSmoothing, accelerationTimeStun);
                controller.Move(velocity * Time.deltaTime, false);

                Vector2 directionNormalized = Vector2.up;
                float angle = Mathf.Atan2(directionNormalized.y, directionNormalized.x) * Mathf.Rad2Deg;
                enemyGraphic.transform.rotation = Quaternion.Euler(0, 0, angle - 90);
            }

            return;
        }

        // This runs before the stun check, so the bird still hurts the player on contact while
        // stunned.
        DoDamage();

        if (stunTimer > 0)
        {
            // Make the bird idle if he is stuned
            velocity.x = Mathf.SmoothDamp(velocity.x, 0, ref velocityXSmoothing, accelerationTimeStun);
            velocity.y = Mathf.SmoothDamp(velocity.y, 0, ref velocityYSmoothing, accelerationTimeStun);
            controller.Move(velocity * Time.deltaTime, false);
            //Decrement stun timer
            stunTimer -= Time.deltaTime;
            // Clearing the attack flags and forcing Hunting drops any dive in progress. After the
            // stun, the bird chases again and waits a full timer before diving.
            waitAttackTimer = waitAttackTimerValue;
            attack = false;
            dashAttack = false;
            birdStates = BirdAI.Hunting;
            UpdateAnimations();
            // Forces a positive x scale, the same value a leftward flip in UpdateAnimations sets,
            // without changing the fliped flag.
            enemyGraphic.transform.localScale = new Vector3(Mathf.Abs(enemyGraphic.transform.localScale.x),
                enemyGraphic.transform.localScale.y, enemyGraphic.transform.localScale.z);
            return;
        }

        // Anything on the water layer within 0.2 units kills the bird. The state machine still
        // runs for the rest of this step, and the death branch takes over from the next one.
        if (Physics2D.OverlapCircle(transform.position, 0.2f, whatIsWater))
        {
            Die();
        }

        switch (birdStates)
        {
            case BirdAI.Patrolling:
                Patrolling();
                break;
            case BirdAI.Hunting:
                Hunting();
                break;
            case BirdAI.Attacking:
                Attacking();
                break;
        }

        // The stunned and dead branches move and return on their own, so this single move only
        // happens for the three states.
        controller.Move(velocity * Time.deltaTime, false);
    }

    private void Patrolling()
    {
        // Seeing the player switches to Hunting from the next step on, but this step still
        // finishes the patrol movement.
        if (CheckForPlayer(rangeToHunt))
        {
            birdStates = BirdAI.Hunting;
        }

        // More than 0.5 units from the spawn point, the bird turns toward it and flies along the
        // graphic's up axis, so the path follows the smoothed heading rather than the exact
        // direction home.
        if (Vector2.Distance(transform.position, startPosition) > 0.5)
        {
            //THIS IS FOR PATROLLING STATE
            Vector3 relativePos =
                new Vector3(startPosition.x, startPosition.y) - new Vector3(transform.position.x, transform.position.y);
            // Atan2 gives the direction's angle from world right, and subtracting 90 points the
            // graphic's up axis along it. For example, home straight above gives 90 - 90 = 0, so
            // no rotation.
            Quaternion Target = Quaternion.AngleAxis(Mathf.Atan2(relativePos.y, relativePos.x) * Mathf.Rad2Deg - 90,
                Vector3.forward);
            enemyGraphic.transform.rotation = Quaternion.Slerp(enemyGraphic.transform.rotation, Target,
                Time.deltaTime * patrolRotationSpeed);

            velocity = enemyGraphic.transform.up * patrolSpeed;

            if (birdAnimator != null)
            {
                birdAnimator.SetBool("Idle", false);
            }
        }
        else
        {
            // Within 0.5 units the bird stops and eases into the hover pose. Atan2(-1, 0) is -90,
            // so the target z rotation is -270, the same as 90.
            velocity = Vector2.zero;

            if (birdAnimator != null)
            {
                birdAnimator.SetBool("Idle", true);
                birdAnimator.SetBool("IsAirborn", true);
                Vector2 directionNormalized = Vector2.down;
                float angle = Mathf.Atan2(directionNormalized.y, directionNormalized.x) * Mathf.Rad2Deg;
                Quaternion Target = Quaternion.AngleAxis(angle - 180f,
                    Vector3.forward);
                enemyGraphic.transform.rotation =
                    Quaternion.Slerp(enemyGraphic.transform.rotation, Target, Time.deltaTime * 3f);

                // The sprite's z angle is set to -90 or 90 by the sign of the graphic's x scale,
                // as last set by UpdateAnimations, the stun step or the attack code.
                if (enemyGraphic.transform.localScale.x < 0)
                {
                    enemySprite.transform.localEulerAngles = new Vector3(enemySprite.transform.localEulerAngles.x,
                        transform.localEulerAngles.y, -90);
                }
                else
                {
                    enemySprite.transform.localEulerAngles = new Vector3(enemySprite.transform.localEulerAngles.x,
                        transform.localEulerAngles.y, 90);
                }
            }
        }
    }

    private void Hunting()
    {
        // Losing sight returns to Patrolling. Otherwise, seeing the player within attackRange
        // enters Attacking with a full wait timer. In every case this step still steers toward the
        // player.
        if (!CheckForPlayer(rangeToHunt))
        {
            birdStates = BirdAI.Patrolling;
        }
        else if (CheckForPlayer(attackRange))
        {
            birdStates = BirdAI.Attacking;
            waitAttackTimer = waitAttackTimerValue;
        }


        Vector3 relativePos = playerPosition.position - transform.position;
        Quaternion Target = Quaternion.AngleAxis(Mathf.Atan2(relativePos.y, relativePos.x) * Mathf.Rad2Deg - 90,
            Vector3.forward);
        enemyGraphic.transform.rotation =
            Quaternion.Slerp(enemyGraphic.transform.rotation, Target, Time.deltaTime * huntRotationSpeed);

        // Speed is constant and only the heading turns at huntRotationSpeed, so the path curves
        // toward the player rather than snapping onto it.
        velocity = enemyGraphic.transform.up * huntSpeed;
        if (birdAnimator != null)
        {
            birdAnimator.SetBool("Nosedive", false);
            birdAnimator.SetBool("Idle", false);
        }

        UpdateAnimations();
    }

    /// <summary>
    /// Runs the attack cycle by its flags: hover while waitAttackTimer counts down, dive along
    /// dashAttackDirection, then fly to attackPoint3 and go back to Hunting.
    /// </summary>
    private void Attacking()
    {
        // Losing sight of the player aborts the cycle only while no return flight is active; once
        // dashAttack is set, the bird finishes returning even without sight.
        if (!CheckForPlayer(rangeToHunt) && !dashAttack)
        {
            birdStates = BirdAI.Patrolling;
            attack = false;
        }
        else
        {
            // only attack at second state
            if (dashAttack == true && attack == true)
            {
                Vector3 relativePos = new Vector3(attackPoint3.x, attackPoint3.y) -
                                      new Vector3(transform.position.x, transform.position.y);
                Quaternion Target = Quaternion.AngleAxis(Mathf.Atan2(relativePos.y, relativePos.x) * Mathf.Rad2Deg - 90,
                    Vector3.forward);
                enemyGraphic.transform.rotation = Quaternion.Slerp(enemyGraphic.transform.rotation, Target,
                    Time.deltaTime * returnRotationSpeed);

                velocity = enemyGraphic.transform.up * returnSpeed;

                if (birdAnimator != null)
                {
                    birdAnimator.SetBool("Nosedive", false);
                    birdAnimator.SetBool("Idle", false);
                }

                Debug.DrawRay(transform.position, (attackPoint3 - transform.position).normalized * 2f);

                // Reaching within 2 units of the return point ends the cycle. Hunting sends the
                // bird straight back to Attacking if the player is still within attackRange.
                if (Vector2.Distance(transform.position, attackPoint3) < 2f)
                {
                    attack = false;
                    dashAttack = false;
                    birdStates = BirdAI.Hunting;
                }

                UpdateAnimations();

                //temporarely fixed destroyed scale
                enemyGraphic.transform.localScale = new Vector3(Mathf.Abs(enemyGraphic.transform.localScale.x),
                    enemyGraphic.transform.localScale.y, enemyGraphic.transform.localScale.z);
            }
            else
            {
                //only attack at first state
                if ((Vector2.Distance(transform.position, playerPosition.position) < 1.5f ||
                     controller.collisions.below) && attack == true)
                {
                    dashAttack = true;
                    attackPoint1 = new Vector3(transform.position.x, transform.position.y - 1.5f, transform.position.z);
                    birdAnimator.SetBool("Dash", true);
                }
                else if (attack == true)
                {
                    // Mid-dive, velocity stays fixed along the captured direction, and the method
                    // returns before the timer and hover logic.
                    velocity = dashAttackDirection * dashAttackSpeed;
                    UpdateAnimations();
                    return;
                }

                // Starting a dive: the player's current position fixes the dive direction and the
                // return point, and the timer is refilled for the next hover.
                if (waitAttackTimer < 0 && attack == false)
                {
                    attack = true;
                    waitAttackTimer = waitAttackTimerValue;
                    lookDirection = transform.position.x < playerPosition.position.x ? 1 : -1;
                    attackPoint1 = new Vector3(playerPosition.position.x,
                        playerPosition.position.y - 1.5f, playerPosition.position.z);

                    // Mirrors the approach past the player at three quarters of its distance,
                    // pushed out by returnPointOffSet and raised 2 units. For example, bird (0,5),
                    // player (4,0) and offset 1 give x = 4 + 3 + 1 = 8 and y = 0 + 2 + 3.75 =
                    // 5.75.
                    attackPoint3 = new Vector2(
                        playerPosition.position.x + (playerPosition.position.x - transform.position.x) * 0.75f +
                        returnPointOffSet * lookDirection,
                        playerPosition.position.y + 2f + Mathf.Abs(playerPosition.position.y - transform.position.y) *
                        0.75f);
                    attackPoint2 = new Vector2(attackPoint3.x, attackPoint1.y);

                    dashAttackDirection = (playerPosition.position - transform.position);
                    dashAttackDirection.Normalize();
                    float angle = Mathf.Atan2(dashAttackDirection.y, dashAttackDirection.x) * Mathf.Rad2Deg;
                    // The graphic snaps to face the dive rather than slerping, so it points at the
                    // player from the first dive step.
                    enemyGraphic.transform.rotation = Quaternion.Euler(0, 0, angle - 90);

                    if (birdAnimator != null)
                    {
                        birdAnimator.SetBool("Idle", false);
                        birdAnimator.SetBool("Nosedive", true);
                        UpdateAnimations();

                        enemySprite.transform.localEulerAngles = new Vector3(enemySprite.transform.localEulerAngles.x,
                            transform.localEulerAngles.y, 90);
                    }
                }
                else
                {
                    // Hovering holds still while the timer drops. Inside FixedUpdate,
                    // Time.deltaTime is the fixed step, so a dive starts a little over
                    // waitAttackTimerValue seconds after the timer was refilled.
                    waitAttackTimer -= Time.deltaTime;
                    velocity = Vector2.zero;

                    if (birdAnimator != null)
                    {
                        birdAnimator.SetBool("Idle", true);
                        birdAnimator.SetBool("IsAirborn", true);
                        Vector2 directionNormalized = Vector2.down;
                        float angle = Mathf.Atan2(directionNormalized.y, directionNormalized.x) * Mathf.Rad2Deg;
                        Quaternion Target = Quaternion.AngleAxis(angle - 180f,
                            Vector3.forward);
                        enemyGraphic.transform.rotation =
                            Quaternion.Slerp(enemyGraphic.transform.rotation, Target, Time.deltaTime * 4f);
                    }

                    // The sprite's z angle follows the player's side. It is -90 when the player is
                    // to the right, outside a dive; otherwise it is 90, with the graphic's x scale
                    // forced positive.
                    if (transform.position.x < playerPosition.transform.position.x)
                    {
                        if (attack == false && dashAttack == false)
                        {
                            enemySprite.transform.localEulerAngles =
                                new Vector3(enemySprite.transform.localEulerAngles.x, transform.localEulerAngles.y,
                                    -90);
                        }
                    }
                    else
                    {
                        enemyGraphic.transform.localScale = new Vector3(Mathf.Abs(enemyGraphic.transform.localScale.x),
                            enemyGraphic.transform.localScale.y, enemyGraphic.transform.localScale.z);
                        enemySprite.transform.localEulerAngles = new Vector3(enemySprite.transform.localEulerAngles.x,
                            transform.localEulerAngles.y, 90);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Overlaps a box the size of the bird's scale minus 0.1 per axis (scale 1 by 1 gives 0.9 by
    /// 0.9), rotated with the bird, against whatIsPlayer. It runs every physics step with no
    /// cooldown here, so damage repeats for as long as the overlap lasts.
    /// </summary>
    private void DoDamage()
    {
        Collider2D other =
            Physics2D.OverlapBox(transform.position, new Vector2(transform.localScale.x - 0.1f, transform.localScale.y - 0.1f), transform.localEulerAngles.z, whatIsPlayer);

        if (other != null)
        {
            IDamage iDamage = other.GetComponent<IDamage>();

            if (iDamage != null)
            {
                // The knockback points from the bird to the hit collider, scaled to
                // knockBackAmount.
                Vector2 directionOfKnockBack =
                    (other.transform.position - transform.position).normalized * knockBackAmount;

                iDamage.GetDamage(damageAmount, directionOfKnockBack);
            }
        }
    }

    /// <summary>
    /// Ignored once dying. Otherwise the base class lowers health and may call Die, then the
    /// knockback becomes the velocity and the stun starts. If this hit killed the bird, the death
    /// branch in FixedUpdate returns before the stun is used.
    /// </summary>
    public override void GetDamage(float damage, Vector2 knockBack)
    {
        if (die)
        {
            return;
        }

        base.GetDamage(damage, knockBack);

        velocity = knockBack;
        stunTimer = stunTime;

        birdAnimator.SetTrigger("Stun");

        getDamageEffect.Play();

        // The bar shows the current to max ratio, so 30 of 100 gives 0.3.
        healthBar.fillAmount = currentHealthPoints / maxHealthPoints;

        getDamageSound.Post(gameObject);
    }

    /// <summary>
    /// Replaces the base deactivation, so the object stays active for the fall. Setting die
    /// switches FixedUpdate to the death branch and makes GetDamage ignore further hits.
    /// </summary>
    public override void Die()
    {
        birdAnimator.SetTrigger("Die");

        healthbarHolder.gameObject.SetActive(false);

        die = true;

        dieSound.Post(gameObject);
    }

    /// <summary>
    /// Raycasts toward the player up to the given range against whatIsHitable. It returns true only
    /// if the first collider hit is on the player's own GameObject, so anything on the mask in
    /// between blocks sight, and a collider on a child object does not count.
    /// </summary>
    bool CheckForPlayer(float checkPlayerRange)
    {
        RaycastHit2D hit;

        hit = Physics2D.Raycast(transform.position, (playerPosition.position - transform.position).normalized,
            checkPlayerRange, whatIsHitable);
        if (hit.collider != null && hit.collider.gameObject == playerPosition.gameObject)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The dot of world right with the graphic's up axis is the cosine of its heading. For example,
    /// up pointing at 135 degrees gives about -0.71, which is below -0.5 for a flipCone of 0.5 and
    /// flips left. Each branch needs fliped in the opposite state, so it acts once per change of
    /// side.
    /// </summary>
    void UpdateAnimations()
    {
        if (birdAnimator == null)
            return;


        if (Vector2.Dot(Vector2.right, enemyGraphic.transform.up) < -flipCone && fliped == false)
        {
            fliped = true;
            enemyGraphic.transform.localScale = new Vector3(Mathf.Abs(enemyGraphic.transform.localScale.x),
                enemyGraphic.transform.localScale.y, enemyGraphic.transform.localScale.z);
            Debug.Log("left");
            enemySprite.transform.localEulerAngles = new Vector3(enemySprite.transform.localEulerAngles.x,
                transform.localEulerAngles.y, 90);
        }

        if (Vector2.Dot(Vector2.right, enemyGraphic.transform.up) > flipCone && fliped == true)
        {
            fliped = false;
            enemyGraphic.transform.localScale = new Vector3(-Mathf.Abs(enemyGraphic.transform.localScale.x),
                enemyGraphic.transform.localScale.y, enemyGraphic.transform.localScale.z);
            Debug.Log("right");
            enemySprite.transform.localEulerAngles = new Vector3(enemySprite.transform.localEulerAngles.x,
                transform.localEulerAngles.y, 90);
        }
    }
}
