/*
 * Drives a player character in fish form. Each frame Update reads raw axis input, tests a circle
 * around the root against the water layers, and then runs either Swimming (input-steered heading,
 * decaying thrust, and a dash with a timed damage box) or InAir (a carried-over dash along the
 * graphic's up axis, then gravity). Both branches write the shared velocity field, which Update
 * then passes to Controller2D.Move. LateUpdate feeds the animator and turns fishTurn, using timers
 * so the facing does not flip back and forth. AnimalTransition prepares the collider and facing on
 * entry, and OnExitAnimal hands the velocity back to PlayerManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class Fish : Animal
{
    [Header("Swim")]
    public GameObject playerGraphic;
    private PlayerManager player;
    Vector2 directionalInput;
    /// <summary>
    /// Speed in units per second, rebuilt or adjusted by the active branch and multiplied by
    /// deltaTime only at Move.
    /// </summary>
    Vector2 velocity;
    public bool useGravity;
    [Header("Swim")]
    public float checkWaterRadius;
    public LayerMask whatIsWater;
    public float swimRotationSpeed;
    public float swimGravity;
    public float swimForceValue;
    /// <summary>
    /// Current thrust. Swimming decays it, a dash or InAir restores it to swimForceValue, and InAir
    /// adds it to dashForce while the carried-over dash lasts.
    /// </summary>
    float swimForce;
    [Range(0,1)]
    public float swimForceTime;
    public float forceWhenGravity;
    bool swimming;
    /// <summary>
    /// One-frame request; only InAir acts on it, and Update clears it after either branch.
    /// </summary>
    bool switchToPlayer;
    public float swimCoolDownValue;
    /// <summary>
    /// Runs down on every swim frame; a dash is allowed once it is below zero.
    /// </summary>
    float swimCoolDown;
    [Header("InAir")]
    public float dashTimeValue;
    public float dashForce;
    /// <summary>
    /// Refilled on every water frame, so after leaving water InAir keeps pushing along the
    /// graphic's up axis for dashTimeValue seconds before gravity takes over.
    /// </summary>
    float dashTimer;
    public float gravity;
    public float fallRotationSpeed;
    /// <summary>
    /// One-frame dash request from the press of JoystickButton0; cleared after either branch, so a
    /// press in the air is dropped.
    /// </summary>
    bool resetForce;
    Controller2D controller;
    [Header("Animation")]
    public Transform fishTurn;
    public Transform fishTurnInput;
    public float animationTurnAngleUp;
    public float animationTurnAngleDown;
    /// <summary>
    /// Threshold on the dot of world right with the graphic's up; readings between -flipCone and
    /// flipCone leave both turn timers untouched.
    /// </summary>
    public float flipCone;
    bool right;
    public float turnSpeed;
    public float turnTimerValue;
    /// <summary>
    /// A side flip needs the graphic's up to point that way for turnTimerValue seconds in a row;
    /// leaning the other way refills this timer.
    /// </summary>
    float turnTimerRight;
    float turnTimerLeft;
    [Header("Audio")]
    public AK.Wwise.Event startSwimming;
    public AK.Wwise.Event stopSwimming;
    /// <summary>
    /// Tracks whether startSwimming was posted, so start and stop events go out once per water
    /// entry or exit, not every frame.
    /// </summary>
    bool audioSwimming;
    public AK.Wwise.Event swimDash;
    public AK.Wwise.RTPC swimSpeedStrength;
    [Header("Attack")]
    public Vector2 attackSize;
    public float damageTimerValue;
    float damageTimer;
    public float invincibleTimerValue;
    float invincibleTimer;
    public LayerMask enemyMask;
    public float damageAmount;
    public float knockBackAmount;
    /// <summary>
    /// Targets already damaged during the current dash; cleared when a dash starts, so each target
    /// is hit at most once per dash.
    /// </summary>
    List<IDamage> hitEnemys = new List<IDamage>();
    [Header("SetCollisions")]
    public float checkCollisionRange;

    public override KindOfAnimalType KindOfAnimal
    {
        get
        {
            return KindOfAnimalType.Fish;
        }
    }
    private void Start()
    {
        controller = GetComponent<Controller2D>();
        player = GetComponent<PlayerManager>();
    }
    void Update()
    {
        //If dead
        if (player.dead)
        {
            // velocityXSmoothing is a fresh zero on every call, so each frame's SmoothDamp starts
            // from rest instead of carrying its smoothing state forward.
            float targetVelocityX = 0;
            float smoothTime = 0.2f;
            float velocityXSmoothing = 0f;
            velocity.x = Mathf.SmoothDamp(velocity.x,targetVelocityX,ref velocityXSmoothing, smoothTime);
            // In water this sets rather than accumulates, so a dead fish sinks at a fixed slow
            // rate; in the air it falls under gravity.
            if (Physics2D.OverlapCircle(transform.position, checkWaterRadius, whatIsWater))
            {
                velocity.y = -gravity * Time.deltaTime;
            }
            else
            {
                velocity.y -= gravity * Time.deltaTime;
            }
            controller.Move(velocity * Time.deltaTime, directionalInput);
            Vector2 newDirection = playerGraphic.transform.right;
            // Subtracting 90° gives a rotation whose local up points along newDirection; the same
            // Atan2 pattern is used throughout.
            Quaternion rotation = Quaternion.AngleAxis(Mathf.Atan2(newDirection.y, newDirection.x) * Mathf.Rad2Deg - 90f, Vector3.forward);
            fishTurn.transform.rotation = Quaternion.Slerp(fishTurn.transform.rotation, rotation, Time.deltaTime * 7f);
            newDirection = transform.up;
            rotation = Quaternion.AngleAxis(Mathf.Atan2(newDirection.y, newDirection.x) * Mathf.Rad2Deg - 90f, Vector3.forward);
            // Eases the graphic toward the root's up, straightening the corpse, and stops the swim
            // cycle below.
            playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, rotation, Time.deltaTime * 3f);
            player.playerAnimator.SetFloat("Swim_Speed_Multiplier", 0f);
            return;
        }
        directionalInput = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));

        // A ground contact also sets the request, but in water it is cleared this frame without
        // effect, so switching back only happens from the air.
        if(controller.collisions.below || Input.GetKeyDown(KeyCode.JoystickButton1))
        {
            switchToPlayer = true;
        }
        if (Input.GetKeyDown(KeyCode.JoystickButton0))
        {
            resetForce = true;
        }

        if(Physics2D.OverlapCircle(transform.position, checkWaterRadius, whatIsWater))
        {
            // Keeping the timer full while in water is what gives the launch when the fish jumps
            // out.
            dashTimer = dashTimeValue;
            Swimming();
            switchToPlayer = false;
            resetForce = false;
            if (!audioSwimming)
            {
                startSwimming.Post(gameObject);
                audioSwimming = true;
            }
        }
        else
        {
            InAir();
            switchToPlayer = false;
            resetForce = false;
            if (audioSwimming)
            {
                stopSwimming.Post(gameObject);
                audioSwimming = false;
            }
        }

        

        // Move receives this frame's displacement (velocity × deltaTime) and the raw input.
        controller.Move(velocity * Time.deltaTime, directionalInput);
    }

    private void LateUpdate()
    {
        UpdateAnimations();
    }
    /// <summary>
    /// Order matters: a pending switch returns before any motion change, then a running dash
    /// overrides gravity, and only after that does gravity accumulate.
    /// </summary>
    void InAir()
    {
        if (switchToPlayer)
        {
            player.SwitchToPlayer();
            return;
        }

        if (dashTimer > 0)
        {
            // Velocity is replaced, not added to. Example: swimForce 6 and dashForce 4 give 10
            // units/s along the graphic's up. swimForce itself stays frozen during the dash.
            velocity = playerGraphic.transform.up * (swimForce + dashForce);
            dashTimer -= Time.deltaTime;
            return;
        }

        // Restores full thrust so the next water entry starts strong and the animation multiplier
        // reads 1 in the air.
        swimForce = swimForceValue;

        // The nose is turned downward only while falling; on the way up the heading is left alone.
        if(velocity.y < 0){
            Vector2 newDirection = Vector2.down;
            Quaternion newRotation = Quaternion.AngleAxis(Mathf.Atan2(newDirection.y, newDirection.x) * Mathf.Rad2Deg - 90f, Vector3.forward);
            playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, newRotation, Time.deltaTime * fallRotationSpeed);
        }

        velocity.y -= gravity * Time.deltaTime;
    }

    /// <summary>
    /// Called on every swim frame but works only while damageTimer is positive; since it runs only
    /// from Swimming, the window pauses while out of water.
    /// </summary>
    private void DoDamage()
    {
        if (damageTimer <= 0)
        {
            return;
        }
        damageTimer -= Time.deltaTime;

        Collider2D[] colliders;
        // The box is centred on the graphic, sized attackSize, and angled by the graphic's local z
        // rotation in degrees.
        colliders = Physics2D.OverlapBoxAll(playerGraphic.transform.position,attackSize, playerGraphic.transform.localEulerAngles.z,enemyMask);
        foreach (Collider2D enemy in colliders)
        {
            IDamage damage = enemy.GetComponent<IDamage>();
            if(damage != null && !hitEnemys.Contains(damage))
            {
                // Knockback points from the fish root to the enemy, normalized and then scaled by
                // knockBackAmount; colliders without IDamage are skipped.
                Vector2 knockBackDirection = (enemy.transform.position - transform.position).normalized;
                damage.GetDamage(damageAmount, knockBackDirection * knockBackAmount);
                hitEnemys.Add(damage);
            }
        }
        
    }
    void Swimming()
    {
        // Input below 0.1 magnitude keeps the current heading; otherwise the graphic eases toward
        // the stick direction at swimRotationSpeed.
        if (directionalInput.magnitude > 0.1f)
        {
            Vector2 newDirection = directionalInput;
            Quaternion newRotation = Quaternion.AngleAxis(Mathf.Atan2(newDirection.y, newDirection.x) * Mathf.Rad2Deg - 90f, Vector3.forward);
            playerGraphic.transform.rotation = Quaternion.Slerp(playerGraphic.transform.rotation, newRotation, Time.deltaTime * swimRotationSpeed);
        }

        swimCoolDown -= Time.deltaTime;
        // A dash needs a fresh press and an expired cooldown. It restores thrust, opens the damage
        // window, clears the hit list and makes the player invincible through PlayerManager.
        if (resetForce && swimCoolDown < 0)
        {
            swimForce = swimForceValue;
            swimCoolDown = swimCoolDownValue;
            swimDash.Post(gameObject);

            damageTimer = damageTimerValue;
            hitEnemys.Clear();
            player.invincible = true;
            player.invincibleTimer = invincibleTimerValue;
            
        }

        DoDamage();
        
        // Lerp(a, 0, t) is a × (1 − t), so thrust shrinks in proportion to itself. Example:
        // swimForce 10, swimForceTime 0.5, deltaTime 0.02 gives 10 − 10×0.5×0.02 = 9.9.
        swimForce -= Mathf.Lerp(swimForce, 0, swimForceTime) * Time.deltaTime;
        // Rebuilt from heading and thrust every frame, which discards any falling speed carried in
        // from the air.
        velocity = playerGraphic.transform.up * swimForce;
        swimSpeedStrength.SetValue(gameObject, swimForce);

        // swimGravity is taken off this frame's freshly built velocity without deltaTime, so it
        // acts as a steady downward drift rather than an accumulating fall. Example: 2 up minus 1
        // gives 1 up. useGravity forces it on.
        if (swimForce < forceWhenGravity || useGravity)
        {
            velocity.y -= swimGravity;
        }
    }

    public override void AnimalTransition()
    {
        SetCollision();

        directionalInput = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        // With no input Atan2(0,0) is 0, so the graphic's up starts out pointing right.
        float angle = Mathf.Atan2(directionalInput.y, directionalInput.x) * Mathf.Rad2Deg;
        playerGraphic.transform.rotation = Quaternion.Euler(0, 0, angle-90f);

        dashTimer = dashTimeValue;
        swimForce = swimForceValue;

        // Hides every graphic, then shows only the entry at index 3.
        foreach (GameObject graphic in player.playerGraphics)
        {
            graphic.SetActive(false);
        }
        player.playerGraphics[3].SetActive(true);
        playerGraphic.transform.localScale = new Vector3(Mathf.Abs(playerGraphic.transform.localScale.x) * -1, playerGraphic.transform.localScale.y);

        // Zeroed timers let the first UpdateAnimations frame that leans past flipCone flip at
        // once.
        turnTimerLeft = 0;
        turnTimerRight = 0;


        // Uses the same scale pairs and right flag as the flip branches in UpdateAnimations.
        if(player.lookDirection > 0)
        {
            fishTurn.rotation = Quaternion.Euler(0, 0, angle - 180f);
            playerGraphic.transform.localScale = new Vector3(-1, playerGraphic.transform.localScale.y, playerGraphic.transform.localScale.z);
            fishTurn.localScale = new Vector3(1, fishTurn.localScale.y, fishTurn.localScale.z);
            right = false;
            print("left");
        }
        else
        {
            fishTurn.rotation = Quaternion.Euler(0, 0, angle - 180f);
            playerGraphic.transform.localScale = new Vector3(1, playerGraphic.transform.localScale.y, playerGraphic.transform.localScale.z);
            fishTurn.localScale = new Vector3(-1, fishTurn.localScale.y, fishTurn.localScale.z);
            right = true;
            print("right");
        }
        player.playerAnimator.SetTrigger("Fish");
        
        

    }

    public void SetCollision()
    {
        // Four horizontal rays start on the collider's vertical centre line, 0.05 inside its top
        // and bottom edges, and reach checkCollisionRange against the controller's mask. If all
        // are clear, the collider shrinks to 0.7 × 0.7 and is centred; otherwise a retry loop
        // starts.
        bool hitLeft = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        bool hitRight = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);
        bool hitLeftB = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        bool hitRightB = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);

        if (!hitLeft && !hitRight && !hitLeftB && !hitRightB)
        {

            controller.collider.size = new Vector2(0.7f, 0.7f);
            controller.collider.offset = new Vector2(0, 0);
            // Must follow the size change so the controller's ray spacing matches the new bounds.
            controller.CalculateRaySpacing();

            return;
        }

        StartCoroutine(SetColissionLoop());
    }

    public IEnumerator SetColissionLoop()
    {
        // Same four probes as SetCollision, measured again from the current bounds on each retry.
        bool hitLeft = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        bool hitRight = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.max.y - 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);
        bool hitLeftB = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.left, checkCollisionRange, controller.collisionMask);
        bool hitRightB = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x, controller.collider.bounds.min.y + 0.05f), Vector2.right, checkCollisionRange, controller.collisionMask);

        if (!hitLeft && !hitRight && !hitLeftB && !hitRightB)
        {

            controller.collider.size = new Vector2(0.7f, 0.7f);
            controller.collider.offset = new Vector2(0, 0);
            controller.CalculateRaySpacing();

            yield break;
        }

        // Checks again every half second until there is room or the form is left; each retry
        // starts a new coroutine.
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(SetColissionLoop());
    }

    public override void OnExitAnimal()
    {
        // The next form reads this velocity to carry momentum over.
        player.lastAnimalVelocity = velocity;
        playerGraphic.transform.localScale = new Vector3(1, playerGraphic.transform.localScale.y, playerGraphic.transform.localScale.z);
    }

    void UpdateAnimations()
    {
        // Ratio of current to full thrust: 1 right after a dash or in the air, then falling as
        // thrust decays.
        player.playerAnimator.SetFloat("Swim_Speed_Multiplier", swimForce / swimForceValue);
        // Compared against a fixed 8 in raw thrust units, independent of swimForceValue.
        if(swimForce > 8) player.playerAnimator.SetBool("Mouth_Open", true);
        else player.playerAnimator.SetBool("Mouth_Open", false);

        // The dot equals the cosine of the graphic's up against world right. Example: flipCone 0.2
        // and up at 120° give −0.5, which is below −0.2, so the left timer runs.
        if (Vector2.Dot(Vector2.right, playerGraphic.transform.up) < -flipCone)
        {
            turnTimerLeft -= Time.deltaTime;
            if(turnTimerLeft < 0)
            {
                playerGraphic.transform.localScale = new Vector3(-1, playerGraphic.transform.localScale.y, playerGraphic.transform.localScale.z);
                fishTurn.localScale = new Vector3(1, fishTurn.localScale.y, fishTurn.localScale.z);
                right = false;
                float angle = Mathf.Atan2(playerGraphic.transform.up.y, playerGraphic.transform.up.x) * Mathf.Rad2Deg;
                // Snaps fishTurn to the graphic's up angle minus 180°, the offset
                // LerpTowardsVector uses below, so the easing starts aligned after a flip.
                fishTurn.rotation = Quaternion.Euler(0, 0, angle - 180);
            }
            turnTimerRight = turnTimerValue;
        }
        else if(Vector2.Dot(Vector2.right, playerGraphic.transform.up) > flipCone)
        {
            turnTimerRight -= Time.deltaTime;
            if (turnTimerRight < 0)
            {
                playerGraphic.transform.localScale = new Vector3(1, playerGraphic.transform.localScale.y, playerGraphic.transform.localScale.z);
                fishTurn.localScale = new Vector3(-1, fishTurn.localScale.y, fishTurn.localScale.z);
                right = true;
                float angle = Mathf.Atan2(playerGraphic.transform.up.y, playerGraphic.transform.up.x) * Mathf.Rad2Deg;
                fishTurn.rotation = Quaternion.Euler(0, 0, angle - 180);
            }
            turnTimerLeft = turnTimerValue;
        }

        // Uses a 0.2 dead zone, wider than the 0.1 used by Swimming.
        if(directionalInput.magnitude > 0.2f)
        {
            float angle = Mathf.Atan2(directionalInput.y, directionalInput.x) * Mathf.Rad2Deg;
            // fishTurnInput serves only to read the input angle back through localEulerAngles,
            // which Unity reports in 0–360. With no parent rotation, input pointing right gives
            // 180 and input pointing left gives 0.
            fishTurnInput.rotation = Quaternion.Euler(0, 0, angle - 180f);
            if(right)
            {
                // Facing right, the allowed window runs from 180 − animationTurnAngleUp to 180 +
                // animationTurnAngleDown. Example: up 30, down 45, input at 20° reads 200, which
                // falls inside, so fishTurn follows the input.
                if((fishTurnInput.localEulerAngles.z < 180f + animationTurnAngleDown && fishTurnInput.localEulerAngles.z > 180f - animationTurnAngleUp)
                    || (fishTurnInput.localEulerAngles.z > 180f - animationTurnAngleUp && fishTurnInput.localEulerAngles.z < 180f + animationTurnAngleDown))
                {
                    fishTurn.rotation = LerpTowardsVector(directionalInput, 7f, 180f);
                    return;
                }
                else if (fishTurnInput.localEulerAngles.z < 180f)
                {
                    fishTurn.rotation = LerpTowardsVector(RotateVector(playerGraphic.transform.up, animationTurnAngleDown), 7f, 180f);
                    return;
                }
                else
                {
                    fishTurn.rotation = LerpTowardsVector(RotateVector(playerGraphic.transform.up, -animationTurnAngleUp), 7f, 180f);
                    return;
                }
            }
            else
            {
                // Facing left, the window wraps through 0/360: readings below
                // animationTurnAngleDown or above 360 − animationTurnAngleUp count as inside.
                if (fishTurnInput.localEulerAngles.z < animationTurnAngleDown || fishTurnInput.localEulerAngles.z > (360f - animationTurnAngleUp))
                {
                    fishTurn.rotation = LerpTowardsVector(directionalInput, 7f, 180f);
                    return;
                }
                else if (fishTurnInput.localEulerAngles.z < 180f)
                {
                    fishTurn.rotation = LerpTowardsVector(RotateVector(playerGraphic.transform.up, animationTurnAngleDown), 7f, 180f);
                    return;
                }
                else
                {
                    fishTurn.rotation = LerpTowardsVector(RotateVector(playerGraphic.transform.up, -animationTurnAngleUp), 7f, 180f);
                    return;
                }

            }
                
            
        }
        else
        {
            // With no input, fishTurn eases back to the graphic's up at a slower rate of 5.
            fishTurn.rotation = LerpTowardsVector(playerGraphic.transform.up, 5f, 180f);
        }

        
    }

    /// <summary>
    /// Counter-clockwise rotation by degrees using the standard 2D matrix. Example: (1,0) rotated
    /// by 90 gives approximately (0,1).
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

    /// <summary>
    /// Repeats Start's lookups; AnimalTransition, SetCollision and OnExitAnimal dereference
    /// controller and player, so one of the two must have run first.
    /// </summary>
    public override void SetController()
    {
        controller = GetComponent<Controller2D>();
        player = GetComponent<PlayerManager>();
    }

    /// <summary>
    /// Targets a rotation at the vector's angle minus angleOffset and moves only part of the way
    /// there from fishTurn's current rotation. The fraction is deltaTime × lerpSpeed, so it reaches
    /// the target in one call only when that product is at least 1.
    /// </summary>
    Quaternion LerpTowardsVector(Vector2 targetVector, float lerpSpeed, float angleOffset)
    {
        Vector2 newDirection = targetVector;
        Quaternion newRotation = Quaternion.AngleAxis(Mathf.Atan2(newDirection.y, newDirection.x) * Mathf.Rad2Deg - angleOffset, Vector3.forward);
        return Quaternion.Slerp(fishTurn.transform.rotation, newRotation, Time.deltaTime * lerpSpeed);
    }

    void OnDrawGizmos()
    {
        
        Gizmos.color = Color.green;
        // The green rays show the graphic's up and the up ± animationTurnAngleUp range; the red
        // ray shows the raw input.
        Gizmos.DrawRay(fishTurn.position, RotateVector(playerGraphic.transform.up, animationTurnAngleUp));
        Gizmos.DrawRay(fishTurn.position, RotateVector(playerGraphic.transform.up, -animationTurnAngleUp));
        Gizmos.DrawRay(fishTurn.position, playerGraphic.transform.up);

        Gizmos.color = Color.red;
        Gizmos.DrawRay(fishTurn.position, directionalInput);

        
        Gizmos.color = new Color(255, 0, 0, 0.5f);
        // Draws the attack box in the graphic's own space at attackSize, near the area DoDamage
        // scans.
        Gizmos.matrix = Matrix4x4.TRS(playerGraphic.transform.position, playerGraphic.transform.rotation, playerGraphic.transform.localScale);
        Gizmos.DrawCube(Vector3.zero, attackSize);
    }
}
