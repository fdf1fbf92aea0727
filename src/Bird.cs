/*
 * Drives a bird form of the player with two movement modes that share one velocity. The ground
 * mode is platformer movement with gravity, jumps and a charged takeoff; the flight mode keeps a
 * scalar speed and pushes it along the graphic's facing. Update handles death, water and switching
 * back to the player, queues wing flaps and runs the attack window. FixedUpdate picks Move or Fly
 * by the fly flag, hands the velocity to Controller2D, and outside flight clears vertical speed
 * after ground or ceiling contact. LateUpdate turns orientation and grounding into animator flags
 * and Wwise audio, while AnimalTransition and OnExitAnimal set up the form and carry velocity
 * between forms through the PlayerManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controller2D is required because every move goes through its Move call, and its collision flags
/// decide grounding.
/// </summary>
[RequireComponent(typeof(Controller2D))]
public class Bird : Animal
{
    [Header("Player")]
    public GameObject playerGraphic;
    /// <summary>
    /// Fetched in Start and SetController; it holds the animator, the death and invincibility
    /// state, the graphics list and the velocity carried between forms.
    /// </summary>
    PlayerManager player;
    /// <summary>
    /// Water layers, tested with overlap circles at the root position: radius 0.2 for the dead
    /// sinking case and 0.3 for leaving the form.
    /// </summary>
    public LayerMask whatIsWater;

    #region TopDown private fields
    /// <summary>
    /// True when the stick vector is shorter than 0.1; flight then keeps its current heading
    /// instead of steering.
    /// </summary>
    bool noInput;
    /// <summary>
    /// Velocity in units per second, shared by the ground and flight code; it is scaled by the step
    /// time only when passed to the controller.
    /// </summary>
    Vector2 velocity;
    Vector2 directionalInput;
    #endregion

    #region Fly

    [Header("Fly")]
    public float maxFlySpeed;
    /// <summary>
    /// Speed added to flySpeed by each wing flap. flydashing marks a flap requested in Update,
    /// which Fly applies on a later physics step outside a wall dash.
    /// </summary>
    public float flydash;
    bool flydashing;
    /// <summary>
    /// downSpeed raises flySpeed per second while diving or stalling; upSpeed lowers it per second
    /// while climbing.
    /// </summary>
    public float downSpeed;
    public float upSpeed;
    /// <summary>
    /// Scalar flight speed; Fly sets velocity to the graphic's up direction times this value.
    /// </summary>
    public float flySpeed;
    public float flyRotationSpeed;


    /// <summary>
    /// Turn rate used while stalled and during a wall dash.
    /// </summary>
    public float fallDownRotationSpeed;
    public float fallDownTimerValue;
    /// <summary>
    /// Counts down a stall that starts when climbing drops flySpeed below minFlySpeed; while it is
    /// positive the bird is pulled nose down and gains speed.
    /// </summary>
    float fallDownTimer;

    /// <summary>
    /// Selects Fly over Move in FixedUpdate; a ground takeoff or entering the form in the air sets
    /// it, and landing clears it.
    /// </summary>
    bool fly;

    public float dashCoolDownValue;
    /// <summary>
    /// Seconds until the next flap is allowed; it keeps falling below zero between flaps, and a
    /// flap needs it to be negative.
    /// </summary>
    float dashCooldown;

    public float minFlySpeed;
    /// <summary>
    /// Remaining flaps, shown by enabling the first flapAmount entries of dashFlaps; reset to 3 on
    /// landing, on entering the form and on hitting an enemy.
    /// </summary>
    int flapAmount = 3;


    #endregion

    #region Dash
    [Header("WallDash")]
    public float dashForce;
    public float dashTimerValue;
    /// <summary>
    /// While positive, Fly ignores steering and moves along dashDirection at dashForce; it is set
    /// to dashTimerValue when the ray from checkDashPos meets a dash-able surface.
    /// </summary>
    float dashTimer;
    public Transform checkDashPos;
    public float checkDashLength;
    public LayerMask whatIsDashAble;
    /// <summary>
    /// Unit direction of the current wall dash: the approach vector mirrored across the hit
    /// surface's normal.
    /// </summary>
    Vector2 dashDirection;
    #endregion

    #region PLatformer private fields

    #region Platform Move

    [Header("Move")]
    public float moveSpeed;
    /// <summary>
    /// Takeoff speed when the charge reaches chargeTime; smaller charges scale it linearly.
    /// </summary>
    public float groundDashSpeedMax;
    float groundDashSpeed;
    /// <summary>
    /// Guards landing in Fly: false right after a ground takeoff, true once a flight step finds no
    /// ground below, so the takeoff step itself does not end flight.
    /// </summary>
    bool canMove;
    /// <summary>
    /// chargeTime caps the charge used for takeoff speed; currentChargeTime grows while the jump
    /// button is held on the ground and resets when airborne or after a jump.
    /// </summary>
    public float chargeTime;
    public float currentChargeTime;
    /// <summary>
    /// Damping state for SmoothDamp on horizontal speed, shared by the dead branch and
    /// CalculateVelocity.
    /// </summary>
    float velocityXSmoothing;
    public float accelerationTimeGrounded = .1f;
    #endregion

    #region Platform Jump
    [Header("Jump")]
    public float horizontalBoost;
    public float jumpHeight = 4;
    public float timeToJumpApex = .4f;
    public float accelerationTimeAirborne = 0.2f;
    float jumpVelocity;
    float groundGravity;
    /// <summary>
    /// Charge time that separates a plain jump from a flight takeoff: releasing earlier jumps, and
    /// releasing later takes off.
    /// </summary>
    public float jumpTime;
    /// <summary>
    /// Set while the jump button is held on valid ground and cleared when airborne; a release only
    /// acts while it is true.
    /// </summary>
    bool canJump;
    /// <summary>
    /// Pass-through layers; holding down over them keeps a press from charging or arming a jump.
    /// </summary>
    public LayerMask whatIsThrough;
    #endregion

    #endregion

    #region Attack
    /// <summary>
    /// attackSize is the box, in world units, checked around the graphic during the attack window
    /// and drawn by OnDrawGizmos.
    /// </summary>
    [Header("Attack")]
    public Vector2 attackSize;

    public float damageTimerValue;
    /// <summary>
    /// Attack window in seconds, opened by each applied flap; DoDamage only checks for hits while
    /// it is positive.
    /// </summary>
    float damageTimer;

    /// <summary>
    /// Copied into the player's invincibility timer when a flap is applied.
    /// </summary>
    public float invincibleTimerValue;
    float invincibleTimer;

    public LayerMask enemyMask;
    public float damageAmount;
    public float knockBackAmount;

    /// <summary>
    /// Enemies already damaged in the current attack window, so later frames of the same window do
    /// not hit them again; cleared when the next flap is applied.
    /// </summary>
    List<IDamage> hitEnemys = new List<IDamage>();
    #endregion

    #region Sounds
    [Header("Audio")]
    public AK.Wwise.Event footSteps;
    /// <summary>
    /// Parallel to surfaceSwitches: the switch at the index of the first tag matching the ground
    /// below is set.
    /// </summary>
    public string[] surfaceTags;
    public AK.Wwise.Switch[] surfaceSwitches;
    [Space]
    public AK.Wwise.Event flapWings;
    [Space]
    public AK.Wwise.Event land;
    /// <summary>
    /// Latch so the land event posts once per touchdown; cleared whenever the bird is not grounded.
    /// </summary>
    bool landed;
    [Space]
    public AK.Wwise.Event jump;
    [Space]

    public AK.Wwise.Event takeOff;
    public AK.Wwise.Event startWind;

    [Space]
    public AK.Wwise.RTPC flyAudioSpeed;
    #endregion

    #region Animation
    [Header("Animations")]
    public float nosediveConeDownwards;
    public float flipCone;
    /// <summary>
    /// Whether the graphic is mirrored to face left; with a positive flipCone, the gap between the
    /// two thresholds keeps it from toggling every frame near vertical.
    /// </summary>
    bool fliped;
    #endregion


    #region Variabeln
    Controller2D controller;
    bool onJumpDown;
    /// <summary>
    /// Release and hold state of the jump button from Update, read by Move on the physics step.
    /// </summary>
    bool onJumpUp;
    bool onJump;
    #endregion

    #region UI
    [Header("UI")]
    public Image[] dashFlaps;
    public GameObject BirdUI;
    #endregion

    [Header("SetCollisions")]
    public float checkCollisionRange;

    public override KindOfAnimalType KindOfAnimal => KindOfAnimalType.Bird;

    void Start()
    {
        controller = GetComponent<Controller2D>();
        player = GetComponent<PlayerManager>();
        // Gravity and launch speed follow from the jump shape: with jumpHeight 4 and
        // timeToJumpApex 0.4, gravity is -8 / 0.16 = -50 and jumpVelocity is 50 * 0.4 = 20, which
        // reaches height 4 after 0.4 seconds.
        groundGravity = -(2 * jumpHeight) / Mathf.Pow(timeToJumpApex, 2);
        jumpVelocity = Mathf.Abs(groundGravity) * timeToJumpApex;
    }

    #region Update

    void Update()
    {

        // A dead bird keeps falling under the controller, with horizontal speed easing to zero,
        // and returns before any input is read.
        if (player.dead)
        {
            float targetVelocityX = 0;
            velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, (controller.collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);

            // In water the vertical speed is set, not added, so the body sinks at a steady rate
            // instead of accelerating.
            if (Physics2D.OverlapCircle(transform.position, .2f, whatIsWater))
            {
                velocity.y = groundGravity * Time.deltaTime;
            }
            else
            {
                velocity.y += Time.deltaTime * groundGravity;
            }

            controller.Move(velocity * Time.deltaTime, directionalInput);

            // Eases the graphic back to the root's orientation; subtracting 90 makes the graphic's
            // up axis point where the angle points.
            Vector2 normalized = transform.up;
            float aAngle = Mathf.Atan2(normalized.y, normalized.x) * Mathf.Rad2Deg - 90;
            Quaternion targetRotation = Quaternion.AngleAxis(aAngle, Vector3.forward);
            playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, targetRotation, Time.deltaTime * 3f);

            return;
        }

        // Touching water drops out of bird form, as does the button below.
        if (Physics2D.OverlapCircle(transform.position, .3f, whatIsWater))
        {
            player.SwitchToPlayer();
            return;
        }

        if (Input.GetKeyDown(KeyCode.JoystickButton1))
        {
            player.SwitchToPlayer();
            return;
        }

        //Input
        directionalInput = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        noInput = directionalInput.magnitude < .1f;

        dashCooldown -= Time.deltaTime;

        // A flap needs flight, speed below maxFlySpeed, a flap left and an elapsed cooldown; it
        // only sets flydashing, and Fly applies the boost on the physics step.
        if (Input.GetKeyDown(KeyCode.JoystickButton0) && flySpeed < maxFlySpeed && flapAmount > 0 && fly && dashCooldown < 0)
        {
            flydashing = true;
            flapAmount -= 1;
            dashCooldown = dashCoolDownValue;
            // Redraws the indicators: after one of three is used, indices 0 and 1 stay enabled.
            foreach (Image image in dashFlaps)
            {
                image.enabled = false;
            }
            for (int i = 0; i < flapAmount; i++)
            {
                dashFlaps[i].enabled = true;
            }
        }

        if (Input.GetKeyDown(KeyCode.JoystickButton0))
        {
            onJumpDown = true;
        }

        // Release is only recorded out of flight; Move consumes it when grounded with canJump and
        // drops it in the air.
        if (Input.GetKeyUp(KeyCode.JoystickButton0) && !fly)
        {
            onJumpUp = true;
        }

        onJump = Input.GetKey(KeyCode.JoystickButton0);

        // The attack only runs in flight; on the ground damageTimer is left as it is.
        if (fly)
        {
            DoDamage();
        }
    }

    #region Damage

    /// <summary>
    /// Checks a rotated box at the graphic for enemies while the attack window lasts; the first
    /// enemy not yet hit takes damage with knockback pointing from the bird to it, and the flaps
    /// refill to three.
    /// </summary>
    void DoDamage()
    {
        // Run attack timer
        if (damageTimer <= 0)
            return;

        damageTimer -= Time.deltaTime;

        // Check for enemy collision
        Collider2D[] attackCollider = Physics2D.OverlapBoxAll(playerGraphic.transform.position, attackSize, playerGraphic.transform.localEulerAngles.z, enemyMask);
        // Returns after the first new hit, so at most one enemy is damaged per frame; others in
        // the box can be hit on later frames of the window.
        foreach (Collider2D col in attackCollider)
        {
            IDamage enemy = col.GetComponent<IDamage>();
            if (enemy != null && !hitEnemys.Contains(enemy))
            {
                Vector2 direction = (col.transform.position - transform.position).normalized;
                enemy.GetDamage(damageAmount, direction * knockBackAmount);
                hitEnemys.Add(enemy);

                flapAmount = 3;
                foreach (Image image in dashFlaps)
                {
                    image.enabled = true;
                }
                return;
            }
        }
    }

    #endregion

    /// <summary>
    /// Physics step: the mode's method sets velocity, then the controller moves by it, with
    /// Time.deltaTime here being the fixed step.
    /// </summary>
    private void FixedUpdate()
    {
        if (player.dead)
            return;

        //velocity
        if (!fly)
        {
            Move();
        }
        else
        {
            Fly();

            player.playerAnimator.SetBool("IsAirborn", true);
        }

        //platform
        controller.Move(velocity * Time.deltaTime, directionalInput);

        // Outside flight, ground or ceiling contact zeroes vertical speed so gravity does not
        // build up. On a slope too steep to stand on, the normal's y component offsets part of
        // this step's gravity instead, so with normal.y 0.6 the downward speed still grows by 40
        // percent of gravity.
        if (controller.collisions.above || controller.collisions.below)
        {
            if (false == fly)
            {
                if (controller.collisions.slidingDownMaxSlope)
                {
                    velocity.y += controller.collisions.slopeNormal.y * -groundGravity * Time.deltaTime;
                }
                else
                {
                    velocity.y = 0;
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Runs after this frame's Update, so the animator and audio read the final orientation and
    /// grounding.
    /// </summary>
    private void LateUpdate()
    {
        UpdateAnimations();
        UpdateSounds();
    }

    /// <summary>
    /// Flight step: lands on ground contact; otherwise it continues a wall dash, or applies a
    /// queued flap, probes for a dash-able surface ahead and updates speed and heading by the
    /// stall, dive and climb rules.
    /// </summary>
    void Fly()
    {
        if (controller.collisions.below)
        {
            // canMove is false on the takeoff step, so a takeoff that still touches ground does
            // not land at once; landing levels the graphic at -90 degrees, leaves flight and
            // refills the flaps.
            if (canMove)
            {
                float aAngle = Mathf.Atan2(Vector2.right.y, Vector2.right.x) * Mathf.Rad2Deg;
                playerGraphic.transform.rotation = Quaternion.Euler(0, 0, aAngle - 90);
                fly = false;
                flapAmount = 3;
                foreach (Image image in dashFlaps)
                {
                    image.enabled = true;
                }
                return;
            }
        }
        else
        {
            canMove = true;
        }


        // Clears the vertical mirroring used for walking, since in flight the facing comes from
        // rotation.
        playerGraphic.transform.localScale = new Vector3(playerGraphic.transform.localScale.x, Mathf.Abs(playerGraphic.transform.localScale.y));

        if (dashTimer > 0)
        {
            Vector2 normalized = dashDirection;
            float aAngle = Mathf.Atan2(normalized.y, normalized.x) * Mathf.Rad2Deg - 90;
            Quaternion targetRotation = Quaternion.AngleAxis(aAngle, Vector3.forward);
            playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, targetRotation, Time.deltaTime * fallDownRotationSpeed);

            velocity = dashDirection * dashForce;
            dashTimer -= Time.deltaTime;
        }
        else
        {
            // Applies the flap queued in Update: speed boost, animation and sound, a fresh attack
            // window with an empty hit list, and invincibility on the player.
            if (flydashing)
            {
                flySpeed += flydash;
                player.playerAnimator.SetTrigger("Dash");
                flapWings.Post(gameObject);
                flydashing = false;

                hitEnemys.Clear();
                damageTimer = damageTimerValue;
                player.invincibleTimer = invincibleTimerValue;
                player.invincible = true;
            }
            // A dash-able surface within checkDashLength of checkDashPos, along the heading,
            // starts a wall dash.
            RaycastHit2D hitinfo = Physics2D.Raycast(checkDashPos.position, playerGraphic.transform.up, checkDashLength, whatIsDashAble);

            if (hitinfo)
            {
                dashTimer = dashTimerValue;
                Vector2 inDir = checkDashPos.position;
                // Mirrors the vector from checkDashPos to the hit point across the surface normal:
                // heading (1, -1) into a floor with normal (0, 1) leaves as (1, 1) normalized, and
                // heading (1, 0) into a wall with normal (-1, 0) comes back as (-1, 0).
                Vector2 outDir = Vector2.Reflect(hitinfo.point - inDir, hitinfo.normal);
                dashDirection = outDir.normalized;
            }

            if (fallDownTimer > 0)
            {
                flySpeed += downSpeed * Time.deltaTime;

                // The stall target points straight down, tilted by the horizontal input; a full
                // push right gives (1, -1), 45 degrees below horizontal.
                Vector2 normalized = new Vector2(directionalInput.x, Vector2.down.y);
                float aAngle = Mathf.Atan2(normalized.y, normalized.x) * Mathf.Rad2Deg - 90;
                Quaternion targetRotation = Quaternion.AngleAxis(aAngle, Vector3.forward);
                playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, targetRotation, Time.deltaTime * fallDownRotationSpeed);
                velocity = playerGraphic.transform.up * flySpeed;

                fallDownTimer -= Time.deltaTime;

            }
            else
            {
                // Gliding level or downward gains speed only when the graphic is pitched far
                // enough. The test uses the quaternion's z component, not an angle: nose straight
                // down is a -180 degree rotation with z of -1 and passes, while level flight to
                // the right is -90 degrees with z about -0.707 and does not.
                if (velocity.y <= 0f)
                {
                    if (Mathf.Abs(playerGraphic.transform.rotation.z) > 0.8f && flySpeed < maxFlySpeed)
                    {
                        flySpeed += downSpeed * Time.deltaTime;
                    }
                }
                else if (velocity.y > 0)
                {
                    // Climbing bleeds speed; falling under minFlySpeed starts the stall timer,
                    // which takes over on the following steps.
                    flySpeed -= upSpeed * Time.deltaTime;

                    if (flySpeed < minFlySpeed)
                    {
                        fallDownTimer = fallDownTimerValue;
                    }

                }
                if (!noInput)
                {
                    // The target angle minus 90 turns the graphic's up axis toward the stick, so
                    // pushing up-right heads the bird up-right.
                    Vector2 normalized = directionalInput;
                    float aAngle = Mathf.Atan2(normalized.y, normalized.x) * Mathf.Rad2Deg - 90;
                    Quaternion targetRotation = Quaternion.AngleAxis(aAngle, Vector3.forward);
                    playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, targetRotation, Time.deltaTime * flyRotationSpeed);
                }
                velocity = playerGraphic.transform.up * flySpeed;
            }
        }   
    }

    /// <summary>
    /// Ground step: orients and animates the graphic and applies walking and gravity. It then turns
    /// the jump button into a charge, a jump on release or, after a long enough charge, a takeoff
    /// into flight.
    /// </summary>
    void Move()
    {

        #region Animation

        if (Mathf.Abs(directionalInput.x) > .1f)
        {
            player.playerAnimator.SetBool("Walking", true);
            // Faces the walk direction by mirroring the y scale, which reads as horizontal because
            // the graphic rests rotated -90 degrees.
            float turn = Mathf.Sign(directionalInput.x);
            playerGraphic.transform.localScale = new Vector3(playerGraphic.transform.localScale.x, Mathf.Abs(playerGraphic.transform.localScale.y) * turn);

            RaycastHit2D hitinfo = Physics2D.Raycast(transform.position, Vector2.down, 2f, controller.collisionMask);

            if (hitinfo && controller.collisions.below)
            {
                Vector2 normalized = hitinfo.normal;
                // Aligns with the ground below: flat ground has normal (0, 1), giving 90 + 180 =
                // 270 degrees, the same as the level -90.
                float aAngle = Mathf.Atan2(normalized.y, normalized.x) * Mathf.Rad2Deg + 180;
                Quaternion targetRotation = Quaternion.AngleAxis(aAngle, Vector3.forward);
                playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, targetRotation, Time.deltaTime * 5f);
            }
            else
            {
                Vector2 normalized = Vector2.right;
                float aAngle = Mathf.Atan2(normalized.y, normalized.x) * Mathf.Rad2Deg - 90;
                Quaternion targetRotation = Quaternion.AngleAxis(aAngle, Vector3.forward);
                playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, targetRotation, Time.deltaTime * 10);
            }



        }
        else
        {
            player.playerAnimator.SetBool("Walking", false);
            Vector2 normalized = Vector2.right;
            float aAngle = Mathf.Atan2(normalized.y, normalized.x) * Mathf.Rad2Deg - 90;
            Quaternion targetRotation = Quaternion.AngleAxis(aAngle, Vector3.forward);
            playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, targetRotation, Time.deltaTime * 10);
        }

        player.playerAnimator.SetBool("IsAirborn", !controller.collisions.below);

        // velocity.y is still the value from the last step, where ground contact zeroed it, so on
        // flat ground the trigger does not fire.
        if (velocity.y < 0)
        {
            player.playerAnimator.SetTrigger("FallingTrigger");
        }
        #endregion

        CalculateVelocity();

        // Detects a pass-through layer within 1 unit below the collider's bottom center.
        bool passThrough = Physics2D.Raycast(new Vector2(transform.position.x, controller.collider.bounds.min.y), Vector2.down, 1f, whatIsThrough);

        if (onJump && controller.collisions.below)
        {
            // Holding down at -0.5 or lower over a pass-through platform neither charges nor arms
            // a jump.
            if (directionalInput.y > -.5f || passThrough == false)
            {
                currentChargeTime += Time.deltaTime;
                // Once the charge passes jumpTime, the bird is held in place and the dash
                // animation plays each step until release.
                if (currentChargeTime >= jumpTime)
                {
                    player.playerAnimator.SetTrigger("Dash");
                    velocity.x = 0;
                }
                canJump = true;
            }
        }

        // Leaving the ground cancels a pending jump and its charge, so a release in the air does
        // nothing.
        if (!controller.collisions.below)
        {
            canJump = false;
            onJumpUp = false;
            currentChargeTime = 0;
        }

        if (onJumpUp && controller.collisions.below && canJump)
        {
            // A short press jumps at jumpVelocity, with a horizontal boost toward the stick; a
            // press held to jumpTime or longer becomes a takeoff.
            if (currentChargeTime < jumpTime)
            {
                //Jump
                velocity.y = jumpVelocity;
                player.playerAnimator.SetTrigger("JumpTrigger");
                jump.Post(gameObject);
                if (Mathf.Abs(directionalInput.x) > .1f)
                {
                    velocity.x = horizontalBoost * Mathf.Sign(directionalInput.x);
                }
                currentChargeTime = 0;
                onJumpUp = false;
                print("jump");
            }
            else
            {
                //Flydash
                velocity.x = 0;
                onJumpUp = false;
                if (currentChargeTime > chargeTime)
                {
                    currentChargeTime = chargeTime;
                }

                // Takeoff speed scales with the clamped charge: with groundDashSpeedMax 30 and
                // chargeTime 1, a 0.5 second charge gives 15, and any charge over 1 second gives
                // 30.
                groundDashSpeed = groundDashSpeedMax * (currentChargeTime / chargeTime);

                currentChargeTime = 0;

                flySpeed = groundDashSpeed;

                takeOff.Post(gameObject);

                // Takeoff heads along the stick; with no input Atan2(0, 0) is 0, so the bird heads
                // right.
                float aAngle = Mathf.Atan2(directionalInput.y, directionalInput.x) * Mathf.Rad2Deg;
                playerGraphic.transform.rotation = Quaternion.Euler(0, 0, aAngle - 90);

                // Clears any leftover stall so flight starts under steering.
                fallDownTimer = 0;
                fly = true;
                canMove = false;
            }
        }
    }

    #region Platform Calculate Velocity
    /// <summary>
    /// Eases horizontal speed toward stick times moveSpeed, faster on the ground with the default
    /// times of 0.1 versus 0.2, and adds one step of gravity.
    /// </summary>
    void CalculateVelocity()
    {
        float targetVelocityX = directionalInput.x * moveSpeed;
        velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, (controller.collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);

        velocity.y += groundGravity * Time.deltaTime;
    }
    #endregion

    /// <summary>
    /// Entry hook for the bird form: shrinks the collider when there is room, shows the bird
    /// graphic and UI, then starts in flight if airborne, or on the ground with the previous form's
    /// velocity.
    /// </summary>
    public override void AnimalTransition()
    {
        SetCollision();
        playerGraphic.transform.localScale = new Vector3(Mathf.Abs(playerGraphic.transform.localScale.x), playerGraphic.transform.localScale.y, playerGraphic.transform.localScale.z);
        foreach (GameObject graphic in player.playerGraphics)
        {
            graphic.SetActive(false);
        }
        player.playerGraphics[5].SetActive(true);
        player.playerAnimator.SetTrigger("Owl");
        player.playerAnimator.SetBool("IsAirborn", !controller.collisions.below);
        BirdUI.SetActive(true);
        flapAmount = 3;
        if (!controller.collisions.below)
        {
            // In the air the form starts flying at speed 25 along the stick, or to the right with
            // no input.
            directionalInput = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
            float aAngle1 = Mathf.Atan2(directionalInput.y, directionalInput.x) * Mathf.Rad2Deg;
            playerGraphic.transform.rotation = Quaternion.Euler(0, 0, aAngle1 - 90);
            flySpeed = 25;
            flapWings.Post(gameObject);
            fly = true;
            player.playerAnimator.SetTrigger("Dash");
            startWind.Post(gameObject);
        }
        else
        {
            // On the ground, the velocity stored by the previous form's exit hook carries over.
            velocity = player.lastAnimalVelocity;
            float aAngle = Mathf.Atan2(Vector2.right.y, Vector2.right.x) * Mathf.Rad2Deg;
            playerGraphic.transform.rotation = Quaternion.Euler(0, 0, aAngle - 90);
            fly = false;
            flySpeed = 0f;
            canMove = true;
            dashTimer = 0;
        }
    }

    /// <summary>
    /// Casts short rays left and right from just inside the collider's top and bottom edges. Only
    /// when all four are clear does it switch to the 0.95 square collider and recompute the
    /// controller's ray spacing; otherwise it keeps retrying through SetColissionLoop.
    /// </summary>
    public void SetCollision()
    {
        bool upLeft = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        bool upRight = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);

        bool downLeft = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        bool downRight = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);
        if (upLeft == false && upRight == false && downLeft == false && downRight == false)
        {
            controller.collider.size = new Vector2(.95f, .95f);
            controller.collider.offset = new Vector2(.138f, .018f);
            controller.CalculateRaySpacing();
        }
        else
        {
            // The coroutine repeats the same check at once, before its first wait.
            StartCoroutine(SetColissionLoop());
        }

    }

    /// <summary>
    /// Repeats the four-ray check every 0.5 seconds, each retry starting a new coroutine, until the
    /// space is clear and the collider is resized.
    /// </summary>
    public IEnumerator SetColissionLoop()
    {
        bool upLeft = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        bool upRight = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);

        bool downLeft = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        bool downRight = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);
        if (upLeft == false && upRight == false && downLeft == false && downRight == false)
        {
            controller.collider.size = new Vector2(.95f, .95f);
            controller.collider.offset = new Vector2(.138f, .018f);
            controller.CalculateRaySpacing();
            yield break;
        }
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(SetColissionLoop());
    }

    /// <summary>
    /// Exit hook: hands the velocity to the next form, clears vertical mirroring, zeroes the flight
    /// speed parameter, hides the UI and restores all flap indicators.
    /// </summary>
    public override void OnExitAnimal()
    {
        player.lastAnimalVelocity = velocity;
        playerGraphic.transform.localScale = new Vector3(playerGraphic.transform.localScale.x, Mathf.Abs(playerGraphic.transform.localScale.y));
        flyAudioSpeed.SetValue(gameObject, 0);
        BirdUI.SetActive(false);

        foreach (Image image in dashFlaps)
        {
            image.enabled = true;
        }
    }

    /// <summary>
    /// Fetches the same components as Start, without computing gravity or jump speed.
    /// </summary>
    public override void SetController()
    {
        controller = GetComponent<Controller2D>();
        player = GetComponent<PlayerManager>();
    }

    void UpdateAnimations()
    {
        // Mirrors the x scale to face left once the heading's x drops below -flipCone, and back
        // once it rises above flipCone; with flipCone 0.2, an x between -0.2 and 0.2 keeps the
        // current side.
        if (Vector2.Dot(Vector2.right, playerGraphic.transform.up) < -flipCone && !fliped)
        {
            fliped = true;
            player.playerAnimator.SetTrigger("Flip");
            playerGraphic.transform.localScale = new Vector3(-Mathf.Abs(playerGraphic.transform.localScale.x), playerGraphic.transform.localScale.y, playerGraphic.transform.localScale.z);
        }
        if (Vector2.Dot(Vector2.right, playerGraphic.transform.up) > flipCone && fliped)
        {
            fliped = false;
            player.playerAnimator.SetTrigger("Flip");
            playerGraphic.transform.localScale = new Vector3(Mathf.Abs(playerGraphic.transform.localScale.x), playerGraphic.transform.localScale.y, playerGraphic.transform.localScale.z);
        }
        // With nosediveConeDownwards at -0.5, the flag turns on once the heading points more than
        // 120 degrees away from straight up.
        if (Vector2.Dot(Vector2.up, playerGraphic.transform.up) < nosediveConeDownwards)
        {
            player.playerAnimator.SetBool("Nosedive", true);
        }
        else
        {
            player.playerAnimator.SetBool("Nosedive", false);
        }
    }

    void UpdateSounds()
    {
        // Looks up to 5 units below the collider's bottom center for the ground surface.
        RaycastHit2D hitinfo = Physics2D.Raycast(new Vector2(transform.position.x, controller.collider.bounds.min.y), Vector2.down, 5f, controller.collisionMask);

        if (hitinfo)
        {
            for (int i = 0; i < surfaceTags.Length; i++)
            {
                // A tag match picks the switch at the same index; with no match, the previous
                // switch value stays.
                if (hitinfo.collider.gameObject.tag == surfaceTags[i])
                {
                    surfaceSwitches[i].SetValue(gameObject);
                    break;
                }
            }
        }

        if (controller.collisions.below)
        {
            if (!landed)
            {
                land.Post(gameObject);
                landed = true;
            }
        }
        else
        {
            landed = false;
        }

        // The speed parameter follows flySpeed every frame, whether grounded or not.
        flyAudioSpeed.SetValue(gameObject, flySpeed);

    }


    #region Animalcontroller Methods

    /// <summary>
    /// Posts the footstep event on this object, under the surface switch last set by UpdateSounds.
    /// </summary>
    public void PlayFootstepSound()
    {
        footSteps.Post(gameObject);
    }

    /// <summary>
    /// Toggles the graphic's vertical mirroring, the same axis Move uses to face the walk
    /// direction.
    /// </summary>
    public void Flip()
    {
        playerGraphic.transform.localScale = new Vector3(playerGraphic.transform.localScale.x, playerGraphic.transform.localScale.y * -1, playerGraphic.transform.localScale.z);
        print("flip");
    }

    #endregion

    /// <summary>
    /// Draws the dash probe ray and the attack box in the graphic's space, for the scene view.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.DrawRay(checkDashPos.position, (playerGraphic.transform.up) * (checkDashLength));
        Gizmos.color = new Color(255, 0, 0, .5f);
        Gizmos.matrix = Matrix4x4.TRS(playerGraphic.transform.position, playerGraphic.transform.rotation, playerGraphic.transform.localScale);
        Gizmos.DrawCube(Vector3.zero, attackSize);
    }
}
