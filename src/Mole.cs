/*
 * Mole form of the player: each live frame it checks for diggable ground around its body and picks
 * one of two modes. Underground, it moves along the graphic's up direction at dig speed, with a
 * timed dash that damages enemies and grants invincibility. In the air, it falls under gravity,
 * can air-dash toward diggable ground found by a raycast, and hands control back to the player
 * form through SwitchToPlayer. Both modes write the shared velocity field, which Update then
 * passes to Controller2D.Move. AnimalTransition prepares collider, mask and graphics on entry, and
 * OnExitAnimal restores the player mask and passes velocity on.
 */
using System.Collections;
using System.Collections.Generic;
using RTNG;
using UnityEngine;

[RequireComponent(typeof(Controller2D))]
public class Mole : Animal
{
    [Header("Player")] public GameObject playerGraphic;
    /// <summary>
    /// Fetched in Start and again in SetController; supplies the dead flag, animator,
    /// invincibility, graphics list and the switch back to player form.
    /// </summary>
    PlayerManager player;

    [Header("Movement")] public float digSpeed;
    public float digRotationSpeed;
    public float airMoveAmount;
    public float rotationSpeed;
    /// <summary>
    /// Copy of rotationSpeed taken in Start.
    /// </summary>
    float normalRotationSpeed;
    public float minRotationSpeed;
    public float maxRotationSpeed;
    public float rotationSpeedmultiplier;
    public float gravity;
    public float airSpeed;
    /// <summary>
    /// Units per second; scaled by Time.deltaTime before Move, eased toward zero while dead, and
    /// handed to the player in OnExitAnimal.
    /// </summary>
    Vector2 velocity;

    [Header("DigDash")] public float dashForce;
    public float dashTimeValue;
    /// <summary>
    /// Seconds left of the dig dash. It is reset to dashTimeValue on every airborne frame, so
    /// entering diggable ground always begins with a dash already running.
    /// </summary>
    float dashTime;
    public float dashCooldownValue;
    /// <summary>
    /// Set when a dash starts, counted down only on non-dash dig frames, and zeroed while airborne.
    /// </summary>
    float dashCooldown;
    bool dashing;
    public float digDashRotationSpeed;

    [Header("AirDash")] public float airDashForce;
    public float airDashTimeValue;
    public GameObject airDirectionGizmo;
    float airDashTime;

    [Header("CheckDigAble")] public float checkDigLength;
    public Transform checkDigPos;
    public float checkDigRadius;
    public LayerMask whatIsDigAble;
    public LayerMask moleCollisionMask;
    public LayerMask playerCollisionMask;
    public LayerMask whatIsWater;

    Controller2D controller;
    Vector2 directionalInput;
    Animator test;

    public Transform moleTurn;

    public string[] digTypeTag;
    /// <summary>
    /// Tag of the last matched ground type; the sound switch only changes when a new tag differs
    /// from it.
    /// </summary>
    public string currentDigType;
    /// <summary>
    /// Indexed in step with digTypeTag, so both arrays need the same order and at least the same
    /// length.
    /// </summary>
    public AK.Wwise.Switch[] digTypeSwitches;
    public AK.Wwise.Event startDigging;
    public AK.Wwise.Event stopDigging;
    /// <summary>
    /// True between a startDigging post and its matching stopDigging post.
    /// </summary>
    bool digging = false;
    public AK.Wwise.Event dash;
    /// <summary>
    /// Becomes true once a dig dash has ended underground; if the mole then leaves the ground,
    /// InAir doubles velocity and switches back to the player.
    /// </summary>
    bool notDashing = false;

    [Header("Attack")] public Vector2 attackSize;
    public float invincibleTimerValue;
    float invincibleTimer;
    public LayerMask enemyMask;
    public float damageAmount;
    public float knockBackAmount;
    /// <summary>
    /// Cleared when a dash starts, so each enemy takes damage at most once per dash.
    /// </summary>
    List<IDamage> hitEnemys = new List<IDamage>();

    [Header("SetCollisions")] public float checkCollisionRange;
    public float animationTurnAngleUp;
    public float animationTurnAngleDown;
    public Transform moleTurnInput;

    void Start()
    {
        controller = GetComponent<Controller2D>();
        player = GetComponent<PlayerManager>();
        test = Camera.main.GetComponent<Animator>();
        normalRotationSpeed = rotationSpeed;

        invincibleTimer = invincibleTimerValue;
    }

