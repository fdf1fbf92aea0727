/*
 * A boss fish with two modes. While unaware, a player in one of its trigger boxes switches it to
 * that trigger's waypoints and speeds. It follows them once in order or back and forth, then turns
 * to the last waypoint's rotation and waits. Once made aware from outside, it waits, lines up
 * vertically with the player, then swims at them; touching the player kills them and puts the fish
 * back at its start. A collider on whatIsKillingMe inside its attack box destroys it in either
 * mode.
 */
using UnityEngine;

public class FishBoss : MonoBehaviour
{
    public LayerMask whatIsPlayer;

    private Transform[] nextBossPositions;
    private bool changePos;
    public GameObject BossCameraHolder;

    private bool awareOfPlayer;
    public Animator bossAnim;
    public LayerMask whatIsKillingMe;
    private Vector2 startPosition;
    private Quaternion startRotation;

    /// <summary>
    /// Settings that one trigger box hands to the boss; targetPositions needs at least one entry,
    /// because its last element gives the waiting rotation.
    /// </summary>
    [System.Serializable]
    public struct BossTrigger
    {
        public bool patrol;
        public Transform[] targetPositions;
        public Transform triggerPivot;
        public Vector2 triggerScale;
        public float bossSpeed;
        public float bossRotationSpeed;
        public float bossWaitingRotationSpeed;
        public int direction;
    }
    [Header("Patrolling")]
    public BossTrigger[] nextBossPositionTrigger;
    private float patrolSpeed;
    private float patrolRotationSpeed;
    private float waitingForPlayerRotationSpeed;
    private bool patrolling;
    private Quaternion waitingRotation;
    private int nextpatrolIndex;
    private int currentPatrolPoint;

    [Header("AwareOfPlayer")]
    private PlayerManager playerManager;
    private int direction;

    public float awareOfPlayerTimerValue;
    private float awareOfPlayerTimer;

    public float chargeTimerValue;
    private float chargeTimer;
    public float chargeSwimSpeed;
    public float chargeOffset;

    public float attackSwimSpeed;
    public Vector2 attackSize;

    void Start()
    {   waitingRotation = transform.rotation;
        playerManager = FindObjectOfType<PlayerManager>();
        startPosition = transform.position;
        startRotation = transform.rotation;
        direction = 1;
         // A one-element set holding the fish itself keeps indexing valid before any trigger has
         // fired.
         nextBossPositions = new Transform[1] { transform} ;
    }

