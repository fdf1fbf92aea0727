/*
 * Drives the fox form of a switchable player character in Unity. Update reads input and sets
 * flags, FixedUpdate consumes and clears those flags, then applies jump, gravity and movement
 * through Controller2D.Move, and LateUpdate updates the animator and Wwise sounds. The shared
 * velocity field is written by input, jump, attack and slope code, and is handed between animals
 * through PlayerManager.lastAnimalVelocity in OnExitAnimal and AnimalTransition. An attack has two
 * phases: a press starts a charge that pins horizontal speed to zero, and StartAttack ends the
 * charge and opens a timed hit window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Controller2D))]
public class Fox : Animal
{
    #region Player info
    [Header("Player")]
    public GameObject playerGraphic;
    /// <summary>
    /// Looked up in Start and again in SetController.
    /// </summary>
    Controller2D controller;
    PlayerManager player;
    public LayerMask whatIsWater;
    #endregion
    #region Movement
    [Header("Movement")]
    public float moveSpeed = 6;
    float gravity;
    /// <summary>
    /// Units per second; it is multiplied by Time.deltaTime only when passed to Move.
    /// </summary>
    Vector3 velocity;
    /// <summary>
    /// SmoothDamp's running state, shared by the alive and dead branches so speed eases without
    /// jumps.
    /// </summary>
    float velocityXSmoothing;
    Vector2 directionalInput;
    public float accelerationTimeAirborne = .2f;
    public float accelerationTimeGrounded = .1f;
    #endregion
    #region Jump
    [Header("Jump")]
    public float maxJumpHeight = 4;
    public float minJumpHeight = 1;
    public float timeToJumpApex = .4f; //after how many seconds you reach max height
    /// <summary>
    /// Seconds of grace after leaving the ground during which a jump is still accepted.
    /// </summary>
    public float jumpForgivenessTimeValue;
    float jumpForgivenessTime;                                        //forgiveness to jump even if you aren't on the ground
    float maxJumpVelocity;                                           //max jump
    float minJumpVelocity;                                          //min jump
    /// <summary>
    /// Set in Update and consumed in FixedUpdate, so a press or release seen between physics steps
    /// is handled exactly once.
    /// </summary>
    bool onJumpUp;
    bool onJumpBoostDown;
    public LayerMask whatIsThrough;
    #endregion
    #region powers
    [Header("JumpBoost")]
    public float horizontalJumpBoostUp;
    public float horizontalJumpBoostDown;
    /// <summary>
    /// Set by a successful jump and cleared by VerticalJumpBoost once the fox starts falling.
    /// </summary>
    bool jumpBoost;
    public float climbStepsVelocity;


    [Header("WallSlide")]
    float lookDirX;
    #endregion

    [Header("Attack")]
    public Vector2 attackVelocity;
    /// <summary>
    /// True from the bite press until StartAttack. Meanwhile Attack zeroes horizontal speed and
    /// jumps are refused.
    /// </summary>
    bool chargeAttack;

    #region Sound
    [Header("Sound")]
    public AK.Wwise.Event footSteps;
    /// <summary>
    /// Parallel to surfaceSwitches: a surface with tag i selects switch i.
    /// </summary>
    public string[] surfaceTags;
    public AK.Wwise.Switch[] surfaceSwitches;
    Vector2 footTransform;

    [Space]
    public AK.Wwise.Event jump;
    [Space]
    public AK.Wwise.Event land;
    /// <summary>
    /// Makes the land sound post once per touchdown instead of every grounded frame.
    /// </summary>
    bool landed;
    [Space]
    public AK.Wwise.Event biteAttack;
    #endregion

    #region SetCollisions

    [Header("SetCollisions")]
    public float checkCollisionRange;

    #endregion

    #region Attack
    public Vector2 attackSize;
    public Transform attackTransform;
    public LayerMask enemyMask;
    /// <summary>
    /// Targets already damaged by the current bite, cleared when a new bite starts.
    /// </summary>
    List<IDamage> hitEnemys = new List<IDamage>();
    public float attackTimerValue;
    /// <summary>
    /// Loaded on the bite press but counted down only while attacking.
    /// </summary>
    float attackTimer;
    public float damageAmount;
    public float knockBackForce;
    bool attacking;
    #endregion

    #region  Getters / Setters

    public override KindOfAnimalType KindOfAnimal => KindOfAnimalType.Fox;

    #endregion

    #region Basic function

    void Start()
    {
        //Set Variables
        controller = GetComponent<Controller2D>();
        player = GetComponent<PlayerManager>();

        // set gravity
        gravity = -(2 * maxJumpHeight) / Mathf.Pow(timeToJumpApex, 2);
        maxJumpVelocity = Mathf.Abs(gravity) * timeToJumpApex;
        minJumpVelocity = Mathf.Sqrt(2 * Mathf.Abs(gravity) * minJumpHeight);

        lookDirX = 1;
    }

    void Update()
    {
        if (player.dead) //The player's is dead
        {
            float targetVelocityX = 0;
            // While dead, movement runs here in Update and FixedUpdate returns early. Horizontal
            // speed eases to zero.
            velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, (controller.collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);
            if (Physics2D.OverlapCircle(transform.position, 0.2f, whatIsWater)) //if it's on the water, reduce speed and sink
            {
                // In water, vertical speed is set to one frame of gravity rather than accumulated,
                // so the body sinks at a constant slow rate: at -50 and 60 fps that is about -0.83
                // per second.
                velocity.y = gravity * Time.deltaTime;
            }
            else
            {
                velocity.y += Time.deltaTime * gravity;
            }
            controller.Move(velocity * Time.deltaTime, directionalInput);
        }
        else
        {
            #region InputDetection
            // Returning here skips all other input this frame once the switch is requested.
            if (Input.GetKeyDown(KeyCode.JoystickButton1) || Input.GetKeyDown(KeyCode.E)) //Ability Keys
            {
                player.SwitchToPlayer();
                return;
            }
            directionalInput = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
            // LookDirection changes facing only when grounded with input past 0.5. The block below
            // also flips facing with a 0.25 threshold, in the air too, unless attacking.
            LookDirection();
            if (!attacking)
            {
                if (Mathf.Abs(directionalInput.x) > 0.25f)
                {
                    lookDirX = Mathf.Sign(directionalInput.x);
                    // Keeps the scale's magnitude and sets its sign from the facing, mirroring the
                    // graphic.
                    playerGraphic.transform.localScale = new Vector3(Mathf.Abs(playerGraphic.transform.localScale.x) * lookDirX, playerGraphic.transform.localScale.y);
                }
            }
            #endregion
            Attack();
            //jumpForgiveness logic, for when you aren't touching the ground
            if (!controller.collisions.below)
                jumpForgivenessTime -= Time.deltaTime;
            else
                jumpForgivenessTime = jumpForgivenessTimeValue;
            #region JumpInput
            if (Input.GetKeyUp(KeyCode.JoystickButton0) || Input.GetKeyUp(KeyCode.Space))
            {
                onJumpUp = true;
            }
            // True when a pass-through layer lies within 1 unit below the collider's bottom edge.
            bool jumpsThrough = Physics2D.Raycast(new Vector2(transform.position.x, controller.collider.bounds.min.y), Vector2.down, 1, whatIsThrough);
            if (Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Space))
            {
                // The jump is ignored when holding down (y at or below -0.5) over a pass-through
                // platform, and also during a charge or attack.
                if (directionalInput.y > -.5f || !jumpsThrough)
                {
                    if (!attacking && !chargeAttack)
                        onJumpBoostDown = true; //Set onJumpBoost so it can be executed on FixedUpdate
                }
            }

            #endregion
        }
    }

    void FixedUpdate()
    {
        if (player.dead) //The player is dead
        {
            return;
        }
        // Order matters: the early-release cut applies before a new jump, so a release and a press
        // in one step still give a full jump.
        if (onJumpUp)
        {
            onJumpUp = false;
            OnJumpInputUp();
        }

        if (onJumpBoostDown)
        {
            onJumpBoostDown = false;
            OnJumpBoostInputDown();
        }
        // Runs before CalculateVelocity, so the boosted horizontal speed is then eased by
        // SmoothDamp toward the input speed.
        VerticalJumpBoost();
        CalculateVelocity();
        controller.Move(velocity * Time.deltaTime, directionalInput);

        // Touching the floor or ceiling stops gravity from building up between steps.
        if (controller.collisions.above || controller.collisions.below) //resetVelocity
        {
            if (controller.collisions.slidingDownMaxSlope) //Vertical velocity is inversely proportional to slopes normal
            {
                // On a too-steep slope, this adds back part of the gravity added in
                // CalculateVelocity, scaled by the normal's y, so the fox slides instead of
                // stopping.
                velocity.y += controller.collisions.slopeNormal.y * -gravity * Time.deltaTime;
            }
            else
            {
                velocity.y = 0;
            }
        }
    }

    public void LateUpdate()
    {
        UpdateAnimations();
        UpdateSounds();
    }
    #endregion

    #region Movement
    void LookDirection()
    {
        if (Mathf.Abs(directionalInput.x) > .5f && controller.collisions.below)
        {
            lookDirX = Mathf.Sign(directionalInput.x);
        }
    }
    private void VerticalJumpBoost() //Si esta volando y no esta en el suelo
    {
        // Fires once per boosted jump, at the first step it falls while airborne, snapping
        // horizontal speed to horizontalJumpBoostDown. Mathf.Sign(0) is 1, so zero speed becomes
        // rightward.
        if (velocity.y < 0 && jumpBoost && !controller.collisions.below)
        {
            velocity.x = horizontalJumpBoostDown * Mathf.Sign(velocity.x);
            jumpBoost = false;
        }
    }

    public void OnJumpBoostInputDown()
    {
        // Zeroing the timer uses up the grace window, so a second press in the air does nothing.
        if (jumpForgivenessTime > 0)
        {
            jumpBoost = true;
            jumpForgivenessTime = 0;
            if (controller.collisions.slidingDownMaxSlope)
            {
                // On a max slope the jump follows the slope normal unless input is exactly the
                // full press toward the slope. In that case no velocity changes, but the grace
                // window and jumpBoost are still spent.
                if (directionalInput.x != -Mathf.Sign(controller.collisions.slopeNormal.x))
                {//Not jumping against the max slope
                    velocity.y = maxJumpVelocity * controller.collisions.slopeNormal.y;
                    velocity.x = maxJumpVelocity * controller.collisions.slopeNormal.x;
                }
            }
            else  //Normal jump
            {
                velocity.y = maxJumpVelocity;
                // A normal jump's horizontal speed comes from the facing, not the stick amount.
                velocity.x = horizontalJumpBoostUp * lookDirX;
                player.playerAnimator.SetBool("Jumping", true);
                jump.Post(gameObject);
            }
        }
    }

    public void OnJumpInputUp()
    {
        // Releasing early caps rising speed at minJumpVelocity, giving variable jump height. It
        // has no effect when already slower, such as when falling.
        if (velocity.y > minJumpVelocity)
        {
            velocity.y = minJumpVelocity;
        }
    }
    private void ClimbSteps()
    {
        float distance = 1; //raycast distance
        // Casts 1 unit ahead from the upper corner on the facing side. A side hit with a clear
        // cast means a low step.
        Vector2 checkHeight = lookDirX == -1 ? controller.raycastOrigins.topLeft : controller.raycastOrigins.topRight;
        RaycastHit2D aheadStep = Physics2D.Raycast(checkHeight, Vector2.right * lookDirX, distance, controller.collisionMask);
        Debug.DrawRay(checkHeight, Vector2.right * Mathf.Sign(lookDirX) * distance, Color.green);
        bool collWithStep = lookDirX < 0 ? controller.collisions.left : controller.collisions.right;
        // Climbing needs near full speed (within 0.5 of moveSpeed) and no active jump boost.
        if (collWithStep && !aheadStep && !jumpBoost && Mathf.Abs(velocity.x) > moveSpeed - .5f) //Make it climb as an step
        {
            velocity.y = climbStepsVelocity;
        }
        else
        {
            if (!jumpBoost && velocity.y > 0) velocity.y = 0; // gravedad no demasiada fuerte
        }
    }
    void CalculateVelocity()
    {
        // During a charge horizontal speed is left alone, since Attack pins it to zero.
        if (!chargeAttack)
        {
            // The dead zone writes back into directionalInput, so Move also receives zero for
            // small input.
            if (Mathf.Abs(directionalInput.x) < .25f)
            {
                directionalInput.x = 0;
            }
            float targetVelocityX = directionalInput.x * moveSpeed;

            velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, (controller.collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);
        }
        velocity.y += gravity * Time.deltaTime;
    }

    #region Animal transitions
    public override void AnimalTransition()
    {
        SetCollision();
        velocity = player.lastAnimalVelocity;
        // The angle of Vector2.up is 90, so the rotation is 0 and the graphic is reset upright.
        float angle = Mathf.Atan2(Vector2.up.y, Vector2.up.x) * Mathf.Rad2Deg;
        playerGraphic.transform.rotation = Quaternion.Euler(0, 0, angle - 90);
        foreach (GameObject graphic in player.playerGraphics) graphic.SetActive(false);
        // Hides all graphics, then shows only index 1.
        player.playerGraphics[1].SetActive(true);
        player.playerAnimator.SetBool("Wolve", true);
        // If airborne on arrival, the jump animation state is set so the fox does not appear
        // grounded.
        if (!controller.collisions.below) //If it's flying set jumping to true
        {
            player.playerAnimator.SetBool("Jumping", true);
            if (velocity.y < 0)
            {
                player.playerAnimator.SetBool("Jumping", true);
            }
        }
    }
    /// <summary>
    /// Casts four horizontal rays of checkCollisionRange from the collider's centre x, at its top
    /// and bottom edges inset 0.05. If nothing is near, it shrinks the collider to the fox shape
    /// and recomputes ray spacing, otherwise it keeps retrying.
    /// </summary>
    public void SetCollision()
    {
        //small colliders if there's no collision around
        #region OccupyingAction
        bool hitBackTop = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        bool hitFrontTop = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);
        bool hitBackBot = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        bool hitFrontBot = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);
        if (!hitBackTop && !hitFrontTop && !hitBackBot && !hitFrontBot)
        {
            controller.collider.size = new Vector2(0.898f, 0.547f);
            controller.collider.offset = new Vector2(0.067f, -0.189f);
            controller.CalculateRaySpacing();
        }
        else
        {
            StartCoroutine(SetColissionLoop());
        }
        #endregion
    }
    /// <summary>
    /// Each retry starts a fresh coroutine after 0.5 s instead of looping, and stops once all four
    /// rays are clear.
    /// </summary>
    public IEnumerator SetColissionLoop()
    {
        //small colliders if there's no collision around
        #region OccupyingAction
        bool hitBackTop = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        bool hitFrontTop = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);
        bool hitBackBot = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        bool hitFrontBot = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);
        if (!hitBackTop && !hitFrontTop && !hitBackBot && !hitFrontBot)
        {
            controller.collider.size = new Vector2(0.898f, 0.547f);
            controller.collider.offset = new Vector2(0.067f, -0.189f);
            controller.CalculateRaySpacing();
            yield break;
        }
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(SetColissionLoop());
        #endregion
    }
    public override void OnExitAnimal()
    {
        // Saved so the next animal's AnimalTransition continues with this velocity.
        player.lastAnimalVelocity = velocity;
    }
    #endregion

    #endregion

    #region Animations
    public void UpdateAnimations()
    {
        // Same 0.25 dead zone as CalculateVelocity, so the animation and movement agree on when
        // the fox stands still.
        if (Mathf.Abs(directionalInput.x) < .25f)
        {
            directionalInput.x = 0;
        }
        float percentSpeed = Mathf.Abs(directionalInput.x); //Percentage of speed of the player
        player.playerAnimator.SetBool("IsAirborn", !controller.collisions.below);
        if (!controller.collisions.below || percentSpeed == 0)
        {
            player.playerAnimator.SetBool("Running", false);
            player.playerAnimator.SetBool("Walking", false);
            Vector2 aDir = Vector2.up;
            // Eases the graphic back upright. The Slerp factor of deltaTime*10 gives a quick but
            // smooth turn.
            Quaternion newRot = Quaternion.AngleAxis(Mathf.Atan2(aDir.y, aDir.x) * Mathf.Rad2Deg - 90, Vector3.forward);
            playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, newRot, Time.deltaTime * 10);
        }
        else
        {
            // While moving on the ground, the graphic tilts toward the ground normal found within
            // 2 units below.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, 2, controller.collisionMask);
            if (hit)
            {
                Vector2 aDir = hit.normal;
                Quaternion newRot = Quaternion.AngleAxis(Mathf.Atan2(aDir.y, aDir.x) * Mathf.Rad2Deg - 90, Vector3.forward);
                playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, newRot, Time.deltaTime * 10);
            }
            if (Mathf.Abs(directionalInput.x) > 0.7f)
            {
                player.playerAnimator.SetBool("Running", true);
            }
            else
            {
                player.playerAnimator.SetBool("Running", false);
                player.playerAnimator.SetBool("Walking", true);
                // Walk playback scales with input: 0.5 plays at 1.5x.
                player.playerAnimator.SetFloat("Walk_Speed_Multiplier", percentSpeed * 3);
            }
        }
        // Falling is shown only when airborne and descending. Both branches clear Jumping each
        // LateUpdate.
        if (!controller.collisions.below && velocity.y < 0)
        {
            player.playerAnimator.SetBool("Falling", true);
            player.playerAnimator.SetBool("Jumping", false);
        }
        else
        {
            player.playerAnimator.SetBool("Falling", false);
            player.playerAnimator.SetBool("Jumping", false);
        }
    }
    #endregion

    #region Attack
    void Attack()
    {
        if (Input.GetKeyDown(KeyCode.JoystickButton2) || Input.GetKeyDown(KeyCode.Mouse0))
        {
            // A bite can start only on the ground with no charge or attack in progress. The
            // trigger starts the animation and the timer sets the later hit window's length.
            if (controller.collisions.below && !chargeAttack && !attacking)
            {
                player.playerAnimator.SetTrigger("BiteAttack");
                chargeAttack = true;
                attackTimer = attackTimerValue;
                hitEnemys.Clear();
            }
        }
        if (chargeAttack)
        {
            velocity.x = 0;
        }
        // Hit detection and the countdown run only after StartAttack has set attacking.
        if (!attacking) return;
        if (attackTimer <= 0)
        {
            attacking = false;
            return;
        }
        attackTimer -= Time.deltaTime;
        // The hit box is rotated by attackTransform's local z angle.
        Collider2D[] collider = Physics2D.OverlapBoxAll(attackTransform.position, attackSize, attackTransform.localEulerAngles.z, enemyMask);
        foreach (var c in collider)
        {
            IDamage iDamage = c.GetComponent<IDamage>();
            if (iDamage != null)
            {
                // Each target is damaged at most once per bite. Knockback points from the fox
                // toward the target, scaled by knockBackForce.
                if (!hitEnemys.Contains(iDamage))
                {
                    hitEnemys.Add(iDamage);
                    Vector2 direction = (c.transform.position - this.transform.position).normalized;
                    iDamage.GetDamage(damageAmount, direction * knockBackForce);
                }
            }
        }
        // Stops the lunge once anything has been hit.
        if (hitEnemys.Count > 0)
        {
            velocity.x = 0;
        }
    }

    public void StartAttack()
    {
        biteAttack.Post(gameObject);
        chargeAttack = false;
        attacking = true;
        // Guarantees a lunge even without input: with attackVelocity.x 10, no input and facing
        // left, the lunge is 0.5*-1*10 = -5.
        if (Mathf.Abs(directionalInput.x) < .5f)
        {
            directionalInput.x = .5f * lookDirX;
        }
        velocity.x = attackVelocity.x * directionalInput.x;
        velocity.y = attackVelocity.y;
    }

    #endregion

    private void UpdateSounds()
    {
        footTransform = new Vector2(transform.position.x, controller.collider.bounds.min.y);
        // Casts 5 units down from the bottom centre. The first tag match selects the Wwise surface
        // switch for footsteps.
        RaycastHit2D surfaceHit = Physics2D.Raycast(footTransform, Vector2.down, 5, controller.collisionMask);

        if (surfaceHit)
        {
            for (int i = 0; i < surfaceTags.Length; i++)
            {
                if (surfaceHit.collider.gameObject.tag == surfaceTags[i])
                {
                    surfaceSwitches[i].SetValue(gameObject);
                    break;
                }
            }
        }

        // Plays the land sound on each change to grounded, including the first grounded frame.
        if (controller.collisions.below)
        {
            if (!landed)
            {
                land.Post(gameObject);
                landed = true;
            }
        }
        else landed = false;
    }

    /// <summary>
    /// Posts one footstep event per call.
    /// </summary>
    public void PlayFootstepSound()
    {
        footSteps.Post(gameObject);
    }
    #region Getters
    /// <summary>
    /// Performs the same lookups as Start, so the fields are set even if this runs before Start.
    /// </summary>
    public override void SetController()
    {
        controller = GetComponent<Controller2D>();
        player = GetComponent<PlayerManager>();
    }
    /// <summary>
    /// Always draws the red attack box. The yellow switching rays are drawn only once controller is
    /// set.
    /// </summary>
    private void OnDrawGizmos() //Attack area and the rays used to check collisions when switching
    {
        Gizmos.color = new Color(255, 0, 0, .5f);
        Gizmos.DrawCube(attackTransform.position, attackSize);

        if (controller == null) return;
        Gizmos.color = Color.yellow;
        Gizmos.DrawRay(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.left * checkCollisionRange);
        Gizmos.DrawRay(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.right * checkCollisionRange);
        Gizmos.DrawRay(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.left * checkCollisionRange);
        Gizmos.DrawRay(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.right * checkCollisionRange);
    }
    #endregion
}
