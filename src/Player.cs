/*
 * Drives the player form of a 2D platformer character each frame. It reads keyboard and gamepad
 * input, builds a velocity under gravity derived from the jump settings, and passes it to
 * Controller2D.Move, whose collision flags feed the next frame. Update runs the actions in a fixed
 * order (interact, sword, grappling hook, spear, heal), and any of them may overwrite the shared
 * velocity before CalculateVelocity adds gravity, water forces and horizontal smoothing. Death and
 * stun replace all of this with a reduced physics step. LateUpdate then sets animator parameters,
 * the rope end points and the Wwise fall and land sounds, while PlayerManager holds the animator
 * and the health, spear and potion counts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rope;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Start and SetController fetch Controller2D and PlayerManager with GetComponent. The attribute
/// guarantees only Controller2D, so PlayerManager must be added to the same object separately.
/// </summary>
[RequireComponent(typeof(Controller2D))]
public class Player : Animal
{
    [Header("Player")]
    public GameObject playerGraphic;
    /// <summary>
    /// The PlayerManager on this object, assigned in Start or SetController. It supplies the
    /// animator, the dead flag, the health, spear and potion counts, and the velocity and look
    /// direction that carry over between forms.
    /// </summary>
    PlayerManager player;

    /// <summary>
    /// Holds +1 or -1 from Mathf.Sign. The graphic's x scale is flipped with it, and the sideways
    /// sword recoil pushes against it.
    /// </summary>
    float lookDirection;

    // Reference
    Controller2D controller;

    /// <summary>
    /// When false, jumping, attacking and turning are blocked and the computed velocity is not
    /// applied by Move.
    /// </summary>
    public bool canMove;

    // Gravity
    float gravity;
    /// <summary>
    /// Units per second. It is scaled by Time.deltaTime just before each Move, and OnExitAnimal
    /// stores it in the manager so the next form keeps its momentum.
    /// </summary>
    public Vector3 velocity;
    /// <summary>
    /// Filled from the raw Horizontal and Vertical axes every Update. CalculateVelocity zeroes x
    /// inside the 0.25 deadzone, so later readers see 0 there.
    /// </summary>
    private Vector2 directionalInput;
    /// <summary>
    /// SmoothDamp state shared by the dead, stunned, swimming and walking branches, so switching
    /// branches continues one smoothing curve.
    /// </summary>
    float velocityXSmoothing;

    //Swimming
    public LayerMask whatIsWater;
    /// <summary>
    /// Added to velocity.y per second while submerged.
    /// </summary>
    public float waterForce;
    /// <summary>
    /// Length of the downward ray cast from the collider's top edge. If it finds no water, the head
    /// counts as above the surface.
    /// </summary>
    public float swimOffset;
    /// <summary>
    /// Used as a lower bound in water: any velocity.y below it is raised to it.
    /// </summary>
    public float maxWaterVelocity;
    public float swimSpeed;

    [Header("Move")]
    public float accelerationTimeGrounded = .1f;
    public float moveSpeed = 6f;

    /// <summary>
    /// Coyote time: how long after leaving the ground a jump is still accepted.
    /// </summary>
    public float jumpForgivenessTimeValue;
    float jumpForgivenessTime;

    /// <summary>
    /// Both are derived in Start from the jump heights and the time to apex.
    /// </summary>
    private float maxJumpVelocity;
    private float minJumpVelocity;

    /// <summary>
    /// Set by CalculateVelocity while the player is held at the water surface. The next Update then
    /// forces collisions.below to true so a jump is accepted.
    /// </summary>
    private bool canWaterJump = false;
    bool y = false;
    /// <summary>
    /// Set on every jump press and cleared only by the non-water branch of CalculateVelocity. While
    /// it is set, surface holding in water is off until the player leaves the water.
    /// </summary>
    bool waterjumped;

    [Header("Jump")]
    public float maxJumpHeight = 4f;
    public float minJumpHeight = 1f;
    public float timeToJumpApex = .4f;
    public float accelerationTimeAirborne = .2f;

    /// <summary>
    /// Layers of platforms that can be jumped through. With down held above one of them, a jump
    /// press is ignored.
    /// </summary>
    public LayerMask whatIsThrough;

    [Header("WallSlide")]
    public float wallSlideSpeedMax = 3f;
    public float wallStickTime = .25f;
    float timeToWallUnstick;
    int wallDirX;

    [Header("SwordAttack")]
    public float attackTimerValue;
    float attackTimer;
    public float damage;
    public float knockBackForce;
    public float upVelocity;
    public float sideVelocity;
    public float downVelocity;
    /// <summary>
    /// Parallel arrays indexed by attackPos (0 side, 1 up, 2 down). Each needs at least three
    /// entries, because OnDrawGizmos reads indices 0 to 2 directly.
    /// </summary>
    public Transform[] attackPositions;
    public Vector2[] attackSize;
    public bool[] showSwordGizmo;
    public LayerMask whatIsHitAble;
    /// <summary>
    /// Holds every IDamage already hit in the current swing, so each target takes damage and recoil
    /// at most once per swing. It is cleared when the swing ends.
    /// </summary>
    List<IDamage> hittedObjects = new List<IDamage>();

    bool isAttacking;
    private int attackPos;

    [Header("GrapplingHook")]
    public float hookRange;
    public LayerMask whatIsHookable;
    public LayerMask hookThrough;
    public LayerMask hookOn;
    public LayerMask hookEnemy;

    /// <summary>
    /// objectToHook is the current candidate from CheckForHookPoint. objectToHookTransform is fixed
    /// when a hook starts and is used for the pull direction and the arrival test.
    /// </summary>
    Transform objectToHook;
    Transform objectToHookTransform;
    /// <summary>
    /// Marker moved onto the current candidate and hidden when there is none.
    /// </summary>
    public Transform objectToHookUI;
    /// <summary>
    /// hookRotator is turned toward the input direction. The box of hookSize around hookHolder is
    /// the aimed search area.
    /// </summary>
    public Transform hookHolder;
    public Transform hookRotator;
    public Vector2 hookSize;
    public bool multiplySpeed;
    bool hooking;
    /// <summary>
    /// Wind-up before the pull, reloaded after each hook. The player is frozen while it counts
    /// down.
    /// </summary>
    public float hookTimerValue;
    float hookTimer;
    Vector2 hookDirection;
    Vector2 hookBoostDirection;
    public float hookSpeed;
    public float maxHookSpeed;
    /// <summary>
    /// Pull speed that grows by hookSpeedMultilpier per second while below maxHookSpeed. Because
    /// the check comes before the add, it can pass the cap by one step: with max 20, current 19.9,
    /// rate 30 and dt 0.016 it ends at 20.38.
    /// </summary>
    public float hookSpeedMultiplied;
    /// <summary>
    /// Copy of the inspector value of hookSpeedMultiplied taken in Start, restored after each hook.
    /// </summary>
    float normalHookSpeed;
    public float hookSpeedMultilpier;
    /// <summary>
    /// Set when the attack button is pressed during a pull. At an enemy it triggers the bounce
    /// boost.
    /// </summary>
    bool hookHitting;
    public Vector2 hookEnemyBoost;
    HookType hookType;
    public Vector2 hookOnBoost;

    /// <summary>
    /// start is the hand transform the rope leaves from. end is the rope tip, which travels toward
    /// endPos, the target position captured at launch.
    /// </summary>
    Transform start;
    Vector2 end;
    Vector2 endPos;
    public float lineDrawSpeed;
    float distance;
    float counter;
    /// <summary>
    /// Receives the start and end points every LateUpdate and is released with UnGrapple when a
    /// hook ends.
    /// </summary>
    public Rope.GrapplingRope grapplingRope;
    public Transform handTransform;

    [Header("ThrowingSpear")]
    public float spearTimerValue;
    public ThrowingSpear spear;
    Vector2 spearDirection;
    float spearTimer;
    bool throwing;
    Transform spearTarget;
    public float spearKnockback;
    public Transform loadSpearPosition;
    /// <summary>
    /// Cleared after an automatic throw, so a still-held trigger does not start a new aim until it
    /// is released.
    /// </summary>
    private bool canThrowSpear = true;

    [Header("HealPLayer")]
    public float healAmount;
    /// <summary>
    /// Delay between a heal request and the Heal animation trigger. Heal does the actual restore.
    /// </summary>
    public float healPlayerTimerValue;
    float healPlayerTimer;
    bool healing;
    public ParticleSystem healEffect;

    [Header("Interact")]
    public float interactingRange;
    public LayerMask whatIsInteractable;

    /// <summary>
    /// Edge flags rebuilt by UpdateAxisInput at the start of each active Update. The three bools
    /// remember whether each axis was pressed on the previous frame.
    /// </summary>
    AxisInput axisInput;
    bool triggerAxisRight;
    bool triggerAxisLeft;
    bool controlpadAbove;

    [Header("Audio")]

    public string[] surfaceTags; //List of all surface tags
    public AK.Wwise.Switch[] surfaceSwitches; //List of Event that get triggerd on contakt with sufrace

    [Space]
    public AK.Wwise.Event footSteps;
    /// <summary>
    /// Bottom-centre of the collider, the origin of the surface ray in UpdateSurfaceType.
    /// </summary>
    private Vector2 footTransform;
    public float footstepCounterValue;
    private float footStepCounter;

    [Space]
    public AK.Wwise.Event jump;

    [Space]
    public AK.Wwise.Event land;
    /// <summary>
    /// True while grounded, so the land event posts once per touchdown.
    /// </summary>
    private bool landed;

    [Space]
    public AK.Wwise.Event fall;
    /// <summary>
    /// Set to the downward speed while falling and reset to 0 in OnExitAnimal.
    /// </summary>
    public AK.Wwise.RTPC fallStrength;

    [Space]
    public AK.Wwise.Event heal;

    [Space]
    public AK.Wwise.Event spearLoadUp;

    [Space]
    public AK.Wwise.Event hookthrow;
    /// <summary>
    /// hookSurfaceTag[i] selects hookSurfaceSwitches[i]. hookHittet stops the hit sound from
    /// repeating once a tag has matched.
    /// </summary>
    public string[] hookSurfaceTag; //Taglist for wwise stuff with the LineRenderer
    public AK.Wwise.Event hookHit;
    public AK.Wwise.Switch[] hookSurfaceSwitches;
    private bool hookHittet;

    public AK.Wwise.Event hookPlayer;
    public AK.Wwise.Event stopHookingPlayer;
    private bool playerHooked;

    [Space]
    public AK.Wwise.Event startWater;
    public AK.Wwise.Event stopWater;
    public AK.Wwise.RTPC waterStrength;

    /// <summary>
    /// Each flag makes its Wwise event post once per transition. underwater belongs to startWater,
    /// and swimming to stopWater at the surface.
    /// </summary>
    private bool underwater;
    private bool swimming;


    [Space]
    public AK.Wwise.Event swordAttack;
    /// <summary>
    /// Same tag-to-switch pairing as the footstep arrays, used for the sword's hit sound.
    /// </summary>
    public string[] swordSurfacetypeTags; //Taglist for wwise stuff
    public AK.Wwise.Switch[] swordSurfaceSwitches;
    private bool attackSoundPlayed;

    float velocityYSmoothing;

    [Header("SetCollisions")]

    public float checkCollisionRange;

    /// <summary>
    /// Set by the automatic throw, so releasing the trigger afterwards does not throw a second
    /// spear.
    /// </summary>
    bool throwed;

    /// <summary>
    /// The interactable that last received InNear, kept so it gets NotInNear when it changes or
    /// goes out of range.
    /// </summary>
    private IInteractable interactingObject;

    [Header("Gizmos")]
    public BoxCollider2D gizmoCollider;

    public override KindOfAnimalType KindOfAnimal
    {
        get { return KindOfAnimalType.Player; }
    }

    /// <summary>
    /// Derives the jump physics from the inspector heights. With maxJumpHeight 4 and timeToJumpApex
    /// 0.4, gravity = -(2*4)/0.16 = -50, maxJumpVelocity = 50*0.4 = 20, and with minJumpHeight 1,
    /// minJumpVelocity = sqrt(2*50*1) = 10.
    /// </summary>
    void Start()
    {
        controller = GetComponent<Controller2D>();
        player = GetComponent<PlayerManager>();

        gravity = -(2 * maxJumpHeight) / Mathf.Pow(timeToJumpApex, 2);
        maxJumpVelocity = Mathf.Abs(gravity) * timeToJumpApex;
        minJumpVelocity = Mathf.Sqrt(2 * Mathf.Abs(gravity) * minJumpHeight);
        isAttacking = false;
        canMove = true;
        hookTimer = hookTimerValue;
        // Takes the inspector value as the reset point for the growing pull speed.
        normalHookSpeed = hookSpeedMultiplied;

        start = handTransform;
    }

    /// <summary>
    /// Death and stun return early with their own physics, so they skip input, actions and
    /// CalculateVelocity. Otherwise input is read, the actions update velocity, CalculateVelocity
    /// integrates it, Move applies it, and the collision result corrects velocity.y.
    /// </summary>
    private void Update()
    {
        if (player.dead)
        {
            // While dead, horizontal speed eases to zero and input is ignored.
            float targetVelocityX = 0;
            velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, (controller.collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);

            // In water, velocity.y is reset to a single frame of gravity instead of accumulating,
            // so the body sinks at a constant slow rate: with gravity -50 at dt 0.016 that is -0.8
            // units per second.
            if (Physics2D.OverlapCircle(transform.position, 0.2f, whatIsWater))
            {
                velocity.y = gravity * Time.deltaTime;
            }
            else
            {
                velocity.y += Time.deltaTime * gravity;
            }

            // directionalInput still holds the value from the last live frame, because input is
            // not read on this path.
            controller.Move(velocity * Time.deltaTime, directionalInput);
            return;
        }
        else if (stunTimer > 0)
        {
            stunTimer -= Time.deltaTime;

            float targetVelocityX = 0;
            velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, stunAcceleration);
            velocity.y += Time.deltaTime * gravity;
            controller.Move(velocity * Time.deltaTime, directionalInput);

            // Same ceiling, floor and steep-slope correction as at the end of the normal path.
            if ((controller.collisions.above || controller.collisions.below))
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

            return;
        }

        // Must run before the actions, because they read the one-frame Down and Up flags it
        // produces.
        UpdateAxisInput();

        //Inputs

        directionalInput = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));

        // Facing is frozen during a swing so the hit box and recoil keep the direction the attack
        // started with.
        if (canMove && !isAttacking && Mathf.Abs(directionalInput.x) > 0.25f)
        {
            lookDirection = Mathf.Sign(directionalInput.x);
            playerGraphic.transform.localScale = new Vector3(Mathf.Abs(playerGraphic.transform.localScale.x) * lookDirection, playerGraphic.transform.localScale.y);
        }

        UpdateSurfaceType();

        // canWaterJump comes from the previous frame's CalculateVelocity. Faking ground contact
        // resets the coyote timer below, so OnJumpInputDown will jump out of the water.
        if (canWaterJump) //Little Hack to instapeal from water to jump
        {
            controller.collisions.below = true;
        }

        // Example: with jumpForgivenessTimeValue 0.1, a jump still works for about six frames at
        // 60 fps after walking off a ledge.
        if (!controller.collisions.below && !canWaterJump)
        {
            jumpForgivenessTime -= Time.deltaTime;
        }
        else
        {
            jumpForgivenessTime = jumpForgivenessTimeValue;
        }

        // One-unit ray down from the feet against the jump-through layers.
        bool canJumpThrough = Physics2D.Raycast(new Vector2(transform.position.x, controller.collider.bounds.min.y), Vector2.down, 1, whatIsThrough);

        if (Input.GetKeyDown(KeyCode.Joystick1Button0) || Input.GetKeyDown(KeyCode.Space))
        {
            // A press with the stick held down (y at or below -0.5) over a jump-through platform
            // is ignored. Everywhere else it jumps.
            if (directionalInput.y > -0.5f || !canJumpThrough)
            {
                // Set before the coyote check, so even a refused jump disables surface holding in
                // water for the rest of the swim.
                waterjumped = true;
                OnJumpInputDown();
            }
        }

        // Releasing the button cuts the rise, which gives the variable jump height.
        if (Input.GetKeyUp(KeyCode.Joystick1Button0) || Input.GetKeyUp(KeyCode.Space))
        {
            OnJumpInputUp();
        }

        // Each action may overwrite velocity, so a later call wins over an earlier one.
        // CalculateVelocity then smooths x and adds gravity to the result, unless a hook is
        // active.
        Interact();
        SwordAttack();
        this.GrapplingHook();
        ThrowSpear();
        HealPlayer();

        CalculateVelocity();
        // Velocity is still computed while movement is off. Gravity keeps building until the -40
        // limit in CalculateVelocity and is applied once canMove returns.
        if (canMove)
        {
            controller.Move(velocity * Time.deltaTime, directionalInput);
        }



        // After a floor or ceiling hit, velocity.y is zeroed so gravity does not pile up. On a
        // slope steeper than the controller's maximum, a share of gravity is added back through
        // the normal's y: with normal.y 0.5, gravity -50 and dt 0.02, +0.5 offsets half of the
        // -1.0 added per frame, so the player slides.
        if ((controller.collisions.above || controller.collisions.below))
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

    /// <summary>
    /// Runs after every Update, so the animator, rope and sounds see this frame's final velocity
    /// and collision state.
    /// </summary>
    private void LateUpdate()
    {
        UpdateAnimations();

        //Grappling
        grapplingRope.UpdateStart(start.position, end);

        UpdateFallSounds();
        UpdateLandSounds();
    }

    /// <summary>
    /// Update overwrites directionalInput from the input axes every active frame, so this value
    /// lasts only until the next read.
    /// </summary>
    public void SetDirectionalInput(Vector2 input)
    {
        directionalInput = input;
    }


    /// <summary>
    /// A jump needs coyote time left and uses all of it, so a second press in the air does nothing.
    /// </summary>
    public void OnJumpInputDown()
    {
        if (!canMove)
        {
            return;
        }

        if (jumpForgivenessTime > 0)
        {
            // Used up, so a second press in the air does not jump again.
            jumpForgivenessTime = 0;
            // On a too-steep slope the jump follows the slope normal, and no jump sound or Jumping
            // flag is set. With normal (0.6, 0.8) and maxJumpVelocity 20 the result is (12, 16).
            // The input test compares raw values exactly, so only a full push into the slope (-1
            // here) blocks the jump.
            if (controller.collisions.slidingDownMaxSlope)
            {
                if (directionalInput.x != -Mathf.Sign(controller.collisions.slopeNormal.x)) // not jumping against max slope
                {
                    velocity.y = maxJumpVelocity * controller.collisions.slopeNormal.y;
                    velocity.x = maxJumpVelocity * controller.collisions.slopeNormal.x;
                }
            }
            else
            {
                velocity.y = maxJumpVelocity;
                jump.Post(gameObject);

                player.playerAnimator.SetBool("Jumping", true);
            }

        }

    }

    /// <summary>
    /// Caps the rise at minJumpVelocity. Releasing at 18 with a minimum of 10 drops it to 10, and a
    /// speed already below 10 is left alone.
    /// </summary>
    public void OnJumpInputUp()
    {
        if (!canMove)
        {
            return;
        }

        if (velocity.y > minJumpVelocity)
        {
            velocity.y = minJumpVelocity;
        }
    }

    /// <summary>
    /// Entering this form restores the carried velocity, fixes the collider when there is room,
    /// shows only the first graphic and resets the rotation. The angle of Vector2.up is 90 degrees,
    /// so the result is zero, upright.
    /// </summary>
    public override void AnimalTransition()
    {
        SetCollision();

        velocity = player.lastAnimalVelocity;

        foreach (GameObject graphic in player.playerGraphics)
        {
            graphic.SetActive(false);
        }
        player.playerGraphics[0].SetActive(true);

        float angle = Mathf.Atan2(Vector2.up.y, Vector2.up.x) * Mathf.Rad2Deg;
        playerGraphic.transform.rotation = Quaternion.Euler(0, 0, angle - 90);
        player.playerAnimator.SetTrigger("MainChar");
        if (!controller.collisions.below)
        {
            player.playerAnimator.SetBool("Jumping", true);
            if (velocity.y < 0)
            {
                player.playerAnimator.SetBool("Jumping", true);
            }
        }
        // Only the value is copied. The graphic's scale is flipped at the next horizontal input or
        // hook.
        lookDirection = player.lookDirection;
    }

    /// <summary>
    /// Casts four horizontal rays of checkCollisionRange from the collider's centre line, just
    /// inside its top and bottom edges, to both sides against collisionMask. It applies the fixed
    /// size and offset only if all four are clear, and otherwise retries through SetColissionLoop.
    /// </summary>
    public void SetCollision()
    {
        var interactMain = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        var interactMain2 = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);
        var interactBot = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        var interactBot2 = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);

        if (!interactMain && !interactMain2 && !interactBot && !interactBot2)
        {
            controller.collider.size = new Vector2(0.541f, 0.963f);
            controller.collider.offset = new Vector2(-0.033f, 0.018f);
            // Called right after the resize, so the controller's raycast spacing matches the new
            // collider bounds.
            controller.CalculateRaySpacing();
        }
        else
        {
            StartCoroutine(SetColissionLoop());
        }

    }

    /// <summary>
    /// Re-checks the four side rays every 0.5 seconds and applies the standing collider once all
    /// are clear, then ends.
    /// </summary>
    public IEnumerator SetColissionLoop()
    {
        var interactMain = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        var interactMain2 = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);
        var interactBot = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        var interactBot2 = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);

        if (!interactMain && !interactMain2 && !interactBot && !interactBot2)
        {
            controller.collider.size = new Vector2(0.541f, 0.963f);
            controller.collider.offset = new Vector2(-0.033f, 0.018f);
            controller.CalculateRaySpacing();
            yield break;
        }
        // Each retry starts a fresh coroutine from this one, so the chain lasts until the rays are
        // clear. Every SetCollision call made while blocked starts its own chain.
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(SetColissionLoop());
    }

    /// <summary>
    /// Leaving this form hands the velocity to the manager, silences the fall RTPC, clears the air
    /// animation flags and cancels any hook. The timer, speed and rope are reset so the next entry
    /// starts clean.
    /// </summary>
    public override void OnExitAnimal()
    {
        player.lastAnimalVelocity = velocity;
        fallStrength.SetValue(this.gameObject, 0f);

        player.playerAnimator.SetBool("Falling", false);
        player.playerAnimator.SetBool("Jumping", false);

        hooking = false;
        hookTimer = hookTimerValue;
        hookSpeedMultiplied = normalHookSpeed;
        grapplingRope.UnGrapple();
        stopHookingPlayer.Post(this.gameObject);
    }

    /// <summary>
    /// Does the same component lookups as Start, so the references can be set before Start runs.
    /// </summary>
    public override void SetController()
    {
        controller = GetComponent<Controller2D>();
        player = GetComponent<PlayerManager>();
    }

    /// <summary>
    /// Integrates one frame of velocity for swimming or ground and air movement. It does not call
    /// Move; Update does that afterwards.
    /// </summary>
    void CalculateVelocity()
    {
        // During a hook GrapplingHook sets velocity directly, and no gravity or smoothing may
        // change it.
        if (hooking)
        {
            return;
        }
        if (Mathf.Abs(directionalInput.x) < 0.25f)
        {
            directionalInput.x = 0;
        }

        // The player counts as in water when a 0.2 radius circle at the pivot overlaps the water
        // layers.
        if (Physics2D.OverlapCircle(transform.position, 0.2f, whatIsWater)) //Check if player is in water
        {
            float targetVelocityX = directionalInput.x * swimSpeed;
            velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, (controller.collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);
            player.playerAnimator.SetBool("Swimming", true);
            if (Mathf.Abs(directionalInput.x) < 0.25f)
            {
                player.playerAnimator.SetBool("Walking", false);
            }
            else
            {
                player.playerAnimator.SetBool("Walking", true);
            }

            canWaterJump = false;
            // Marks that the player was in water. The non-water branch uses it for a one-time stop
            // at the surface after leaving.
            y = true;
            // Example: with maxWaterVelocity -2, diving in at -15 becomes -2 at once, so water
            // brakes every fall to that speed.
            if (velocity.y < maxWaterVelocity)
            {
                velocity.y = maxWaterVelocity;
            }

            Vector2 rayCastPos = new Vector2(transform.position.x, controller.collider.bounds.max.y);
            // Rising or still, head above the surface, and no jump pressed: hold at the surface,
            // allow a water jump, and skip waterForce so the player floats instead of bobbing.
            if (velocity.y >= 0 && !Physics2D.Raycast(rayCastPos, Vector2.down, swimOffset, whatIsWater) && !waterjumped) //Jump out of the water on isdeTop
            {
                velocity.y = 0;
                canWaterJump = true;
                // swimming marks being held at the surface, so stopWater posts once per arrival
                // there.
                if (!swimming)
                {
                    stopWater.Post(this.gameObject);
                    swimming = true;
                }
                return;
            }
            else if (waterjumped)
            {
                y = false;
            }
            // Posts startWater once per submersion. The non-water branch resets the flag.
            if (!underwater)
            {
                startWater.Post(this.gameObject);
                underwater = true;
            }
            velocity.y += waterForce * Time.deltaTime; //Needed for slow sinking 
            return;
        }

        // On land or in the air, x eases toward moveSpeed times the input, faster on the ground
        // than in the air.
        float targetVelocity = directionalInput.x * moveSpeed;
        velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocity, ref velocityXSmoothing, (controller.collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);
        player.playerAnimator.SetBool("Swimming", false);
        // Resets the water sound flags so the next entry posts again.
        underwater = false;
        swimming = false;


        //Normal Game Physics
        Vector2 rayCastPoss = new Vector2(transform.position.x, controller.collider.bounds.max.y);
        // In the first frame out of the water while rising, with no jump pressed, vertical speed
        // is dropped once. The early return skips gravity and the flag resets below for that
        // frame.
        if (velocity.y >= 0 && !Physics2D.Raycast(rayCastPoss, Vector2.down, swimOffset, whatIsWater) && !waterjumped && y)
        {
            velocity.y = 0;
            y = false;
            return;
        }
        else
        {
            // Gravity is only added while velocity.y is above -40, which keeps falling speed near
            // -40. It can pass that by one frame of gravity, for example -41 with -1 per frame.
            if (velocity.y > -40)
            {
                velocity.y += gravity * Time.deltaTime;
            }

        }
        waterjumped = false;
        canWaterJump = false;
    }

    /// <summary>
    /// A press starts a swing only when none is running. While its timer runs, the chosen box is
    /// tested every frame, so targets that enter it late still get hit.
    /// </summary>
    void SwordAttack()
    {
        if (!canMove)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Joystick1Button2) || Input.GetKeyDown(KeyCode.Mouse0))
        {
            if (!isAttacking)
            {
                attackTimer = attackTimerValue;
                isAttacking = true;

                // Up (above 0.4) picks box 1. Down (below -0.4) picks box 2, but only in the air,
                // so on the ground a down press gives the side attack.
                if (directionalInput.y > 0.4f)
                {
                    attackPos = 1;
                    player.playerAnimator.SetTrigger("Attack_Up");
                }
                else if (directionalInput.y < -0.4f && !controller.collisions.below) //Sollte die nicht unten machen nur in der Luft
                {
                    attackPos = 2;
                    player.playerAnimator.SetTrigger("Attack_Down");
                }
                else
                {
                    attackPos = 0;
                    player.playerAnimator.SetTrigger("Attack");
                }
            }

        }
        // The swing ends in the first frame after the timer reaches zero. With attackTimerValue
        // 0.3 that is about 18 frames of hit checks at 60 fps.
        if (isAttacking)
        {
            if (attackTimer <= 0)
            {
                isAttacking = false;
                hittedObjects.Clear();
                attackSoundPlayed = false;
            }
            else
            {
                attackTimer -= Time.deltaTime;
                // The box is centred on the attack transform and rotated by its z angle, and only
                // hit-able layers count.
                Collider2D[] objectsToHit = Physics2D.OverlapBoxAll(attackPositions[attackPos].position, attackSize[attackPos], attackPositions[attackPos].eulerAngles.z, whatIsHitAble);
                
                // The first hit collider whose tag is listed sets the sword's surface switch
                // before the event posts.
                if (!attackSoundPlayed)
                {
                    foreach (Collider2D hit in objectsToHit)
                    {
                        for (int i = 0; i < swordSurfacetypeTags.Length; i++)
                        {
                            if (hit.gameObject.tag == swordSurfacetypeTags[i])
                            {
                                swordSurfaceSwitches[i].SetValue(gameObject);
                                swordAttack.Post(gameObject);
                                attackSoundPlayed = true;
                                break;
                            }
                        }
                    }
                }
                // Makes the swing sound post in the first frame even when nothing is in reach,
                // using the switch value already set.
                if (!attackSoundPlayed)
                {
                    swordAttack.Post(gameObject);
                    attackSoundPlayed = true;
                }

                foreach (Collider2D hit in objectsToHit)
                {
                    // The player's own collider and colliders without IDamage are skipped.
                    if (hit.gameObject == this.gameObject)
                    {
                        continue;
                    }
                    if (hit.GetComponent<IDamage>() == null)
                    {
                        continue;
                    }
                    if (!hittedObjects.Contains(hit.GetComponent<IDamage>()))
                    {
                        // Knockback points from the player toward the target, scaled to
                        // knockBackForce.
                        var knockBack = (hit.gameObject.transform.position - transform.position).normalized * knockBackForce;
                        // Recoil replaces one velocity component. The side attack pushes back
                        // against lookDirection by sideVelocity, box 2 (down) bounces up with
                        // upVelocity and sends no horizontal knockback, and box 1 (up) sets
                        // velocity.y to -downVelocity.
                        if (attackPos == 0)
                        {
                            velocity.x = sideVelocity * -lookDirection;
                        }
                        else if (attackPos == 2)
                        {
                            velocity.y = upVelocity;
                            knockBack.x = 0;
                        }
                        else
                        {
                            velocity.y = -downVelocity;
                        }

                        hit.GetComponent<IDamage>().GetDamage(damage, knockBack);

                        hittedObjects.Add(hit.GetComponent<IDamage>());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces the whole velocity and starts the stun path in Update, which ignores input until
    /// stunTimer runs out.
    /// </summary>
    public override void GetKnockBack(Vector2 knockBack)
    {
        velocity = knockBack;

        stunTimer = stunTime;
    }

    /// <summary>
    /// Each frame it refreshes the candidate, starts a hook on the left trigger's Down edge, and
    /// then runs the hook: wind-up, pull, and arrival, where the HookType decides the outcome.
    /// </summary>
    void GrapplingHook()
    {
        CheckForHookPoint();

        if (axisInput.onTriggerAxisLeftDown && !hooking && objectToHook != null)
        {
            objectToHookTransform = objectToHook;
            hooking = true;
            // endPos is fixed at launch, so the rope tip goes to where the target was, while the
            // pull follows the target's current position.
            endPos = objectToHook.position;
            end = start.position;

            grapplingRope.Grapple(start.position, end);
            hookthrow.Post(gameObject);
            hookHittet = false;
            playerHooked = false;

            player.playerAnimator.SetTrigger("Hook");
            // The target's layer number picks the arrival behaviour.
            if (objectToHookTransform.gameObject.layer == 28) //through
            {
                hookType = HookType.hookTrough;
            }
            else if (objectToHookTransform.gameObject.layer == 27) //to
            {
                hookType = HookType.hookTo;
            }
            else if (objectToHookTransform.gameObject.layer == 12) //Enemy
            {
                hookType = HookType.hookEnemy;
            }

            // Faces the target: a target to the right makes x minus targetX negative, and the
            // negated sign is +1.
            lookDirection = -Mathf.Sign(transform.position.x - objectToHookTransform.position.x);
            playerGraphic.transform.localScale = new Vector3(Mathf.Abs(playerGraphic.transform.localScale.x) * lookDirection, playerGraphic.transform.localScale.y);

            hookBoostDirection = (objectToHookTransform.position - transform.position).normalized;
        }
        if (hooking)
        {
            // The rope tip travels from the hand toward endPos at lineDrawSpeed units per second.
            end = Vector2.MoveTowards(end, endPos, lineDrawSpeed * Time.deltaTime);
            hookDirection = (objectToHookTransform.position - transform.position).normalized;

            if (hookTimer <= 0)
            {
                // Until a tag match sets hookHittet, these run again each frame.
                if (!hookHittet)
                {
                    //Wwise will spielen lassen wenn der Hook triff
                    for (int i = 0; i < hookSurfaceTag.Length; i++)
                    {
                        if (objectToHook.gameObject.tag == hookSurfaceTag[i])
                        {
                            hookSurfaceSwitches[i].SetValue(gameObject);
                            print(hookSurfaceSwitches[i]);
                            hookHit.Post(objectToHook.gameObject);
                            hookHittet = true;
                        }
                    }
                    //Wwise will self hooken
                    hookPlayer.Post(this.gameObject);
                }
                // More than one unit away means keep pulling. Within one unit counts as arrival.
                if (Vector2.Distance(transform.position, objectToHookTransform.position) > 1)
                {
                    lookDirection = -Mathf.Sign(transform.position.x - objectToHookTransform.position.x);
                    playerGraphic.transform.localScale = new Vector3(Mathf.Abs(playerGraphic.transform.localScale.x) * lookDirection, playerGraphic.transform.localScale.y);

                    var normal = hookDirection;
                    // Turns the graphic's up axis along the pull: atan2 measures from +x and the
                    // sprite's up is +y, hence the -90. A pull to the right, (1, 0), gives -90
                    // degrees.
                    Quaternion target = Quaternion.AngleAxis(Mathf.Atan2(normal.y, normal.x) * Mathf.Rad2Deg - 90, Vector3.forward);
                    playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, target, Time.deltaTime * 25f);

                    if (hookSpeedMultiplied < maxHookSpeed)
                    {
                        hookSpeedMultiplied += hookSpeedMultilpier * Time.deltaTime;
                    }
                    // multiplySpeed picks the ramping speed; otherwise the pull uses the constant
                    // hookSpeed.
                    if (multiplySpeed)
                    {
                        velocity = hookDirection * hookSpeedMultiplied;
                    }
                    else
                    {
                        velocity = hookDirection * hookSpeed;
                    }
                    // Only the gamepad attack button queues the enemy bounce. The mouse button is
                    // not checked here.
                    if(Input.GetKeyDown(KeyCode.Joystick1Button2))
                    {
                        hookHitting = true;
                    }
                }
                else
                {
                    grapplingRope.UnGrapple();
                    this.stopHookingPlayer.Post(gameObject);
                    switch (hookType)
                    {
                        // Through: the hook ends and the pull velocity is kept. hooking is now
                        // false, so this frame's CalculateVelocity already adds gravity.
                        case HookType.hookTrough:
                            player.playerAnimator.SetTrigger("JumpTrigger");
                            hooking = false;
                            hookTimer = hookTimerValue;
                            hookSpeedMultiplied = normalHookSpeed;
                            hookHitting = false;
                            break;
                        case HookType.hookEnemy:
                            player.playerAnimator.SetTrigger("JumpTrigger");
                            
                            float multiplier;
                            // The multiplier sends the bounce away from the enemy. With
                            // hookEnemyBoost (10, 15) and the player to the enemy's left, the
                            // result is (-10, 15). Without a queued attack the pull velocity is
                            // kept.
                            if (transform.position.x < objectToHookTransform.position.x) //Look right
                            {
                                multiplier = -1;
                            }
                            else //Look left
                            {
                                multiplier = 1;
                            }
                            if (hookHitting)
                            {
                                velocity = new Vector2(hookEnemyBoost.x * multiplier, hookEnemyBoost.y);

                                player.playerAnimator.SetTrigger("Attack");
                            }
                            hooking = false;
                            hookTimer = hookTimerValue;
                            hookSpeedMultiplied = normalHookSpeed;
                            hookHitting = false;
                            break;
                        // To: the player hangs still with no gravity, because hooking stays true.
                        // Only the gamepad jump button ends the hang, launching with hookOnBoost.y
                        // upward and hookOnBoost.x scaled by the stick, so (8, 12) with the stick
                        // left gives (-8, 12) and no stick gives straight up.
                        case HookType.hookTo:
                            velocity.y = 0;
                            velocity.x = 0;

                            player.playerAnimator.SetTrigger("Dash");
                            
                            Vector2 normal = Vector2.up;
                            Quaternion target = Quaternion.AngleAxis(Mathf.Atan2(normal.y, normal.x) * Mathf.Rad2Deg - 90, Vector3.forward);
                            playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, target, Time.deltaTime * 25f);

                            if (Input.GetKeyDown(KeyCode.Joystick1Button0))
                            {
                                player.playerAnimator.SetTrigger("JumpTrigger");
                                hooking = false;
                                hookTimer = hookTimerValue;
                                hookSpeedMultiplied = normalHookSpeed;
                                hookHitting = false;
                                jump.Post(gameObject);
                                velocity = new Vector2(hookOnBoost.x * directionalInput.x, hookOnBoost.y);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                // Wind-up: the player is held still and turned toward the target until hookTimer
                // runs out.
                hookTimer -= Time.deltaTime;
                velocity.x = 0;
                velocity.y = 0;
                lookDirection = -Mathf.Sign(transform.position.x - objectToHookTransform.position.x);
                playerGraphic.transform.localScale = new Vector3(Mathf.Abs(playerGraphic.transform.localScale.x) * lookDirection, playerGraphic.transform.localScale.y);
            }
        }
    }

    /// <summary>
    /// Finds the closest hookable with a clear line of sight, using the aimed box when the stick is
    /// pushed past 0.2. If the aimed box finds nothing clear, it falls back to a circle of
    /// hookRange. It places or hides the UI marker to match, and keeps the candidate fixed while a
    /// hook runs.
    /// </summary>
    void CheckForHookPoint()
    {
        if (hooking)
        {
            return;
        }


        if (directionalInput.magnitude > 0.2f)
        {
            var angle = Mathf.Atan2(directionalInput.y, directionalInput.x) * Mathf.Rad2Deg;
            hookRotator.transform.rotation = Quaternion.Euler(0, 0, angle - 90);

            Collider2D[] hookPoints = Physics2D.OverlapBoxAll(hookHolder.position, hookSize, hookHolder.eulerAngles.z, whatIsHookable);

            if (hookPoints.Length > 0)
            {
                // The closest distance starts at the first collider's own distance and the test
                // uses <=, so the loop always assigns objectToHook, and on a tie the later
                // collider wins.
                float closestObject = Vector2.Distance(transform.position, hookPoints[0].transform.position);
                foreach (Collider2D point in hookPoints)
                {
                    var distance = Vector2.Distance(transform.position, point.transform.position);
                    if (distance <= closestObject)
                    {
                        closestObject = distance;
                        objectToHook = point.transform;
                    }
                }

                // A ray from the player to the candidate against the controller's collision
                // layers. Any hit counts as a wall in the way.
                RaycastHit2D wallCheck = Physics2D.Raycast(transform.position, (objectToHook.transform.position - transform.position).normalized, Vector2.Distance(transform.position, objectToHook.transform.position), controller.collisionMask);

                if (wallCheck)
                {
                    objectToHook = null;
                    objectToHookUI.gameObject.SetActive(false);
                }
                else
                {
                    objectToHookUI.transform.position = objectToHook.position;
                    objectToHookUI.gameObject.SetActive(true);
                    return;
                }
            }
            else
            {
                objectToHook = null;
                objectToHookUI.gameObject.SetActive(false);
            }
        }
        // When not in hook Position
        var closestChest = Physics2D.OverlapCircleAll(transform.position, hookRange, whatIsHookable);


        if (closestChest.Length > 0)
        {
            float closestObject = Vector2.Distance(transform.position, closestChest[0].transform.position);
            foreach (Collider2D obj in closestChest)
            {
                var distance = Vector2.Distance(transform.position, obj.transform.position);
                if (distance <= closestObject)
                {
                    closestObject = distance;
                    objectToHook = obj.transform;
                }
            }

            RaycastHit2D wallCheck = Physics2D.Raycast(transform.position, (objectToHook.transform.position - transform.position).normalized, Vector2.Distance(transform.position, objectToHook.transform.position), controller.collisionMask);

            if (wallCheck)
            {
                objectToHook = null;
                objectToHookUI.gameObject.SetActive(false);
                return;
            }

            objectToHookUI.transform.position = objectToHook.position;
            objectToHookUI.gameObject.SetActive(true);
            return;
        }
        else
        {
            objectToHook = null;
            objectToHookUI.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The right trigger aims and throws. Holding it aims and charges, the throw happens on release
    /// or automatically after spearTimerValue, and each throw uses one spear and pushes the player
    /// back.
    /// </summary>
    private void ThrowSpear()
    {
        if (axisInput.onTriggerAxisRightUp)
        {
            canThrowSpear = true;
        }

        if (axisInput.onTriggerAxisRight)
        {
            // Aiming is allowed only while the spear is not in flight or is inactive, and there is
            // ammo left.
            if (!spear.throwing || !spear.gameObject.activeSelf)
            {
                if (canThrowSpear && player.currentSpearAmount > 0)
                {
                    if (axisInput.onTriggerAxisRightDown)
                    {
                        spearLoadUp.Post(this.gameObject);
                        throwed = false;
                        player.playerAnimator.SetBool("HoldingSpear", true);
                    }
                    spearTimer += Time.deltaTime;
                    spearDirection = directionalInput;
                    var angle = Mathf.Atan2(spearDirection.y, spearDirection.x) * Mathf.Rad2Deg;
                    spear.transform.rotation = Quaternion.Euler(0, 0, angle - 90);
                    spear.transform.position = loadSpearPosition.position;
                    spear.gameObject.SetActive(true);
                    velocity.x = 0;
                    // Nearly hovers while aiming. At 60 fps this sets velocity.y to about 1, and
                    // with gravity -50 CalculateVelocity then adds about -0.83, leaving a slight
                    // rise that is reset each frame.
                    velocity.y = (60 * Time.deltaTime);
                }
            }

        }

        // Automatic throw. The recoil is the reversed aim with half its vertical part: aiming down
        // (0, -1) with spearKnockback 10 gives (0, 5), and aiming right gives (-10, 0). Without
        // stick input the aim is zero and there is no recoil.
        if (spearTimer > spearTimerValue)
        {
            if (!spear.throwing || !spear.gameObject.activeSelf)
            {
                if (player.currentSpearAmount > 0)
                {
                    canThrowSpear = false;
                    spear.ResetSpear();
                    player.playerAnimator.SetBool("HoldingSpear", false);
                    spearTimer = 0;
                    velocity = - new Vector2(spearDirection.normalized.x, spearDirection.normalized.y / 2) * spearKnockback;
                    player.currentSpearAmount--;
                    throwed = true;
                    MonoBehaviour.print("Chao");
                }
            }
        }
        // Releasing before the automatic throw throws at once. throwed stops a second throw when
        // the release follows an automatic one.
        if (axisInput.onTriggerAxisRightUp)
        {
            if (!spear.throwing || !spear.gameObject.activeSelf)
            {
                if (player.currentSpearAmount > 0 && !throwed)
                {
                    spear.ResetSpear();
                    player.playerAnimator.SetBool("HoldingSpear", false);
                    spearTimer = 0;
                    velocity = -new Vector2(spearDirection.normalized.x, spearDirection.normalized.y / 2) * spearKnockback;
                    player.currentSpearAmount--;
                    MonoBehaviour.print("Hello");
                }
            }
        }
    }

    /// <summary>
    /// A d-pad Down edge starts a heal only below max health, with a potion left, and with no heal
    /// pending.
    /// </summary>
    void HealPlayer()
    {
        if (player.currentHealthPoints < player.maxHealthPoints && axisInput.onControlpadAboveDown && !healing && player.healthPotionAmount > 0)
        {
            MonoBehaviour.print("Heal");
            healing = true;
        }

        // healPlayerTimer is reloaded only after a heal fires. Since it starts at zero, the first
        // heal fires in the frame it is requested, and each later one waits healPlayerTimerValue
        // seconds.
        if(healing)
        {
            if(healPlayerTimer > 0)
            {
                healPlayerTimer -= Time.deltaTime;
                return;
            }
            healPlayerTimer = healPlayerTimerValue;
            healing = false;
            player.playerAnimator.SetTrigger("Heal");
        }

    }

    /// <summary>
    /// Applies the heal, clamped to max (80 + 30 with max 100 gives 100), uses one potion, and
    /// refreshes the health bar, particles and sound.
    /// </summary>
    public void Heal()
    {
        player.currentHealthPoints += healAmount;
        player.currentHealthPoints = player.currentHealthPoints > player.maxHealthPoints ? player.maxHealthPoints : player.currentHealthPoints;
        player.healthPotionAmount--;
        player.UpdateHealthbar();
        healEffect.Play();
        heal.Post(this.gameObject);
    }

    /// <summary>
    /// Turns two analog axes into button-like flags. Hold flags are true every frame the axis is
    /// past 0.1, Down only on the first such frame, and Up only on the frame the axis returns
    /// inside 0.1 of zero.
    /// </summary>
    void UpdateAxisInput()
    {
        axisInput.onTriggerAxisRightDown = false;
        axisInput.onTriggerAxisRight = false;
        axisInput.onTriggerAxisRightUp = false;

        axisInput.onTriggerAxisLeftDown = false;
        axisInput.onTriggerAxisLeft = false;
        axisInput.onTriggerAxisLeftUp = false;

        if (Mathf.Abs(Input.GetAxis("TriggerAxis")) < 0.1f)
        {
            if (triggerAxisRight)
            {
                axisInput.onTriggerAxisRightUp = true;
            }
            if (triggerAxisLeft)
            {
                axisInput.onTriggerAxisLeftUp = true;
            }
            triggerAxisRight = false;
            triggerAxisLeft = false;
        }


        // A negative TriggerAxis is treated as the right trigger and a positive one as the left.
        if (Input.GetAxis("TriggerAxis") < -0.1f)
        {
            axisInput.onTriggerAxisRight = true;

            if (!triggerAxisRight)
            {
                axisInput.onTriggerAxisRightDown = true;
                triggerAxisRight = true;
            }
        }

        if (Input.GetAxis("TriggerAxis") > 0.1f)
        {
            axisInput.onTriggerAxisLeft = true;

            if (!triggerAxisLeft)
            {
                axisInput.onTriggerAxisLeftDown = true;
                triggerAxisLeft = true;
            }
        }


        axisInput.onControlpadAboveDown = false;
        axisInput.onControlpadAbove = false;
        axisInput.onControlpadAboveUp = false;

        // Only the negative side of ControlpadVertical is tracked. Its Down edge starts a heal.
        if (Mathf.Abs(Input.GetAxis("ControlpadVertical")) < 0.1f)
        {
            if (controlpadAbove)
                axisInput.onControlpadAboveUp = true;

            controlpadAbove = false;
        }


        if (Input.GetAxis("ControlpadVertical") < -0.1f)
        {
            axisInput.onControlpadAbove = true;

            if (!controlpadAbove)
            {
                axisInput.onControlpadAboveDown = true;
                controlpadAbove = true;
            }
        }


    }

    /// <summary>
    /// Tracks one interactable collider within interactingRange. It sends InNear when the tracked
    /// object changes and NotInNear to the old one when it is replaced or out of range. Interaction
    /// needs the gamepad button and ground contact.
    /// </summary>
    private void Interact()
    {
        Collider2D interactablesObjects = Physics2D.OverlapCircle(transform.position, interactingRange, whatIsInteractable);


        if (interactablesObjects != null)
        {
            IInteractable interactable = interactablesObjects.GetComponent<IInteractable>();
            if (interactable != null)
            {
                if (interactable != interactingObject)
                {
                    if (interactingObject != null)
                    {
                        interactingObject.NotInNear();
                        interactingObject = null;
                    }

                    interactingObject = interactable;
                    interactingObject.InNear();
                }

                if (Input.GetKeyDown(KeyCode.Joystick1Button3) && controller.collisions.below)
                {
                    interactable.OnInteract();
                }
                return;
            }
            else
            {
                if (interactingObject != null)
                {
                    interactingObject.NotInNear();
                    interactingObject = null;
                }
            }
        }
        else
        {
            if (interactingObject != null)
            {
                interactingObject.NotInNear();
                interactingObject = null;
            }
        }
    }


    /// <summary>
    /// Airborne, idle, charging a spear or unable to move: clear run and walk and ease back to
    /// upright. Otherwise align to the ground normal, unless hooking, and choose running or walking
    /// from the stick.
    /// </summary>
    void UpdateAnimations()
    {
        float moveMultiplier = Mathf.Abs(directionalInput.x);

        if (!controller.collisions.below || moveMultiplier == 0 || spearTimer > 0 || !canMove)
        {
            player.playerAnimator.SetBool("Running", false);
            player.playerAnimator.SetBool("Walking", false);
            var normal = Vector2.up;
            Quaternion target = Quaternion.AngleAxis(Mathf.Atan2(normal.y, normal.x) * Mathf.Rad2Deg - 90, Vector3.forward);
            playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, target, Time.deltaTime * 10f);
        }
        else
        {
            if (!hooking)
            {
                // A two-unit ray down against the collision layers supplies the ground normal for
                // the tilt.
                RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, 2f, controller.collisionMask);
                if (hit)
                {
                    var normal = hit.normal;
                    Quaternion target = Quaternion.AngleAxis(Mathf.Atan2(normal.y, normal.x) * Mathf.Rad2Deg - 90, Vector3.forward);
                    playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, target, Time.deltaTime * 5f);
                }
            }

            if (Mathf.Abs(directionalInput.x) > 0.7f)
            {
                player.playerAnimator.SetBool("Running", true);
            }
            else
            {
                player.playerAnimator.SetBool("Running", false);
                player.playerAnimator.SetBool("Walking", true);
                // The walk animation speed follows the stick: a 0.5 deflection plays it at 1.5.
                player.playerAnimator.SetFloat("Walk_Speed_Multiplier", moveMultiplier * 3);
            }
        }
        // Jumping is cleared here every frame, so a true set during Update is seen by the Animator
        // only in that frame's evaluation, and Falling takes over when descending.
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


    /// <summary>
    /// Posts the land event on the first grounded frame after any airborne frame, including the
    /// first grounded frame after the game starts.
    /// </summary>
    private void UpdateLandSounds()
    {
        if (controller.collisions.below)
        {
            if (!landed)
            {
                land.Post(gameObject);
            }
            landed = true;
        }

        else
        {
            landed = false;
        }
    }

    /// <summary>
    /// Posts the fall event every falling frame, with the RTPC set to the downward speed: falling
    /// at -30 sends 30.
    /// </summary>
    private void UpdateFallSounds()
    {
        if (!controller.collisions.below && velocity.y < 0)
        {
            fallStrength.SetValue(this.gameObject, Mathf.Abs(velocity.y));
            fall.Post(gameObject);
        }
    }

    /// <summary>
    /// Casts five units down from the feet and sets the first switch whose tag matches. With no hit
    /// or no match, the previous switch stays in effect for footsteps.
    /// </summary>
    private void UpdateSurfaceType()
    {
        footTransform = new Vector2(transform.position.x, controller.collider.bounds.min.y);
        RaycastHit2D surfaceCast = Physics2D.Raycast(footTransform, Vector2.down, 5, controller.collisionMask);

        if (surfaceCast)
        {
            for (int i = 0; i < surfaceTags.Length; i++)
            {
                if (surfaceCast.collider.gameObject.tag == surfaceTags[i])
                {
                    surfaceSwitches[i].SetValue(gameObject);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Posts a footstep with the surface switch from UpdateSurfaceType, and stays silent while
    /// movement is off.
    /// </summary>
    public void PlayFootstepSound()
    {
        if (!canMove)
        {
            return;
        }

        footSteps.Post(gameObject);


    }



    /// <summary>
    /// Draws the interact and hook ranges, the three attack boxes, the aimed hook box and the swim
    /// surface ray. It needs three attack entries, hookHolder and gizmoCollider assigned.
    /// </summary>
    private void OnDrawGizmos()
    {

        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, interactingRange);


        Gizmos.color = new Color(255, 0, 0, 0.5F);
        Gizmos.DrawCube(attackPositions[0].position, attackSize[0]);
        Gizmos.DrawCube(attackPositions[1].position, attackSize[1]);
        Gizmos.DrawCube(attackPositions[2].position, attackSize[2]);
        Gizmos.DrawWireSphere(transform.position, hookRange);
        // The matrix puts the aimed hook box in hookHolder's position, rotation and scale, so the
        // box is drawn at the local origin.
        Gizmos.matrix = Matrix4x4.TRS(hookHolder.position, hookHolder.rotation, hookHolder.localScale);
        Gizmos.DrawWireCube(Vector3.zero, hookSize);

        //Swim
        Vector2 rayCastPos = new Vector2(transform.position.x, gizmoCollider.bounds.max.y);
        Gizmos.color = Color.yellow;
        Gizmos.DrawRay(rayCastPos, Vector2.down * swimOffset);
        Gizmos.DrawSphere(rayCastPos, 0.2f);
    }

    /// <summary>
    /// One frame's edge and hold flags for the two trigger directions and d-pad up, rebuilt by
    /// UpdateAxisInput.
    /// </summary>
    struct AxisInput
    {
        public bool onControlpadAboveDown;
        public bool onControlpadAbove;
        public bool onControlpadAboveUp;

        public bool onTriggerAxisRightDown;
        public bool onTriggerAxisRight;
        public bool onTriggerAxisRightUp;

        public bool onTriggerAxisLeftDown;
        public bool onTriggerAxisLeft;
        public bool onTriggerAxisLeftUp;
    }

    /// <summary>
    /// Chosen from the target's layer when a hook starts. It decides the outcome at arrival: keep
    /// the momentum, bounce off an enemy, or hang until a jump.
    /// </summary>
    enum HookType
    {
        hookTrough,
        hookTo,
        hookEnemy
    }
}
