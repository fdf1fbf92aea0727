/*
 * A projectile with gravity that becomes a homing shot once a player collider enters
 * followPlayerRange, steering towards the player and speeding up. It moves through Controller2D.
 * When that reports contact on any side after the invincibleTime countdown has run out, it damages
 * a player within damageRange and deactivates itself with its state reset. Start deactivates it,
 * so it does nothing until activated again.
 */
using UnityEngine;

public class EnemySquirrelProjectile : MonoBehaviour
{
    [Header("ShootMovement")]
    public float gravity;
    public float timeToReachTargetValue;
    public float timeToReachTarget;
    public float invincibleTime;
    /// <summary>
    /// invincibleTime is the field that counts down; this keeps its starting value, which
    /// invincibleTime is restored from after each hit.
    /// </summary>
    [HideInInspector] public float invincibleTimer;
    [HideInInspector] public bool shooting;

    [Header("FollowPlayer")]
    public Transform projectileGraphic;
    public float speedMultiplyar;
    public float followPlayerRange;
    public float followplayerSpeed;
    public float followPlayerRotationSpeed;
    public LayerMask whatIsPlayer;
    private Transform playerPosition;
    [HideInInspector] public Controller2D controller;
    [HideInInspector] public Vector2 velocity;
    [HideInInspector] public bool followPlayer;

    [Header("Damage")]
    public float damageRange;
    public float damageAmount;
    public float knockBackAmount;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, followPlayerRange);

        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, damageRange);
    }

    private void Start()
    {
        controller = GetComponent<Controller2D>();
        invincibleTimer = invincibleTime;
        playerPosition = FindObjectOfType<PlayerManager>().transform;
        followPlayer = false;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Contacts only end the shot once this reaches zero or below; with 0.3, contacts in the
        // first 0.3 seconds are ignored and the shot keeps moving.
        invincibleTime -= Time.deltaTime;
        // Died and is not shooting any more
        if(controller.collisions.above || controller.collisions.below ||
           controller.collisions.right || controller.collisions.left)
        {
            if(invincibleTime <= 0)
            {
                Collider2D player = Physics2D.OverlapCircle(transform.position, damageRange, whatIsPlayer);
                if (player != null)
                {
                    IDamage iDamage = player.GetComponent<IDamage>();
                    if (iDamage != null)
                    {
                        Vector2 knockBackDir = (player.transform.position - transform.position).normalized;
                        iDamage.GetDamage(damageAmount, knockBackDir* knockBackAmount);
                    }
                }
                // Restores the values a new shot starts from before deactivating, so the next
                // activation begins with gravity flight and a full countdown.
                followPlayer = false;
                invincibleTime = invincibleTimer;
                velocity = Vector2.zero;
                timeToReachTarget = timeToReachTargetValue;
                shooting = false;
                gameObject.SetActive(false);
                return;
            }
        }

        velocity.y -= gravity * Time.deltaTime;
        if (Physics2D.OverlapCircle(transform.position, followPlayerRange, whatIsPlayer) && !followPlayer)
        {
            // On the first frame in range, the graphic is aligned with the current flight
            // direction, minus 90 degrees so its up axis points along velocity. That speed becomes
            // the homing start speed, and the frame returns without moving.
            float rot = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
            projectileGraphic.rotation = Quaternion.Euler(0f, 0f, rot - 90);
            followplayerSpeed = velocity.magnitude;
            followPlayer = true;
            return;
        }
        else if (followPlayer && invincibleTime <= 0 )
        {
            Vector2 direction = playerPosition.position - transform.position;
            Debug.DrawRay(transform.position, playerPosition.position - transform.position);
            Quaternion tempRotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90, Vector3.forward);
            projectileGraphic.rotation = Quaternion.Slerp(projectileGraphic.rotation, tempRotation, Time.deltaTime * followPlayerRotationSpeed);

            followplayerSpeed += Time.deltaTime * speedMultiplyar;
            // Velocity is rebuilt from the graphic's up axis, so the gravity added above is
            // dropped while homing, and the shot curves only as fast as the Slerp turns it.
            velocity = projectileGraphic.up * followplayerSpeed;
        }
        controller.Move(velocity * Time.deltaTime);
    }
}
