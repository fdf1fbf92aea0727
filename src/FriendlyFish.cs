/*
 * Moves a fish either by bobbing around its start height when patrol is off and an animator is
 * assigned, or by swimming between patrol points in water and falling or dashing out of water.
 * Start must run first, since it caches the player transform, the controller and the start height,
 * and turns patrol off when there are fewer than two points. Each Update picks a target point,
 * builds velocity and passes velocity times deltaTime to the controller. LateUpdate then drives
 * the animator and the sprite turning from that same velocity and target point.
 */
using UnityEngine;

public class FriendlyFish : FriendlyAnimal
{
    [Header("Settings")]
    public bool patrol;
    public bool ignorePlayer;
    public bool showGizmo;

    /// <summary>
    /// A negative value makes the idle fish face left (negative x scale); zero or positive faces
    /// right.
    /// </summary>
    [Range(-1, 1)]
    public int lookDirectionIdleing;

    [Header("Player")]
    public LayerMask whatIsPlayer;
    /// <summary>
    /// Radius used both for detecting the player around each patrol point and for drawing the gizmo
    /// spheres.
    /// </summary>
    public float checkPlayerRange;

    private Transform playerTransform;

    [Header("Enemy")]
    public GameObject friendlyAnimalGraphic;

    private Vector2 velocity;
    private Controller2D controller;

    /// <summary>
    /// swimForceTime is the Lerp factor for the per-frame decay of swimForce: 1 removes no force,
    /// while 0 removes swimForce times deltaTime each frame.
    /// </summary>
    [Header("Swimming")]
    [Range(0f, 1f)]
    public float swimForceTime;
    public float swimTimerValue;
    public float swimForceValue;
    public LayerMask whatIsWater;

    public float checkWaterRange;

    /// <summary>
    /// swimTimer counts down to the next stroke, and swimForce is the current stroke strength,
    /// which decays between strokes.
    /// </summary>
    private float swimTimer;
    private float swimForce;

    [Header("InAir")]
    public float gravity;

    public float fallRotationSpeed;
    public float dashTimerValue;

    /// <summary>
    /// Refilled every frame in water, so a leap out of water always gets the full dashTimerValue of
    /// dash time.
    /// </summary>
    private float dashTimer;
    public float dashForce;

    [Header("Patrolling")]
    public float patrolRotationSpeed;

    public Transform[] patrolPoints;
    /// <summary>
    /// Index into patrolPoints; goForward picks whether it steps up or down.
    /// </summary>
    private int currentPatrolPoint;
    private bool goForward;
    private Vector2 nextPatrolpoint;

    [Header("Idleing")]
    public float swimUpForce;

    public float idleGravity;

    public float idleGravityUp;

    public float idleUpRotationSpeed;

    /// <summary>
    /// Height the idle fish bobs around, taken once in Start.
    /// </summary>
    private float startPosY;

    private bool idleUp;

    [Header("Animation")]
    public Animator fishAnimator;
    public Transform fishTurn;
    public Transform fishTurnInput;
    /// <summary>
    /// Seconds the horizontal direction must hold before the sprite flips, so short wobbles don't
    /// flip it.
    /// </summary>
    public float rightTurnTimerValue;
    private float rightTurnTimer;
    public float leftTurnTimerValue;
    private float leftTurnTimer;
    private bool right;
    public float animationTurnAngleUp;
    public float animationTurnAngleDown;
    /// <summary>
    /// Set by Update before LateUpdate reads it for the facing direction.
    /// </summary>
    private bool inWater;

    public override KindOfAnimalType KindOfAnimal { get { return KindOfAnimalType.Fish; } }