    private void Update()
    {
        if (player.dead)
        {
            float xSmoothVelocity = 0;
            float ySmoothVelocity = 0;

            velocity.x = Mathf.SmoothDamp(velocity.x, 0, ref xSmoothVelocity, .2f);
            velocity.y = Mathf.SmoothDamp(velocity.y, 0, ref ySmoothVelocity, .2f);
            controller.Move(velocity * Time.deltaTime, directionalInput);

            // Turns moleTurn toward the graphic's up: for up = (1,0), Atan2 gives 0, minus 90
            // gives -90, and that rotation makes local up point along +x.
            Vector2 directionalUpInput = playerGraphic.transform.up;

            float rot_z =
                Mathf.Atan2(directionalUpInput.y, directionalUpInput.x) * Mathf.Rad2Deg -
                90f;
            Quaternion toRotation = Quaternion.AngleAxis(rot_z, Vector3.forward);
            moleTurn.transform.rotation =
                Quaternion.Slerp(moleTurn.transform.rotation, toRotation, Time.deltaTime * 7);
        }
        else
        {
            directionalInput = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));

            // Being inside diggable ground is decided only by this circle overlap at the body's
            // position.
            Collider2D digAble = Physics2D.OverlapCircle(transform.position, checkDigRadius, whatIsDigAble);

            if (digAble)
            {
                player.playerAnimator.SetBool("IsAirborn", false);

                // Takes the first tag that matches and differs from currentDigType, restarting the
                // dig sound under the new switch.
                for (int i = 0; i < digTypeTag.Length; i++)
                {
                    if (digAble.gameObject.tag == digTypeTag[i] && digAble.gameObject.tag != currentDigType)
                    {
                        stopDigging.Post(gameObject);
                        digTypeSwitches[i].SetValue(gameObject);
                        currentDigType = digTypeTag[i];
                        startDigging.Post(gameObject);
                        break;
                    }
                }

                Digging();

                // Overwritten with the current speed on every dig frame, so horizontal air
                // steering in InAir scales with the speed the mole had on leaving the ground.
                airMoveAmount = velocity.magnitude;

                // On the first underground frame, the dig sound starts, and so does the dash
                // sound, because dashTime was refilled while airborne.
                if (!digging)
                {
                    startDigging.Post(gameObject);
                    digging = true;
                    if (dashTime > 0)
                    {
                        dash.Post(gameObject);
                    }
                }
            }
            else
            {
                player.playerAnimator.SetBool("IsAirborn", true);

                // Refilling dashTime and clearing the cooldown here means the next entry into the
                // ground dashes immediately.
                dashTime = dashTimeValue;
                dashCooldown = 0;
                InAir();
                if (digging)
                {
                    stopDigging.Post(gameObject);
                    digging = false;
                }
            }

            // Called after the active mode has chosen velocity, so this frame's choice is applied
            // this frame.
            controller.Move(velocity * Time.deltaTime, directionalInput);

