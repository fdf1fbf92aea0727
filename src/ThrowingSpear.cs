using UnityEngine;

/// <summary>
/// The player's spear. The player holds it at loadSpearPosition while charging; ResetSpear throws it
/// along its up axis. It stops on the first enemy or solid ground it meets; having met nothing within
/// range, it is put away.
/// </summary>
public class ThrowingSpear : MonoBehaviour
{
    [Header("Movement")]
    public float speed;
    public LayerMask whatIsGround;
    public float range;
    [HideInInspector] public bool throwing;
    Vector2 direction;
    float flown;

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

    public void ResetSpear()
    {
        direction = transform.up;
        throwing = true;
        flown = 0;
    }

    private void Update()
    {
        // While held or after it stopped the spear stays where it is.
        if (!throwing)
        {
            return;
        }

        Collider2D enemy = Physics2D.OverlapCircle(transform.position, damageRange, whatIsEnemy);
        if (enemy != null)
        {
            IDamage iDamage = enemy.GetComponent<IDamage>();
            if (iDamage != null)
            {
                // Knockback along the flight direction.
                iDamage.GetDamage(damageAmount, direction * knockBackAmount);
            }
            throwing = false;
            return;
        }

        float moveDistance = speed * Time.deltaTime;
        RaycastHit2D hit = Physics2D.Raycast(transform.position, direction, moveDistance, whatIsGround);
        if (hit)
        {
            // Sticks where it hit the ground.
            transform.position = hit.point;
            throwing = false;
            return;
        }
        transform.position += (Vector3)(direction * moveDistance);
        flown += moveDistance;
        if (flown > range)
        {
            throwing = false;
            gameObject.SetActive(false);
        }
    }
}