    /// <summary>
    /// Shows the player-detection circle around each patrol point and the water-detection circle
    /// around the fish.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (showGizmo)
        {
            Gizmos.color = Color.green;

            foreach (var points in patrolPoints)
            {
                Gizmos.DrawWireSphere(points.position, checkPlayerRange);
            }

            Gizmos.DrawWireSphere(transform.position, checkWaterRange);
        }
    }

    public void Start()
    {
        // Assumes exactly one PlayerManager exists in the scene when Start runs.
        playerTransform = FindObjectOfType<PlayerManager>().transform;
        controller = GetComponent<Controller2D>();
        startPosY = transform.position.y;

        // A ping-pong patrol needs two or more points, so with fewer the fish falls back to
        // idling.
        if (patrolPoints.Length < 2)
        {
            patrol = false;
        }
        else
        {
            nextPatrolpoint = patrolPoints[0].position;
        }

        if (patrol == false)
        {
            if (fishAnimator != null)
            {
                swimForce = swimForceValue;
                // Idle fish play the swim animation at half speed: swimForce equals swimForceValue
                // here, so 10 / 10 / 2 gives 0.5.
                if (lookDirectionIdleing < 0)
                {
                    fishAnimator.SetFloat("Swim_Speed_Multiplier", swimForce / swimForceValue / 2);
                    friendlyAnimalGraphic.transform.localScale = new Vector3(-Mathf.Abs(friendlyAnimalGraphic.transform.localScale.x * 1), friendlyAnimalGraphic.transform.localScale.y, friendlyAnimalGraphic.transform.localScale.z);
                }
                else
                {
                    fishAnimator.SetFloat("Swim_Speed_Multiplier", swimForce / swimForceValue / 2);
                    friendlyAnimalGraphic.transform.localScale = new Vector3(Mathf.Abs(friendlyAnimalGraphic.transform.localScale.x * 1), friendlyAnimalGraphic.transform.localScale.y, friendlyAnimalGraphic.transform.localScale.z);
                }
            }
        }
    }

    public override void Update()
    {
        base.Update();

        CheckNextPatrolPoint();

        if (ignorePlayer == false)
        {
            CheckIfPlayerInNear();
        }

        // Idling also needs the animator; without one, a non-patrolling fish takes the swim/air
        // branch and steers toward nextPatrolpoint.
        if (patrol == false && fishAnimator != null)
        {
            if (controller.collisions.above)
            {
                velocity.y = 0;
            }

            // The target angles work out as follows: rising gives up (90°) minus 45 = 45° or minus
            // 135 = -45°, and sinking gives left (180°) minus 45 = 135° or right (0°) minus 135 =
            // -135°. Each is approached by Slerp at idleUpRotationSpeed.
            if (velocity.y > 0)
            {
                if (lookDirectionIdleing < 0)
                {
                    Vector2 direction = Vector2.up;

                    Quaternion toRotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 45, Vector3.forward);
                    friendlyAnimalGraphic.transform.rotation = Quaternion.Slerp(friendlyAnimalGraphic.transform.rotation, toRotation, Time.deltaTime * idleUpRotationSpeed);
                }
                else
                {
                    Vector2 direction = Vector2.up;

                    Quaternion toRotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 135, Vector3.forward);
                    friendlyAnimalGraphic.transform.rotation = Quaternion.Slerp(friendlyAnimalGraphic.transform.rotation, toRotation, Time.deltaTime * idleUpRotationSpeed);
                }
            }
            else
            {
                if (lookDirectionIdleing < 0)
                {
                    Vector2 direction = Vector2.left;

                    Quaternion toRotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 45, Vector3.forward);
                    friendlyAnimalGraphic.transform.rotation = Quaternion.Slerp(friendlyAnimalGraphic.transform.rotation, toRotation, Time.deltaTime * idleUpRotationSpeed);

                    // fishTurn is set straight away, not smoothed, to the graphic's current
                    // right-axis angle minus 90. The other side negates the axis so the angle is
                    // measured from the mirrored side.
                    float angles = Mathf.Atan2(friendlyAnimalGraphic.transform.right.y, friendlyAnimalGraphic.transform.right.x) * Mathf.Rad2Deg;

                    fishTurn.transform.rotation = Quaternion.Euler(0, 0, angles - 90);
                }
                else
                {
                    Vector2 direction = Vector2.right;

                    Quaternion toRotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 135, Vector3.forward);
                    friendlyAnimalGraphic.transform.rotation = Quaternion.Slerp(friendlyAnimalGraphic.transform.rotation, toRotation, Time.deltaTime * idleUpRotationSpeed);

                    float angles = Mathf.Atan2(-friendlyAnimalGraphic.transform.right.y, -friendlyAnimalGraphic.transform.right.x) * Mathf.Rad2Deg;

                    fishTurn.transform.rotation = Quaternion.Euler(0, 0, angles - 90);
                }
            }

            // This makes the bob. Below the start height, velocity.y climbs by idleGravity per
            // second, and once it turns positive it jumps to swimUpForce. For example, -0.1 + 2 ×
            // 0.1 = 0.1 > 0 becomes swimUpForce. Above the start height, it is pulled back down.
            if (transform.position.y < startPosY)
            {
                velocity.y += idleGravity * Time.deltaTime;

                if (velocity.y > 0)
                {
                    velocity.y = swimUpForce;
                }
            }
            else
            {
                velocity.y -= idleGravity * Time.deltaTime;
            }
        }
        else
        {
            // The fish counts as in water whenever any whatIsWater collider overlaps the
            // checkWaterRange circle.
            if (Physics2D.OverlapCircle(transform.position, checkWaterRange, whatIsWater))
            {
                Swimming();

                inWater = true;
            }
            else
            {
                InAir();

                inWater = false;
            }
        }

        // Each branch above only sets velocity; this single call turns it into this frame's
        // displacement.
        controller.Move(velocity * Time.deltaTime);
    }

    private void LateUpdate()
    {
        if (fishAnimator != null)
        {
            UpdateAnimations();
        }
    }

    private void Swimming()
    {
        // The angle minus 90 rotates the graphic's up axis onto the direction to the target.
        // Because velocity follows that axis, the fish curves toward the point at
        // patrolRotationSpeed rather than heading straight there.
        Vector2 direction = nextPatrolpoint - new Vector2(transform.position.x, transform.position.y);

        Quaternion toRotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90, Vector3.forward);
        friendlyAnimalGraphic.transform.rotation = Quaternion.Slerp(friendlyAnimalGraphic.transform.rotation, toRotation, Time.deltaTime * patrolRotationSpeed);

        // Every swimTimerValue seconds the stroke force is refilled to full, which gives pulsed
        // swimming.
        if (swimTimer <= 0)
        {
            swimForce = swimForceValue;

            swimTimer = swimTimerValue;
        }

        swimTimer -= Time.deltaTime;

        // Lerp(f, 0, t) equals f × (1 − t), so with f = 10, t = 0.5 and dt = 0.02 the force drops
        // by 0.1 this frame.
        swimForce -= Mathf.Lerp(swimForce, 0, swimForceTime) * Time.deltaTime;

        dashTimer = dashTimerValue;

        // Replaces the whole velocity, so no gravity or earlier motion carries over while in
        // water.
        velocity = friendlyAnimalGraphic.transform.up * swimForce;
    }

    private void InAir()
    {
        // Touching ground or a ceiling ends any dash and stops vertical motion.
        if (controller.collisions.below || controller.collisions.above)
        {
            dashTimer = 0;

            velocity.y = 0;
        }

        // While dashing, the fish keeps moving along its facing with the last stroke force plus
        // dashForce. The early return skips gravity for the whole dash.
        if (dashTimer > 0)
        {
            velocity = friendlyAnimalGraphic.transform.up * (swimForce + dashForce);

            dashTimer -= Time.deltaTime;

            return;
        }
        else
        {
            // After the dash the stroke force is reset so the next swim starts at full strength,
            // and a falling fish turns its up axis toward down (-90° − 90 = -180°).
            swimForce = swimForceValue;

            if (velocity.y < 0)
            {
                Vector2 direction = Vector2.down;

                Quaternion toRotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90, Vector3.forward);
                friendlyAnimalGraphic.transform.rotation = Quaternion.Slerp(friendlyAnimalGraphic.transform.rotation, toRotation, Time.deltaTime * fallRotationSpeed);
            }
        }

        velocity.y -= gravity * Time.deltaTime;
    }

    private void CheckNextPatrolPoint()
    {
        if (patrolPoints.Length < 2)
        {
            return;
        }

        // A point counts as reached within 2 units. The index ping-pongs, for example with three
        // points: 0, 1, 2, 1, 0, 1…
        if (Vector2.Distance(transform.position, nextPatrolpoint) < 2)
        {
            if (currentPatrolPoint == 0)
            {
                goForward = true;
            }

            if (currentPatrolPoint == patrolPoints.Length - 1)
            {
                goForward = false;
            }

            if (goForward)
            {
                currentPatrolPoint++;
            }
            else
            {
                currentPatrolPoint--;
            }

            nextPatrolpoint = patrolPoints[currentPatrolPoint].position;
        }
    }

    private void CheckIfPlayerInNear()
    {
        // When any patrol circle holds a player-layer collider, the target becomes the patrol
        // point nearest the player transform. Only points closer than checkPlayerRange + 1
        // qualify. The direction of the ping-pong is kept.
        foreach (var points in patrolPoints)
        {
            if (Physics2D.OverlapCircle(points.position, checkPlayerRange, whatIsPlayer))
            {
                float value = checkPlayerRange + 1;

                for (int i = 0; i < patrolPoints.Length; i++)
                {
                    float check = Vector2.Distance(patrolPoints[i].position, playerTransform.position);

                    if (check < value)
                    {
                        value = check;

                        currentPatrolPoint = i;

                        nextPatrolpoint = patrolPoints[currentPatrolPoint].position;
                    }
                }
            }
        }
    }

    private void UpdateAnimations()
    {
        if (patrol)
        {
            // Animation speed follows the stroke: 1 right after a stroke, falling as swimForce
            // decays.
            fishAnimator.SetFloat("Swim_Speed_Multiplier", swimForce / swimForceValue);

            Vector2 direction = Vector2.zero;

            // In water this vector points from the target back to the fish; the +180 below turns
            // it around so fishTurn faces the target. In air, rising gives down and falling gives
            // up, which after +180 face up and down respectively.
            if (inWater)
            {
                direction = new Vector2(transform.position.x, transform.position.y) - nextPatrolpoint;
            }
            else
            {
                if (velocity.y < 0)
                {
                    direction = Vector2.up;
                }
                else
                {
                    direction = Vector2.down;
                }
            }

            Quaternion toRotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 180, Vector3.forward);
            fishTurn.rotation = Quaternion.Slerp(fishTurn.rotation, toRotation, Time.deltaTime * 7);

            // A velocity.x of zero counts as moving left. Each side's timer is refilled while
            // moving the other way, so the flip happens only after the new direction has lasted
            // the full timer value.
            if (velocity.x > 0)
            {
                leftTurnTimer = leftTurnTimerValue;

                rightTurnTimer -= Time.deltaTime;

                if (rightTurnTimer < 0)
                {
                    friendlyAnimalGraphic.transform.localScale = new Vector2(1, 1);
                    fishTurn.transform.localScale = new Vector2(1, 1);
                }
            }
            else
            {
                rightTurnTimer = rightTurnTimerValue;

                leftTurnTimer -= Time.deltaTime;

                if (leftTurnTimer < 0)
                {

                    friendlyAnimalGraphic.transform.localScale = new Vector2(-1, 1);
                    fishTurn.transform.localScale = new Vector2(-1, 1);
                }
            }
        }
    }

    /// <summary>
    /// Rotates v counterclockwise by the given degrees, for example (1, 0) by 90 gives (0, 1).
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
    /// Returns one Slerp step from fishTurn's current rotation toward the angle of targetVector
    /// minus angleOffset, without applying it.
    /// </summary>
    private Quaternion LerpTowardsVector(Vector2 targetVector, float lerpSpeed, float angleOffset)
    {
        Vector2 direction = targetVector;

        Quaternion toRotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - angleOffset, Vector3.forward);
        return Quaternion.Slerp(fishTurn.transform.rotation, toRotation, Time.deltaTime * lerpSpeed);
    }
}
