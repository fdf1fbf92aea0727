/*
 * A bird that either idles facing a set direction or patrols its points back and forth through
 * Controller2D. While patrolling it steers its graphic towards the next point, accelerates up to
 * maxFlySpeed and moves along the graphic's up axis; near a point it brakes, waits, then picks the
 * next. A player near any patrol point pulls it to the point closest to the player, where it stays
 * while they remain. LateUpdate mirrors the graphic according to horizontal heading.
 */
using UnityEngine;

public class FriendlyBird : FriendlyAnimal
{
    [Header("Settings")]
    public bool sitting;
    public bool patrol;
    public bool ignorePlayer;
    public bool waitForNextPatrolpoint;
    [Range(-1, 1)] public int lookDirectionWhenIdleing;
    public bool showGizmo;

    [Header("Enemy")]
    public GameObject friendlyAnimalGraphic;
    private Vector2 velocity;
    private Controller2D controller;

    [Header("Player")]
    public LayerMask whatIsPlayer;
    public float checkPlayerRange;
    private Transform playerTransform;

    [Header("Movement")]
    public float maxFlySpeed;
    public float minFlySpeed;
    public float flySpeedMultiplier;
    public float flyRotationSpeed;
    private float flySpeed;
    public float flySpeedLerpTime;

    [Header("Patrolling")]
    public Transform[] patrolPoints;
    public float patrolTimerValue;
    private float patrolTimer;
    private int currentPatrolPoint;
    private bool goForward;
    private Vector2 nextPatrolpoint;
    private bool changePatrolpoint;
    private bool playerInNear;

    [Header("Animation")]
    public Animator birdAnimator;
    public float nosediveConeDownwards;
    public float flipCone;
    private bool fliped;

    public override KindOfAnimalType KindOfAnimal => KindOfAnimalType.Bird;

    void OnDrawGizmos()
    {
        if (showGizmo)
        {
            Gizmos.color = Color.green;
            for (int i = 0; i < patrolPoints.Length; i++)
            {
                Gizmos.DrawWireSphere(patrolPoints[i].position, checkPlayerRange);
            }
            Gizmos.DrawLine(transform.position, nextPatrolpoint);
        }
    }

    public void Start()
    {
        playerTransform = FindObjectOfType<PlayerManager>().transform;
        controller = GetComponent<Controller2D>();

        if (patrolPoints.Length != 0)
            nextPatrolpoint = patrolPoints[0].position;

        patrolTimer = patrolTimerValue;
        // Without waiting, both values become zero, so the bird leaves a point on the first frame
        // the countdown drops below zero.
        if (!waitForNextPatrolpoint)
        {
            patrolTimer = 0;
            patrolTimerValue = 0;
        }
        // Patrolling needs at least two points and is switched off for sitting birds.
        if (patrolPoints.Length < 2 || sitting)
            patrol = false;

        // Without an animator the rest of Start is skipped, including the idle facing.
        if (birdAnimator == null)
            return;
        if (sitting)
            birdAnimator.SetBool("IsAirborn", false);
        else
            birdAnimator.SetBool("IsAirborn", true);

        if (patrol)
        {
            birdAnimator.SetBool("Idle", false);
            // Records the flip state for heading right, so the first rightward check in
            // UpdateAnimations applies the negative x scale.
            if (transform.position.x < nextPatrolpoint.x)
            {
                fliped = true;
            }
        }
        else
        {
            birdAnimator.SetBool("Idle", true);
            // -1 turns the graphic's up axis to the left. Otherwise it points right and the graphic
            // is mirrored.
            if (lookDirectionWhenIdleing < 0)
            {
                float rot = Mathf.Atan2(Vector2.left.y, Vector2.left.x) * Mathf.Rad2Deg;
                friendlyAnimalGraphic.transform.rotation = Quaternion.Euler(0f, 0f, rot - 90);
            }
            else
            {
                float rot = Mathf.Atan2(Vector2.right.y, Vector2.right.x) * Mathf.Rad2Deg;
                friendlyAnimalGraphic.transform.rotation = Quaternion.Euler(0f, 0f, rot - 90);
                // Mathf.Sign returns 1 for zero, so both 0 and 1 negate the x scale; a scale of 1
                // becomes -1.
                friendlyAnimalGraphic.transform.localScale = new Vector2(
                    friendlyAnimalGraphic.transform.localScale.x * -Mathf.Sign(lookDirectionWhenIdleing),
                    friendlyAnimalGraphic.transform.localScale.y);
            }
        }
    }

    public override void Update()
    {
        base.Update();
        if (patrol)
        {
            // Order matters: the player check may clear changePatrolpoint, the point check then
            // sets it again when close, and Patrol reads it last.
            if (!ignorePlayer)
            {
                CheckIfPlayerInNear();
            }
            CheckNextPatrolPoint();
            Patrol();
        }
    }

    void LateUpdate()
    {
        UpdateAnimations();
    }

