/*
 * Drives the player's squirrel form as a 2D platformer on top of Controller2D. Update reads input
 * and aims, FixedUpdate turns that input into velocity and moves, and LateUpdate updates the
 * animator and Wwise sounds. Jump presses are held in flags between Update and FixedUpdate. A nut
 * throw has two steps: ThrowNut picks the direction, sets an animator trigger and marks the shared
 * PlayerNut as shooting, and a later call to Nut launches it. AnimalTransition and OnExitAnimal
 * carry velocity between forms through PlayerManager.lastAnimalVelocity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Controller2D))]
public class Squirrel : Animal
{
    [Header("Movement")]
    public float accelerationTimeGrounded = .1f;
    public float moveSpeed = 6;

    [Header("Jump")]
    public float maxJumpHeight = 4;
    public float minJumpHeight = 1;
    public float timeToJumpApex = .4f;
    public float accelerationTimeAirborne = .2f;

    [Header("Player")]
    public GameObject playerGraphic;
    public GameObject squirrelGraphic;
    /// <summary>
    /// Supplies the dead flag, the shared animator, the graphics list and the velocity carried
    /// between forms; it is fetched in Start and again in SetController.
    /// </summary>
    PlayerManager player;

    Controller2D controller;
    /// <summary>
    /// Sign of the last horizontal input beyond the 0.25 dead zone, so -1 or 1. It stays 0 until
    /// that first input arrives.
    /// </summary>
    float lookDirection;
    /// <summary>
    /// Touching these layers within a 0.2 radius switches back to the player form, and while dead
    /// it caps the fall speed.
    /// </summary>
    public LayerMask whatIsWater;


    float gravity;
    Vector3 velocity;
    Vector2 directionalInput;
    float velocityXSmoothing;

    /// <summary>
    /// Length in seconds of the jump window after leaving the ground; jumpForgivenessTime counts
    /// down from it.
    /// </summary>
    public float jumpForgivenessTimeValue;
    float jumpForgivenessTime;
    float maxJumpVelocity;
    float minJumpVelocity;
    /// <summary>
    /// Set in Update from key edges and cleared at the end of each FixedUpdate. A press caught over
    /// several frames lasts until the next physics step, which consumes it.
    /// </summary>
    bool onJumpDown;
    bool onJumpUp;

    /// <summary>
    /// Layers of platforms that block a jump while down is held over them.
    /// </summary>
    public LayerMask whatIsThrough;

    [Header("WallSlide")]
    public float wallSlideDownSpeed = 3f;
    /// <summary>
    /// Seconds the squirrel stays stuck to a wall while pushing away from it before it lets go.
    /// </summary>
    public float wallStickTime = .25f;
    [Header("WallJump")]
    public Vector2 wallJumpClimb;
    public Vector2 wallJumpOff;
    public Vector2 wallLeap;
    public float wallSlideStaticSpeed;
    float timeToWallUnstick;
    /// <summary>
    /// -1 when touching a wall on the left, otherwise 1, even when no wall is touched.
    /// </summary>
    int wallDirX;
    bool wallSliding;

    [Header("Sound")]
    public AK.Wwise.Event footSteps;
    /// <summary>
    /// Parallel to surfaceSwitches: the tag at index i selects the switch at index i, and the first
    /// match wins.
    /// </summary>
    public string[] surfaceTags;
    public AK.Wwise.Switch[] surfaceSwitches;
    Vector2 footTransform;
    [Space]
    public AK.Wwise.Event jump;
    [Space]
    public AK.Wwise.Event land;
    /// <summary>
    /// Edge flags so the land sound and the Wall bool each fire once per contact.
    /// </summary>
    bool landed;
    bool wallLanded;

    /// <summary>
    /// Length of the ray that sets nearWall and the NearWall animator bool.
    /// </summary>
    public float checkNearWallLength;
    bool nearWall;

    [Header("SetCollisions")]
    public float checkCollisionRange;

    public override KindOfAnimalType KindOfAnimal { get { return KindOfAnimalType.Squirrel; } }
    [Header("RangeAttack")]
    public float nutGravity;

    public float nutTime;
    public Transform shootTransform;
    /// <summary>
    /// Radius of the fallback target search; it is drawn as a wire sphere in the gizmos.
    /// </summary>
    public float throwRange;

    /// <summary>
    /// One reused nut. A throw starts only while its shooting flag is false, and this class only
    /// ever sets that flag to true.
    /// </summary>
    public PlayerNut playerNut;
    public LayerMask enemyMask;
    public Transform nutRotator;
    public Transform nutHolder;
    /// <summary>
    /// Nearest enemy found by CheckForEnemy, or null when none is found.
    /// </summary>
    Transform objectToNut;
    /// <summary>
    /// Size of the aimed search box at nutHolder, which turns with nutRotator.
    /// </summary>
    public Vector2 nutSize;
    float nutDirection;

    /// <summary>
    /// Distance ahead, at the squirrel's height, where the nut flies when there is no target.
    /// </summary>
    public float defaultRange;


    void Start()
    {
        controller = GetComponent<Controller2D>();
        player = GetComponent<PlayerManager>();



        // Example: with maxJumpHeight 4, timeToJumpApex 0.4 and minJumpHeight 1, gravity is
        // -8/0.16 = -50, maxJumpVelocity is 50*0.4 = 20, and minJumpVelocity is sqrt(2*50*1) = 10.
        gravity = -(2 * maxJumpHeight) / Mathf.Pow(timeToJumpApex, 2);
        maxJumpVelocity = Mathf.Abs(gravity) * timeToJumpApex;
        minJumpVelocity = Mathf.Sqrt(2 * Mathf.Abs(gravity) * minJumpHeight);

        playerNut.gravity = nutGravity;
        // The nut stays hidden until Nut activates it.
        playerNut.gameObject.SetActive(false);
    }


    void Update()
    {
        // FixedUpdate returns early while dead, so the body moves here instead: horizontal speed
        // eases to zero and gravity pulls it down.
        if (player.dead)
        {
            float targetVelocityX = 0;
            velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, (controller.collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);
            // In water the vertical speed is reset to one frame of gravity each frame instead of
            // building up, so the body sinks at a slow steady rate.
            if (Physics2D.OverlapCircle(transform.position, 0.2f, whatIsWater))
            {
                velocity.y = gravity * Time.deltaTime;
            }
            else
            {
                velocity.y += Time.deltaTime * gravity;
            }
            controller.Move(velocity * Time.deltaTime, directionalInput);
            return;
        }

        // The graphic turns toward the input, or toward the wall while sliding, and keeps its
        // scale magnitude.
        if (Mathf.Abs(directionalInput.x) > 0.25f)
        {
            lookDirection = Mathf.Sign(directionalInput.x);
            if (!wallSliding)
            {
                playerGraphic.transform.localScale = new Vector3(Mathf.Abs(playerGraphic.transform.localScale.x) * lookDirection, playerGraphic.transform.localScale.y);
            }
            else
            {
                playerGraphic.transform.localScale = new Vector3(Mathf.Abs(playerGraphic.transform.localScale.x) * wallDirX, playerGraphic.transform.localScale.y);
            }
        }
        // Returning here skips input, jump flags and throwing for the frame in which the form
        // changes.
        if (Input.GetKeyDown(KeyCode.JoystickButton1) || (Physics2D.OverlapCircle(transform.position, 0.2f, whatIsWater)))
        {
            player.SwitchToPlayer();
            return;
        }

        // Raw axes replace the input every frame, so a value from SetDirectionalInput lasts only
        // until this line runs.
        directionalInput = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));

        // Coyote time: the jump window stays open for jumpForgivenessTimeValue seconds after
        // leaving the ground. A jump closes it; rising from the ground does not reopen it.
        if (!controller.collisions.below || velocity.y > 0)
        {
            jumpForgivenessTime -= Time.deltaTime;
        }
        else
        {
            jumpForgivenessTime = jumpForgivenessTimeValue;
        }

        // The probe points toward the wall while sliding and toward the facing side otherwise;
        // nearWall then shifts squirrelGraphic in HandleWallSliding.
        RaycastHit2D hit;
        if (wallSliding)
        {
            hit = Physics2D.Raycast(transform.position, Vector2.right * wallDirX, checkNearWallLength, controller.collisionMask);
            Debug.DrawRay(transform.position, Vector2.right * wallDirX * checkNearWallLength, Color.green);
        }
        else
        {
            hit = Physics2D.Raycast(transform.position, Vector2.right * lookDirection, checkNearWallLength, controller.collisionMask);
            Debug.DrawRay(transform.position, Vector2.right * lookDirection * checkNearWallLength, Color.green);
        }
        if (hit)
        {
            player.playerAnimator.SetBool("NearWall", true);
            nearWall = true;
        }
        else
        {
            player.playerAnimator.SetBool("NearWall", false);
            nearWall = false;
        }

        // Wall goes true once, on the first frame of a slide, and is cleared on every frame
        // without one.
        if (wallSliding)
        {
            if (!wallLanded)
            {
                player.playerAnimator.SetBool("Wall", true);
                wallLanded = true;
            }
        }
        else
        {
            player.playerAnimator.SetBool("Wall", false);
            wallLanded = false;
        }
        // GetKeyDown and GetKeyUp are true for only one frame, so they are caught here and handled
        // in FixedUpdate.
        if (Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Space))
        {
            onJumpDown = true;
        }
        if (Input.GetKeyUp(KeyCode.JoystickButton0) || Input.GetKeyUp(KeyCode.Space))
        {
            onJumpUp = true;
        }
        // Runs every frame after input is read, so the aim uses this frame's directionalInput.
        ThrowNut();
    }

    void FixedUpdate()
    {
        if (player.dead)
        {
            return;
        }
        // Order matters here. Velocity is built first, then wall sliding overrides it, then the
        // body moves and hitting a floor or ceiling resets y. Jumps come last, so the jump
        // velocity is not reset before the next Move.
        CalculateVelocity();
        HandleWallSliding();

        controller.Move(velocity * Time.deltaTime, directionalInput);

        if (controller.collisions.above || controller.collisions.below)
        {
            // On a slope too steep to stand on, the vertical speed gets the slope-normal share of
            // gravity instead of being zeroed, so the squirrel keeps sliding.
            if (controller.collisions.slidingDownMaxSlope)
            {
                velocity.y += controller.collisions.slopeNormal.y * -gravity * Time.deltaTime;
            }
            else
            {
                velocity.y = 0;
            }
        }

        if (onJumpDown)
        {
            OnJumpInputDown();
        }
        if (onJumpUp)
        {
            OnJumpInputUp();
        }
        // Both flags are cleared whether or not a jump happened.
        onJumpDown = false;
        onJumpUp = false;

    }

    /// <summary>
    /// Runs after Update and the physics step, so the animator and sounds see this frame's final
    /// state.
    /// </summary>
    private void LateUpdate()
    {
        UpdateAnimations();
        UpdateSounds();
    }

    /// <summary>
    /// Update replaces this value with axis input on its next run.
    /// </summary>
    public void SetDirectionalInput(Vector2 input)
    {
        directionalInput = input;
    }

    public void OnJumpInputDown()
    {
        print(wallDirX);
        print(Mathf.Sign(directionalInput.x));
        // Input toward the wall gives a climb, no input gives a jump off, and input away gives a
        // leap. Example: wall on the right (wallDirX 1) with input x 1 sets velocity.x to
        // -wallJumpClimb.x, away to the left. The ground-jump check below still runs afterwards
        // and can replace this velocity while the window is open.
        if (wallSliding)
        {
            if (directionalInput.x != 0 && wallDirX == Mathf.Sign(directionalInput.x))
            {
                velocity.x = -wallDirX * wallJumpClimb.x;
                velocity.y = wallJumpClimb.y;
                player.playerAnimator.SetTrigger("Wallhop");
                jump.Post(gameObject);
                print("wallhop");
            }
            else if (directionalInput.x == 0)
            {
                velocity.x = -wallDirX * wallJumpOff.x;
                velocity.y = wallJumpOff.y;
                player.playerAnimator.SetTrigger("WallLeap");
                jump.Post(gameObject);
                print("WallOff");
            }
            else
            {
                velocity.x = -wallDirX * wallLeap.x;
                velocity.y = wallLeap.y;
                player.playerAnimator.SetTrigger("WallLeap");
                jump.Post(gameObject);
                print("Wallleap");
            }
        }
        // Casts one unit down from the collider's bottom against whatIsThrough.
        bool onPlatform = Physics2D.Raycast(new Vector2(transform.position.x, controller.collider.bounds.min.y), Vector2.down, 1, whatIsThrough);
        if (jumpForgivenessTime > 0)
        {
            // The jump is refused only when down is held (y <= -0.5) while standing on such a
            // platform.
            if (directionalInput.y > -0.5f || !onPlatform)
            {
                // Closing the window stops a second press from jumping again in mid-air.
                jumpForgivenessTime = 0;
                // On a steep slope the jump follows the slope normal and is skipped when the input
                // points into the slope; this branch sets no trigger and posts no sound.
                if (controller.collisions.slidingDownMaxSlope)
                {
                    if (directionalInput.x != -Mathf.Sign(controller.collisions.slopeNormal.x))
                    { // not jumping against max slope
                        velocity.y = maxJumpVelocity * controller.collisions.slopeNormal.y;
                        velocity.x = maxJumpVelocity * controller.collisions.slopeNormal.x;
                    }
                }
                else
                {
                    velocity.y = maxJumpVelocity;
                    player.playerAnimator.SetTrigger("JumpTrigger");
                    jump.Post(gameObject);
                }
            }
        }
    }

    public void OnJumpInputUp()
    {
        // Releasing early caps the upward speed. Example: 20 drops to a minJumpVelocity of 10; a
        // speed already below 10 is left alone.
        if (velocity.y > minJumpVelocity)
        {
            velocity.y = minJumpVelocity;
        }
    }

    void HandleWallSliding()
    {
        wallDirX = (controller.collisions.left) ? -1 : 1;
        wallSliding = false;
        if ((controller.collisions.left || controller.collisions.right))
        {
            // Sliding happens only while airborne, moving down, and touching a wall on either
            // side.
            if (!controller.collisions.below && velocity.y < 0)
            {
                wallSliding = true;
                if (directionalInput.y < -0.7f)
                {
                    velocity.y = -wallSlideDownSpeed;
                }
                else
                {
                    velocity.y = -wallSlideStaticSpeed;
                }
                // While the timer is above zero, horizontal speed is held at 0, and the timer
                // drains only while pushing away from the wall. Example: wallStickTime 0.25 at
                // 0.02-second steps takes about 13 steps of pushing. The timer starts at 0, so the
                // first slide step only sets it and does not hold x.
                if (timeToWallUnstick > 0)
                {
                    velocityXSmoothing = 0;
                    velocity.x = 0;

                    if (directionalInput.x != wallDirX && directionalInput.x != 0)
                    {
                        timeToWallUnstick -= Time.deltaTime;
                    }
                    else
                    {
                        timeToWallUnstick = wallStickTime;
                    }
                }
                else
                {
                    timeToWallUnstick = wallStickTime;
                }

            }
        }
        // Moves squirrelGraphic 20% of the way per physics step toward local x 2.4 near a wall, or
        // back to 0.
        if (nearWall)
        {
            squirrelGraphic.transform.localPosition = new Vector2(Mathf.Lerp(squirrelGraphic.transform.localPosition.x, 2.4f, 0.2f), squirrelGraphic.transform.localPosition.y);
        }
        else
        {
            squirrelGraphic.transform.localPosition = new Vector2(Mathf.Lerp(squirrelGraphic.transform.localPosition.x, 0f, 0.2f), squirrelGraphic.transform.localPosition.y);
        }
    }

    void CalculateVelocity()
    {
        // Zeroes small stick input in the field itself, so later readers in the same step also see
        // 0.
        if (Mathf.Abs(directionalInput.x) < 0.25f)
        {
            directionalInput.x = 0;
        }
        float targetVelocityX = directionalInput.x * moveSpeed;
        velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, (controller.collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);
        // Gravity is added every step, and the collision check after Move resets the vertical
        // speed on contact.
        velocity.y += gravity * Time.deltaTime;
    }

    public override void AnimalTransition()
    {
        SetCollision();
        // Keeps the momentum the previous form saved in OnExitAnimal.
        velocity = player.lastAnimalVelocity;
       
        // Hides every form graphic and then shows only the one at index 4.
        foreach (GameObject graphic in player.playerGraphics)
        {
            graphic.SetActive(false);
        }
        player.playerGraphics[4].SetActive(true);
        // Atan2 of Vector2.up is 90 degrees, so the rotation comes out as Euler(0, 0, 0): upright.
        float angle = Mathf.Atan2(Vector2.up.y, Vector2.up.x) * Mathf.Rad2Deg;
        playerGraphic.transform.rotation = Quaternion.Euler(0f,0f,angle - 90);
        // Stays true until the next UpdateAnimations clears it, so it acts as a one-frame signal.
        player.playerAnimator.SetBool("Squirrel_Bool", true);
        if (!controller.collisions.below)
        {
            player.playerAnimator.SetBool("Jumping", true);
            if (velocity.y < 0)
            {
                player.playerAnimator.SetBool("Jumping", true);
            }

        }

    }

    /// <summary>
    /// Casts left and right from the collider's centre x, just inside its top and bottom. Only when
    /// all four rays are clear is the collider resized and the ray spacing recalculated; otherwise
    /// SetColissionLoop retries.
    /// </summary>
    public void SetCollision()
    {
        bool on1 = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        bool on2 = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);
        bool on3 = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        bool on4 = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);

        if (!on1 && !on2 && !on3 && !on4)
        {
            controller.collider.size = new Vector2(0.628f, 0.437f);
            controller.collider.offset = new Vector2(-0.013f, -0.244f);
            controller.CalculateRaySpacing();
        }
        else
        {
            StartCoroutine(SetColissionLoop());
        }
    }
    //if a coll is still were player want to be it waits 0,5 and tries again
    public IEnumerator SetColissionLoop()
    {
        bool on1 = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        bool on2 = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);
        bool on3 = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        bool on4 = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);

        if (!on1 && !on2 && !on3 && !on4)
        {
            controller.collider.size = new Vector2(0.628f, 0.437f);
            controller.collider.offset = new Vector2(-0.013f, -0.244f);
            controller.CalculateRaySpacing();
            yield break;
        }
        // Retries every 0.5 seconds until the space is clear or the form is left.
        yield return new WaitForSeconds(0.5f);
        // Each retry starts a fresh coroutine instead of looping inside this one.
        StartCoroutine(SetColissionLoop());
    }

    public override void OnExitAnimal()
    {
        // Saved so the next form's AnimalTransition can pick the velocity up.
        player.lastAnimalVelocity = (Vector2)velocity;
    }

    /// <summary>
    /// CheckForEnemy runs every frame, but it keeps the current target while a nut is in flight. On
    /// a press, the nut heads toward the target's side and ThrowNutBack plays when the target is
    /// behind the facing. Example: target to the right (nutDirection 1) while facing left gives
    /// ThrowNutBack. Without a target, the nut goes the way the squirrel faces, or away from the
    /// wall while sliding. The launch itself waits for Nut.
    /// </summary>
    void ThrowNut()
    {
        
        CheckForEnemy();
        if (Input.GetKeyDown(KeyCode.JoystickButton2) || Input.GetKeyDown(KeyCode.Mouse0))
        {
            if (!playerNut.shooting)
            {
                if (objectToNut != null)
                {
                    print(objectToNut.name);
                    if (transform.position.x < objectToNut.transform.position.x)
                    {
                        nutDirection = 1;
                        if (lookDirection < 0)
                        {
                            player.playerAnimator.SetTrigger("ThrowNutBack");
                        }
                        else
                        {
                            player.playerAnimator.SetTrigger("ThrowNut");
                        }
                    }
                    else
                    {
                        nutDirection = -1;
                        if (lookDirection > 0)
                        {
                            player.playerAnimator.SetTrigger("ThrowNutBack");
                        }
                        else
                        {
                            player.playerAnimator.SetTrigger("ThrowNut");
                        }
                    }
                }
                else
                {
                    if (!wallSliding)
                    {
                        nutDirection = lookDirection;
                        player.playerAnimator.SetTrigger("ThrowNut");
                    }
                    else
                    {
                        nutDirection = -wallDirX;
                        player.playerAnimator.SetTrigger("ThrowNutBack");
                        print("Wall: " + wallDirX);
                    }

                }
                // Set before the nut launches, which blocks further presses and freezes the target
                // search.
                playerNut.shooting = true;

            }
        }
    }

    /// <summary>
    /// Launches the shared nut from shootTransform, reusing nutDirection from the last ThrowNut.
    /// Example with no target: x 10, defaultRange 5 and lookDirection -1 give a destination of x 5
    /// at the same height.
    /// </summary>
    public void Nut()
    {
        if (objectToNut == null)
        {
            playerNut.target = null;
            playerNut.shot = false;
            if (!wallSliding)
            {
                playerNut.positionWhenNoEnemy = new Vector2(transform.position.x + (defaultRange * lookDirection), transform.position.y);
            }
            else
            {
                playerNut.positionWhenNoEnemy = new Vector2(transform.position.x + (defaultRange * -wallDirX), transform.position.y);
            }
        }
        else
        {
            playerNut.target = objectToNut;
        }
        // Reloads the nut's timers, places it at the shooting point, activates it, and mirrors its
        // graphic along x by nutDirection.
        playerNut.hitTimer = playerNut.hitTimerValue;
        playerNut.time = nutTime;
        playerNut.transform.position = shootTransform.position;
        playerNut.gameObject.SetActive(true);
        playerNut.nutGraphic.transform.localScale = new Vector3(Mathf.Abs(playerNut.nutGraphic.transform.localScale.x) * nutDirection, playerNut.nutGraphic.transform.localScale.y, playerNut.nutGraphic.transform.localScale.z);
    }

    void CheckForEnemy()
    {
        // Returns early while a nut is in flight, so the target picked at the press stays fixed.
        if (playerNut.shooting)
        {
            return;
        }

        // Input above 0.2 aims a box along the stick. Example: input (0, 1) gives an angle of 90,
        // so the rotation is 0 and the local up points along the input.
        if (directionalInput.magnitude > 0.2f)
        {
            float angle = Mathf.Atan2(directionalInput.y, directionalInput.x) * Mathf.Rad2Deg;
            nutRotator.transform.rotation = Quaternion.Euler(0f, 0f, angle - 90);
            Collider2D[] enemies = Physics2D.OverlapBoxAll(nutHolder.position, nutSize, nutHolder.eulerAngles.z, enemyMask);
            if (enemies.Length != 0)
            {
                var distanceToTarget1 = Vector2.Distance(transform.position, enemies[0].transform.position);
                foreach (var target in enemies)
                {
                    var distanceToTarget2 = Vector2.Distance(transform.position, target.transform.position);
                    // The <= comparison makes a later collider win a tie in distance.
                    if (distanceToTarget2 <= distanceToTarget1)
                    {
                        distanceToTarget1 = distanceToTarget2;
                        objectToNut = target.transform;
                    }
                }
                return;
            }
            else
            {
                objectToNut = null;
            }
        }
        // Reached without input, or when the aimed box is empty; it searches a circle of
        // throwRange around the squirrel.
        Collider2D[] enemiesInRange = Physics2D.OverlapCircleAll(transform.position, throwRange, enemyMask);
        if (enemiesInRange.Length != 0)
        {
            var distanceToTarget1 = Vector2.Distance(transform.position, enemiesInRange[0].transform.position);
            foreach (var target in enemiesInRange)
            {
                var distanceToTarget2 = Vector2.Distance(transform.position, target.transform.position);
                if (distanceToTarget2 <= distanceToTarget1)
                {
                    distanceToTarget1 = distanceToTarget2;
                    objectToNut = target.transform;
                }
            }
        }
        else
        {
            objectToNut = null;
        }



    }

    public void UpdateAnimations()
    {
        // Speed is the stick's magnitude, 0 to 1 after the dead zone.
        if (Mathf.Abs(directionalInput.x) < 0.25f)
        {
            directionalInput.x = 0;
        }

        float speedPercent = Mathf.Abs(directionalInput.x);
        // Clears the flag that AnimalTransition set.
        if (player.playerAnimator.GetBool("Squirrel_Bool"))
        {
            player.playerAnimator.SetBool("Squirrel_Bool", false);
        }

        player.playerAnimator.SetBool("IsAirborn", !controller.collisions.below);

        // In the air or standing still, the graphic eases back upright at a Slerp rate of
        // deltaTime*10.
        if (!controller.collisions.below || speedPercent == 0)
        {
            player.playerAnimator.SetBool("Running", false);
            player.playerAnimator.SetBool("Walking", false);

            Vector2 newUp = Vector2.up;
            Quaternion toRotation = Quaternion.AngleAxis(Mathf.Atan2(newUp.y, newUp.x) * Mathf.Rad2Deg - 90, Vector3.forward);
            playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, toRotation, Time.deltaTime * 10);

        }
        else
        {
            // While moving on the ground, the graphic tilts to the ground normal found by a 2-unit
            // ray down, if the ray hits.
            RaycastHit2D ray = Physics2D.Raycast(transform.position, Vector2.down, 2, controller.collisionMask);
            if (ray)
            {
                Vector2 newUp = ray.normal;
                Quaternion toRotation = Quaternion.AngleAxis(Mathf.Atan2(newUp.y, newUp.x) * Mathf.Rad2Deg - 90, Vector3.forward);
                playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, toRotation, Time.deltaTime * 10);
            }

            // Above 0.7 the squirrel runs; otherwise it walks with a speed multiplier of
            // speedPercent*3. Example: 0.5 gives 1.5.
            if (Mathf.Abs(directionalInput.x) > 0.7f)
            {
                player.playerAnimator.SetBool("Running", true);
                player.playerAnimator.SetBool("Walking", false);
            }
            else
            {
                player.playerAnimator.SetBool("Running", false);
                player.playerAnimator.SetBool("Walking", true);
                player.playerAnimator.SetFloat("Walk_Speed_Multiplier", (speedPercent* 3));
            }
        }

        // Falling means airborne, moving down and not sliding. Jumping is set false in both
        // branches.
        if (!controller.collisions.below && velocity.y < 0 && !wallSliding)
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

    void UpdateSounds()
    {

        RaycastHit2D ray;
        // Probes the surface: 2 units toward the wall while sliding, otherwise 5 units down from
        // the collider's bottom.
        if (wallSliding)
        {
            footTransform = transform.position;
            ray = Physics2D.Raycast(footTransform, Vector2.right * wallDirX, 2, controller.collisionMask);
        }
        else
        {
            footTransform = new Vector2(transform.position.x, controller.collider.bounds.min.y);
            ray = Physics2D.Raycast(footTransform, Vector2.down, 5, controller.collisionMask);
        }

        if (ray)
        {
            // The first matching tag sets its Wwise switch on this object; if nothing matches, the
            // last switch set stays.
            for (int i = 0; i < surfaceTags.Length; i++)
            {
                if (ray.collider.gameObject.tag == surfaceTags[i])
                {
                    surfaceSwitches[i].SetValue(gameObject);
                    break;
                }
            }
        }

        // The land sound plays once for each stretch of ground contact.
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
    }



    /// <summary>
    /// Called from PlayerAnimationManager.SquirrelFootsteps.
    /// </summary>
    public void PlayFootstepSound()
    {
        footSteps.Post(gameObject);
    }

    /// <summary>
    /// Fetches the same components Start does, for callers that need them before Start has run.
    /// </summary>
    public override void SetController()
    {
        controller = GetComponent<Controller2D>();
        player = GetComponent<PlayerManager>();
    }

    /// <summary>
    /// Draws the fallback search circle and the aimed box in nutHolder's space, matching the
    /// regions CheckForEnemy searches.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, throwRange);
        Gizmos.matrix = Matrix4x4.TRS(nutHolder.position, nutHolder.rotation, nutHolder.localScale);
        Gizmos.DrawWireCube(Vector3.zero, nutSize);
    }

}