            UpdateAnimations();
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, checkDigRadius);

        Gizmos.color = Color.blue;
        RaycastHit2D digOffset =
            Physics2D.Raycast(checkDigPos.position, directionalInput.normalized, checkDigLength, whatIsDigAble);
        Gizmos.DrawRay(checkDigPos.position, directionalInput.normalized.normalized * checkDigLength);
        Gizmos.DrawSphere(digOffset.point, 0.2f);

        Gizmos.color = Color.green;
        Gizmos.DrawRay(moleTurn.position, RotateVector(playerGraphic.transform.up, animationTurnAngleUp));
        Gizmos.DrawRay(moleTurn.position, RotateVector(playerGraphic.transform.up, -animationTurnAngleUp));

        Gizmos.color = new Color(255, 0, 0, 0.5f);
        // Draws the attack box in the graphic's rotated and scaled space, so it lines up with the
        // box DoDamage tests.
        Gizmos.matrix = Matrix4x4.TRS(playerGraphic.transform.position,
            playerGraphic.transform.rotation,
            playerGraphic.transform.localScale);
        Gizmos.DrawCube(Vector3.zero, attackSize);
    }

    void DoDamage()
    {
        // Uses the graphic's local z rotation as the box angle.
        Collider2D[] hit = Physics2D.OverlapBoxAll(playerGraphic.transform.position, attackSize,
            playerGraphic.transform.localEulerAngles.z, enemyMask);

        foreach (var enemy in hit)
        {
            IDamage damageble = enemy.GetComponent<IDamage>();
            if (damageble != null && !hitEnemys.Contains(damageble))
            {
                // Knockback points from the mole to the enemy; normalized returns a zero vector
                // when both positions coincide.
                Vector2 force = ((Vector2) (enemy.transform.position - transform.position)).normalized;
                damageble.GetDamage(damageAmount, force * knockBackAmount);
                hitEnemys.Add(damageble);
            }
        }
    }
    
    /// <summary>
    /// Underground movement: starts or continues a dash, otherwise steers toward the input and
    /// moves forward at dig speed. It disables animal switching and hides the air aim marker.
    /// </summary>
    void Digging()
    {
        player.canChangeAnimal = false;

        velocity.y = 0;
        airDirectionGizmo.SetActive(false);

        // A press only starts a dash once the cooldown has run out.
        if (Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Space))
            if (dashCooldown <= 0)
            {
                dashTime = dashTimeValue;
                dashCooldown = dashCooldownValue;
                dash.Post(gameObject);
                player.playerAnimator.SetTrigger("Dash");
                hitEnemys.Clear();
            }

        if (dashTime > 0)
        {
            DoDamage();

            // The factor of 100 scales the inspector value: for example, dashForce 0.1 gives 10
            // units per second along the graphic's up.
            velocity = playerGraphic.transform.up * dashForce * 100;
            dashTime -= Time.deltaTime;
            airDashTime = airDashTimeValue;
            notDashing = false;

            // Invincibility is refreshed on every dash frame, so it lasts at least as long as the
            // dash.
            player.invincibleTimer = invincibleTimerValue;
            player.invincible = true;

            if (directionalInput.magnitude > 0.1)
            {
                Vector2 directionalUpInput = directionalInput;

                float rot_z =
                    Mathf.Atan2(directionalUpInput.y, directionalUpInput.x) * Mathf.Rad2Deg -
                    90f;
                Quaternion toRotation = Quaternion.AngleAxis(rot_z, Vector3.forward);
                playerGraphic.transform.rotation =
                    Quaternion.Slerp(playerGraphic.transform.rotation, toRotation, Time.deltaTime * digDashRotationSpeed);
            }

            // Returning here skips normal steering and dig speed while dashing.
            return;
        }
        else
        {
            dashCooldown -= Time.deltaTime;
            notDashing = true;
        }

        if (directionalInput.magnitude > 0.1)
        {
            Vector2 directionalUpInput = directionalInput;

            float rot_z =
                Mathf.Atan2(directionalUpInput.y, directionalUpInput.x) * Mathf.Rad2Deg -
                90f;
            Quaternion toRotation = Quaternion.AngleAxis(rot_z, Vector3.forward);
            playerGraphic.transform.rotation =
                Quaternion.Slerp(playerGraphic.transform.rotation, toRotation, Time.deltaTime * digRotationSpeed);
        }

        // Underground there is no gravity; the mole always moves forward along its facing.
        velocity = playerGraphic.transform.up * digSpeed * 100;
    }

    /// <summary>
    /// Airborne movement, checked in order: leave after a finished dash, leave on landing, button
    /// or water, ceiling hit, air-dash aiming, an active air dash, then gravity and steering.
    /// </summary>
    void InAir()
    {
        player.canChangeAnimal = true;

        if (notDashing)
        {
            velocity *= 2;
            player.SwitchToPlayer();
            return;
        }

        // && binds tighter than ||: the mole leaves on floor contact below a 60 degree slope, on
        // JoystickButton1, or when overlapping water.
        if (controller.collisions.below && controller.collisions.slopeAngle < 60 ||
            Input.GetKeyDown(KeyCode.JoystickButton1) || Physics2D.OverlapCircle(transform.position, 0.2f, whatIsWater))
        {
            player.SwitchToPlayer();
            return;
        }

        // Hitting a ceiling stops upward motion and cancels any air dash.
        if (controller.collisions.above)
        {
            velocity.y = 0;
            airDashTime = 0;
        }

        // Aims along the raw input; with no input, the direction is a zero vector.
        RaycastHit2D airDirection =
            Physics2D.Raycast(checkDigPos.position, directionalInput.normalized, checkDigLength, whatIsDigAble);

        if (airDirection)
        {
            float angle = Mathf.Atan2(directionalInput.y, directionalInput.x) * Mathf.Rad2Deg;
            airDirectionGizmo.SetActive(true);
            airDirectionGizmo.transform.position = airDirection.point;
            airDirectionGizmo.transform.rotation = Quaternion.Euler(0, 0, angle - 90);

            if (Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Space))
            {
                // The graphic is pointed straight along the input, so the dash in the block below
                // follows the aim.
                playerGraphic.transform.rotation = Quaternion.Euler(0, 0, angle - 90);
                airDashTime = airDashTimeValue;
                velocity.y = 0;
                player.playerAnimator.SetTrigger("Dash");
            }
        }
        else
        {
            airDirectionGizmo.SetActive(false);
        }

        if (airDashTime > 0)
        {
            // Replaces velocity entirely for the dash duration, so gravity and steering are
            // skipped.
            velocity = playerGraphic.transform.up * airDashForce * 100;
            airDashTime -= Time.deltaTime;
            return;
        }


        velocity.y -= gravity * Time.deltaTime;

        // Steering only applies while falling and only when there is some horizontal speed.
        // Opposite input slows the mole to zero but cannot reverse it: for example, velocity.x 3
        // with airMoveAmount 10 and a 0.02 s frame becomes 2.8 under left input.
        if (velocity.y < 0)
        {
            if (velocity.x > 0)
            {
                if (directionalInput.x > 0.2f)
                {
                    velocity.x += airMoveAmount * Time.deltaTime;
                }
                else if (directionalInput.x < -0.2f)
                {
                    velocity.x -= airMoveAmount * Time.deltaTime;

                    if (velocity.x < 0)
                        velocity.x = 0;
                }
            }
            else if (velocity.x < 0)
            {
                if (directionalInput.x > 0.2f)
                {
                    velocity.x += airMoveAmount * Time.deltaTime;

                    if (velocity.x > 0)
                        velocity.x = 0;
                }
                else if (directionalInput.x < -0.2f)
                {
                    velocity.x -= airMoveAmount * Time.deltaTime;
                }
            }


            // Atan2 of down is -90; minus 90 gives -180, which turns the graphic to point down.
            Vector2 directionalUpInput = Vector2.down;

            float rot_z =
                Mathf.Atan2(directionalUpInput.y, directionalUpInput.x) * Mathf.Rad2Deg -
                90f;
            Quaternion toRotation = Quaternion.AngleAxis(rot_z, Vector3.forward);
            playerGraphic.transform.rotation =
                Quaternion.Slerp(playerGraphic.transform.rotation, toRotation, Time.deltaTime * rotationSpeed);
        }
    }

    /// <summary>
    /// Entry into mole form: fits the collider, switches masks, faces the graphic along the input,
    /// starts an air dash and shows the mole graphic.
    /// </summary>
    public override void AnimalTransition()
    {
        SetCollision();
        controller.collisionMask = moleCollisionMask;
        controller.collisions.below = false;
        notDashing = false;
        directionalInput = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        // With no input, Atan2(0,0) is 0, so the graphic is rotated -90 and faces +x.
        float angle = Mathf.Atan2(directionalInput.y, directionalInput.x) * Mathf.Rad2Deg;
        playerGraphic.transform.rotation = Quaternion.Euler(0, 0, angle - 90);
        airDashTime = airDashTimeValue;

        // This loop variable hides the playerGraphic field; it hides every entry of
        // player.playerGraphics before index 2 is shown.
        foreach (var playerGraphic in player.playerGraphics)
        {
            playerGraphic.SetActive(false);
        }

        player.playerGraphics[2].SetActive(true);

        // Makes the x scale positive so the mole graphic is never mirrored.
        playerGraphic.transform.localScale = new Vector3(Mathf.Abs(playerGraphic.transform.localScale.x),
            playerGraphic.transform.localScale.y, playerGraphic.transform.localScale.z);
        player.playerAnimator.SetTrigger("Mole");
        player.playerAnimator.SetTrigger("Dash");
    }

    /// <summary>
    /// Casts four horizontal rays from the collider's centre line, 0.05 inside its top and bottom
    /// edges. The collider shrinks to a centred 0.6 square only when none of them hit; otherwise
    /// the check is retried.
    /// </summary>
    public void SetCollision()
    {
        bool left = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x,
                controller.collider.bounds.max.y - .05f),
            Vector2.left, checkCollisionRange, controller.collisionMask);
        bool right = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x,
                controller.collider.bounds.max.y - .05f),
            Vector2.right, checkCollisionRange, controller.collisionMask);
        bool leftDown = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x,
                controller.collider.bounds.min.y + .05f),
            Vector2.left, checkCollisionRange, controller.collisionMask);
        bool rightDown = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x,
                controller.collider.bounds.min.y + .05f),
            Vector2.right, checkCollisionRange, controller.collisionMask);

        if (!left && !right && !leftDown && !rightDown)
        {
            controller.collider.size = new Vector2(0.6f, 0.6f);
            controller.collider.offset = new Vector2(0, 0);
            controller.CalculateRaySpacing();
        }
        else
        {
            StartCoroutine(SetColissionLoop());
        }
    }

    /// <summary>
    /// Repeats the same four-ray test every half second, each retry starting a new coroutine, until
    /// there is clear space to shrink the collider.
    /// </summary>
    public IEnumerator SetColissionLoop()
    {
        bool left = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x,
                controller.collider.bounds.max.y - .05f),
            Vector2.left, checkCollisionRange, controller.collisionMask);
        bool right = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x,
                controller.collider.bounds.max.y - .05f),
            Vector2.right, checkCollisionRange, controller.collisionMask);
        bool leftDown = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x,
                controller.collider.bounds.min.y + .05f),
            Vector2.left, checkCollisionRange, controller.collisionMask);
        bool rightDown = Physics2D.Raycast(new Vector2(controller.collider.bounds.center.x,
                controller.collider.bounds.min.y + .05f),
            Vector2.right, checkCollisionRange, controller.collisionMask);

        if (!left && !right && !leftDown && !rightDown)
        {
            controller.collider.size = new Vector2(0.6f, 0.6f);
            controller.collider.offset = new Vector2(0, 0);
            controller.CalculateRaySpacing();
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(SetColissionLoop());
        }

        yield return null;
    }

    public override void OnExitAnimal()
    {
        // Restores the player mask and passes the mole's velocity on, so momentum carries into the
        // next form.
        controller.collisionMask = playerCollisionMask;
        player.lastAnimalVelocity = velocity;
    }

    public void UpdateAnimations()
    {
        // The input angle is first written to moleTurnInput so it can be read back as a local
        // angle in the 0 to 360 range. Inside the turn band, moleTurn follows the input directly;
        // past either edge, it is clamped to the graphic's up rotated by that limit.
        if (directionalInput.magnitude > 0.2f)
        {
            float rot_z =
                Mathf.Atan2(directionalInput.y, directionalInput.x) * Mathf.Rad2Deg;
            moleTurnInput.rotation = Quaternion.Euler(0f, 0f, rot_z - 90f);

            if (moleTurnInput.localEulerAngles.z < animationTurnAngleDown ||
                moleTurnInput.localEulerAngles.z > 360 - animationTurnAngleUp)
            {
                moleTurn.rotation = LerpTowardsVector(directionalInput, 7, 90);
            }
            else if (moleTurnInput.localEulerAngles.z < 180)
            {
                moleTurn.rotation =
                    LerpTowardsVector(RotateVector(playerGraphic.transform.up, animationTurnAngleDown), 7, 90);
            }
            else
            {
                moleTurn.rotation =
                    LerpTowardsVector(RotateVector(playerGraphic.transform.up, -animationTurnAngleUp), 7, 90);
            }
        }
        else
        {
            // With no significant input, moleTurn eases back to the graphic's up more slowly.
            moleTurn.rotation = LerpTowardsVector(playerGraphic.transform.up, 5, 90);
        }
    }

    /// <summary>
    /// Steps moleTurn's current rotation toward the vector's angle minus angleOffset; an offset of
    /// 90 makes local up point along the vector.
    /// </summary>
    Quaternion LerpTowardsVector(Vector2 targetVector, float lerpSpeed, float angleOffset)
    {
        float rot_z =
            Mathf.Atan2(targetVector.y, targetVector.x) * Mathf.Rad2Deg -
            angleOffset;
        Quaternion toRotation = Quaternion.AngleAxis(rot_z, Vector3.forward);
        return Quaternion.Slerp(moleTurn.transform.rotation, toRotation, Time.deltaTime * lerpSpeed);
    }

    /// <summary>
    /// Rotates counterclockwise by the given degrees: for example, (0,1) rotated by 90 becomes
    /// (-1,0).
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

    public override KindOfAnimalType KindOfAnimal => KindOfAnimalType.Mole;

    /// <summary>
    /// Fetches the same components as Start, for callers that need them before Start runs.
    /// </summary>
    public override void SetController()
    {
        controller = GetComponent<Controller2D>();
        player = GetComponent<PlayerManager>();
    }
}