    void Patrol()
    {
        //Fliegen
        if (!changePatrolpoint)
        {
            Vector2 direction = nextPatrolpoint - new Vector2(transform.position.x, transform.position.y);
            Quaternion toRotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f, Vector3.forward);
            friendlyAnimalGraphic.transform.rotation = Quaternion.Slerp(friendlyAnimalGraphic.transform.rotation, toRotation, Time.deltaTime * flyRotationSpeed);

            // Only while steering, speed grows by flySpeedMultiplier per second and is clamped at
            // maxFlySpeed.
            flySpeed += flySpeedMultiplier * Time.deltaTime;

            if (flySpeed > maxFlySpeed)
                flySpeed = maxFlySpeed;
        }

        // The move runs even after arrival, so the bird drifts along its last heading while
        // flySpeed decays.
        velocity = friendlyAnimalGraphic.transform.up * flySpeed;
        controller.Move(velocity * Time.deltaTime);
    }


    private void CheckNextPatrolPoint()
    {
        // Within 2 units the point counts as reached.
        if (Vector2.Distance(transform.position, nextPatrolpoint) < 2)
        {
            Vector2 faceTragetDirection = transform.position.x > nextPatrolpoint.x ? Vector2.left : Vector2.right;
            Quaternion faceTargetRotation = Quaternion.AngleAxis(Mathf.Atan2(faceTragetDirection.y, faceTragetDirection.x) * Mathf.Rad2Deg - 90f, Vector3.forward);
            friendlyAnimalGraphic.transform.rotation = Quaternion.Slerp(friendlyAnimalGraphic.transform.rotation, faceTargetRotation, Time.deltaTime * flyRotationSpeed);
            // This takes a fixed fraction per frame, not scaled by time: with flySpeedLerpTime
            // 0.1, a speed of 10 drops to 9, then 8.1.
            flySpeed = Mathf.Lerp(flySpeed, 0, flySpeedLerpTime);
            patrolTimer -= Time.deltaTime;

            // Stops steering and acceleration in Patrol until the next point is chosen.
            changePatrolpoint = true;

            if (birdAnimator != null)
                birdAnimator.SetBool("Idle", true);



            // Warte auf Patrolpoint
            if (patrolTimer < 0 && !playerInNear)
            {
                // Ping-pong through the points: with three, the index runs 0, 1, 2, 1, 0. A player
                // near any point keeps the bird waiting here.
                if (currentPatrolPoint == 0)
                    goForward = true;
                if (currentPatrolPoint == patrolPoints.Length - 1)
                    goForward = false;

                if (goForward)
                    currentPatrolPoint += 1;
                else
                    currentPatrolPoint -= 1;

                nextPatrolpoint = patrolPoints[currentPatrolPoint].position;
                changePatrolpoint = false;
                patrolTimer = patrolTimerValue;

                if (birdAnimator != null)
                {
                    birdAnimator.SetBool("Idle", false);
                    birdAnimator.SetTrigger("Dash");
                }
            }
        }
    }

    void UpdateAnimations()
    {
        if (birdAnimator == null || !patrol)
            return;

        // Between -flipCone and flipCone nothing changes, so a near-vertical heading does not flip
        // the graphic back and forth. With 0.3, a heading straight up leaves it as it is.
        if (Vector2.Dot(Vector2.right, friendlyAnimalGraphic.transform.up) < -flipCone && !fliped)
        {
            fliped = true;
            friendlyAnimalGraphic.transform.localScale =
                new Vector3(
                    Mathf.Abs(friendlyAnimalGraphic.transform.localScale.x),
                    friendlyAnimalGraphic.transform.localScale.y,
                    friendlyAnimalGraphic.transform.localScale.z);
        }
        if (Vector2.Dot(Vector2.right, friendlyAnimalGraphic.transform.up) > flipCone && fliped)
        {
            fliped = false;
            friendlyAnimalGraphic.transform.localScale =
                new Vector3(
                    -Mathf.Abs(friendlyAnimalGraphic.transform.localScale.x),
                    friendlyAnimalGraphic.transform.localScale.y,
                    friendlyAnimalGraphic.transform.localScale.z);
        }
    }

    void CheckIfPlayerInNear()
    {
        foreach (Transform target in patrolPoints)
        {
            if (Physics2D.OverlapCircle(target.position, checkPlayerRange, whatIsPlayer))
            {
                // Only points closer to the player than checkPlayerRange + 1 can be chosen; if
                // none is, the current target stays.
                float shortestDistanz = (checkPlayerRange + 1);
                for (int i = 0; i < patrolPoints.Length; i++)
                {
                    float distanz = Vector2.Distance(patrolPoints[i].position, playerTransform.position);

                    if (distanz < shortestDistanz)
                    {
                        shortestDistanz = distanz;
                        currentPatrolPoint = i;
                        nextPatrolpoint = patrolPoints[currentPatrolPoint].position;
                    }
                }

                // While this holds, the wait at a reached point never ends, and clearing
                // changePatrolpoint lets the bird steer towards the chosen point.
                playerInNear = true;
                changePatrolpoint = false;
                if (birdAnimator != null)
                    birdAnimator.SetBool("Idle", false);
                break;
            }
            else
            {
                // This is set for each point checked before a hit, so it ends false only when no
                // point has a player in range.
                playerInNear = false;
            }
        }
    }
}