    void Update()
    {
        if (Physics2D.OverlapBox(transform.position, attackSize, transform.eulerAngles.z, whatIsKillingMe) != null)
            Die();

        if (awareOfPlayer)
        {
            // Aims waypoint movement at the last point of the current set, which the fish heads
            // for once awareness ends.
            changePos = true;
            nextpatrolIndex = nextBossPositions.Length - 1;
            currentPatrolPoint = 0;
            if (Physics2D.OverlapBox(transform.position, attackSize, transform.eulerAngles.z, whatIsPlayer))
            {
                playerManager.Die();
                ResetFish();
                return;
            }

            // Phase one: the fish stays where it is until awareOfPlayerTimer runs out.
            if (awareOfPlayerTimer > 0)
            {
                awareOfPlayerTimer -= Time.deltaTime;
                return;
            }

            bossAnim.SetBool("ChargeAttack", true);

            if (chargeTimer > 0)
            {
                chargeTimer -= Time.deltaTime;

                // Phase two: keeping its x, it moves vertically to a point chargeOffset above the
                // player, or below for direction -1, and faces that way. A player at y 10 with
                // offset 5 gives 15, or 5 for direction -1.
                transform.position = Vector2.MoveTowards(transform.position, new Vector2(transform.position.x, playerManager.transform.position.y + (chargeOffset * direction)), chargeSwimSpeed * Time.deltaTime);
                Vector2 up = Vector2.up * direction;
                Quaternion tempRotation = Quaternion.AngleAxis(Mathf.Atan2(up.y, up.x) * Mathf.Rad2Deg - 90f, Vector3.forward);
                transform.rotation = Quaternion.Slerp(transform.rotation, tempRotation, Time.deltaTime * 10);

                return;
            }
                // Phase three: it swims straight at the player, and the factor of 100 turns it
                // almost at once.
                transform.position = Vector2.MoveTowards(transform.position, playerManager.transform.position, attackSwimSpeed * Time.deltaTime);

                Vector2 playerDirection = playerManager.transform.position - transform.position;
                Quaternion toRotation = Quaternion.AngleAxis(Mathf.Atan2(playerDirection.y, playerDirection.x) * Mathf.Rad2Deg - 90f, Vector3.forward);
                transform.rotation = Quaternion.Slerp(transform.rotation, toRotation, Time.deltaTime * 100);


            return;
        }

        CheckBossPatrolTrigger();

        if (changePos)
        {
            // Within 4 units the waypoint counts as reached.
            if (Vector2.Distance(transform.position, nextBossPositions[nextpatrolIndex].position) < 4)
            {
                //Wenn man hin und her fährt
                if (patrolling)
                {
                    // Ping-pong: the direction flips at either end, so with three points the index
                    // runs 0, 1, 2, 1, 0, 1.
                    if (currentPatrolPoint <= 0)
                        goForward = true;
                    if (currentPatrolPoint >= nextBossPositions.Length - 1)
                        goForward = false;

                    //Patrollen
                    if (goForward)
                        currentPatrolPoint++;
                    else
                        currentPatrolPoint--;
                    nextpatrolIndex = currentPatrolPoint;
                }
                //Else nächster PatrolPunkt
                else
                {

                    // A one-way route stops once the index passes the last point, and the fish
                    // then turns to waitingRotation.
                    nextpatrolIndex++;
                    if (nextBossPositions.Length - 1 < nextpatrolIndex)
                    {
                        changePos = false;
                        return;
                    }
                }
            }

            Vector2 direction = nextBossPositions[nextpatrolIndex].position - transform.position;

            Quaternion toRotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f, Vector3.forward);
            transform.rotation = Quaternion.Slerp(transform.rotation, toRotation, Time.deltaTime * patrolRotationSpeed);

            // Translate works in local space here, so the fish swims along its own up axis and
            // curves towards the waypoint as it turns.
            transform.Translate(Vector2.up * patrolSpeed * Time.deltaTime);
            Debug.DrawRay(transform.position, transform.up * 10, Color.red);
        }
        else
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, waitingRotation, Time.deltaTime * waitingForPlayerRotationSpeed);
        }
    }

    void CheckBossPatrolTrigger()
    {
        foreach (BossTrigger target in nextBossPositionTrigger)
        {
            // The reference check keeps a trigger from restarting the route every frame while the
            // player stays in it. If several match at once, the last in the array wins.
            if (Physics2D.OverlapBox(target.triggerPivot.position, target.triggerScale,
                target.triggerPivot.eulerAngles.z, whatIsPlayer) &&
                target.targetPositions != nextBossPositions)
            {
                nextBossPositions = target.targetPositions;
                waitingRotation = target.targetPositions[target.targetPositions.Length - 1].rotation;
                changePos = true;
                patrolling = target.patrol;
                goForward = false;
                direction = target.direction;
                patrolRotationSpeed = target.bossRotationSpeed;
                waitingForPlayerRotationSpeed = target.bossWaitingRotationSpeed;
                patrolSpeed = target.bossSpeed;
                nextpatrolIndex = 0;
                currentPatrolPoint = 0;
            }
        }
    }

    void ResetFish()
    {
        awareOfPlayer = false;
        // Restores the start pose and stops waypoint movement; the waypoint set is kept, and the
        // timers are re-armed only by OnAwareOfPlayerEnter.
        transform.position = startPosition;
        transform.rotation = startRotation;
        nextpatrolIndex = 0;
        currentPatrolPoint = 0;
        changePos = false;
    }

    public void OnAwareOfPlayerEnter()
    {
        awareOfPlayer = true;
        // Arming both timers here restarts the attack from phase one on every entry.
        awareOfPlayerTimer = awareOfPlayerTimerValue;
        chargeTimer = chargeTimerValue;
        bossAnim.SetBool("AwareOfPlayer", true);
        print("aware of Player");
    }

    public void OnAwareOfPlayerExit()
    {
        awareOfPlayer = false;
        bossAnim.SetBool("AwareOfPlayer", false);
        print("not aware of Player");
    }

    void Die()
    {
        print("Die");
        // Destroy takes effect after the current frame, so the camera holder is still switched
        // off.
        Destroy(gameObject);
        BossCameraHolder.SetActive(false);
    }

    private bool goForward = true;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        Gizmos.color = Color.red;
        // The matrix makes each wire box follow its transform's rotation, as the rotated overlap
        // boxes do.
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);
        Gizmos.DrawWireCube(Vector3.zero, attackSize);

        Gizmos.color = Color.green;
        foreach (BossTrigger target in nextBossPositionTrigger)
        {
            Gizmos.matrix = Matrix4x4.TRS(target.triggerPivot.position, target.triggerPivot.rotation, target.triggerPivot.localScale);
            Gizmos.DrawWireCube(Vector3.zero, target.triggerScale);
        }
    }
}
