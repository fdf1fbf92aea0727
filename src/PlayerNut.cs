using UnityEngine;

/// <summary>
/// The squirrel's nut. Starts inactive; Squirrel.Nut() sets it up and activates it. It flies an arc
/// under gravity that reaches the target (or positionWhenNoEnemy) in time seconds, damages the first
/// enemy it hits, and deactivates itself when hitTimer has run out.
/// </summary>
public class PlayerNut : MonoBehaviour
{
    [Header("ShootMovement")]
    public float gravity;
    public float hitTimerValue;
    [HideInInspector] public float hitTimer;
    [HideInInspector] public float time;
    [HideInInspector] public bool shooting;
    [HideInInspector] public bool shot;
    [HideInInspector] public Transform target;
    [HideInInspector] public Vector2 positionWhenNoEnemy;
    public Transform nutGraphic;
    Vector2 velocity;

    [Header("Damage")]
    public float damageRange;
    public float damageAmount;
    public float knockBackAmount;
    public LayerMask whatIsEnemy;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, damageRange);
    }

    private void Update()
    {
        hitTimer -= Time.deltaTime;
        if (hitTimer <= 0)
        {
            shooting = false;
            gameObject.SetActive(false);
            return;
        }

        // With a target the arc is re-aimed every frame with the time left, so the nut still lands
        // on a moving enemy; without one it is aimed once.
        if (target != null)
        {
            if (time > 0)
            {
                velocity = Aim(target.position);
            }
        }
        else if (!shot)
        {
            velocity = Aim(positionWhenNoEnemy);
            shot = true;
        }
        time -= Time.deltaTime;

        velocity.y -= gravity * Time.deltaTime;
        transform.position += (Vector3)(velocity * Time.deltaTime);

        Collider2D enemy = Physics2D.OverlapCircle(transform.position, damageRange, whatIsEnemy);
        if (enemy != null)
        {
            IDamage iDamage = enemy.GetComponent<IDamage>();
            if (iDamage != null)
            {
                iDamage.GetDamage(damageAmount, velocity.normalized * knockBackAmount);
            }
            // One hit per throw: the nut is done on the next frame.
            hitTimer = 0;
        }
    }

    /// <summary>
    /// Start velocity that reaches the position in time seconds under gravity. The last frame
    /// counts as a whole frame, so a tiny rest of time does not fling the nut away.
    /// </summary>
    Vector2 Aim(Vector2 position)
    {
        float timeLeft = Mathf.Max(time, Time.deltaTime);
        Vector2 distance = position - (Vector2)transform.position;
        return new Vector2(distance.x / timeLeft, distance.y / timeLeft + 0.5f * gravity * timeLeft);
    }
}
