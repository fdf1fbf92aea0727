/*
 * An enemy that hurts any player touching a box slightly smaller than its scale. It moves through
 * Controller2D under gravity or, when flying, with vertical easing. Knock-back from hits is stored
 * as velocity and smoothed back to zero, and hits and death spawn particle effects.
 */
using UnityEngine;

public class ExampleEnemy : EnemyAnimals
{
    [Header("Settings")]
    public bool flying;

    [Header("Movement")]
    public float gravity;
    private Controller2D controller;
    private Vector2 velocity;
    public LayerMask whatIsPlayer;

    public ParticleSystem getDamage;
    public ParticleSystem die;

    float velocityXSmoothing;
    float velocityYSmoothing;
    public float accelerationTimeGrounded;

    [Header("DoDamage")]
    private IDamage playerDamage;
    public float damageAmount;
    public float knockBackAmount;

    void Start()
    {
        controller = GetComponent<Controller2D>();
        currentHealthPoints = maxHealthPoints;
    }

    void Update()
    {
        DoDamage();

        if(flying)
            velocity.y = Mathf.SmoothDamp(velocity.y, 0, ref velocityYSmoothing, accelerationTimeGrounded);
        else
            velocity.y -= gravity * Time.deltaTime;

        // Horizontal speed, such as knock-back, decays towards zero over about
        // accelerationTimeGrounded seconds.
        velocity.x = Mathf.SmoothDamp(velocity.x, 0, ref velocityXSmoothing, accelerationTimeGrounded);

        controller.Move(velocity * Time.deltaTime);
        // Zeroing after the move keeps gravity from building up while grounded.
        if (controller.collisions.below)
            velocity.y = 0;
    }

    public override void GetDamage(float damage, Vector2 knockBack)
    {
        base.GetDamage(damage, knockBack);
        velocity = knockBack;
        Instantiate(getDamage, transform.position, Quaternion.identity);
    }

    public override void Die()
    {
        base.Die();
        Instantiate(die, transform.position, Quaternion.identity);

    }

    void DoDamage()
    {
        // The box is 0.1 smaller than the scale on each axis, so a scale of 2 by 1 gives 1.9 by
        // 0.9. It damages the player on every frame they overlap.
        Collider2D player = Physics2D.OverlapBox(transform.position, 
            new Vector2(transform.localScale.x - 0.1f, transform.localScale.y - 0.1f), 
            transform.localEulerAngles.z, whatIsPlayer);
        if(player != null)
        {
            IDamage iDamage = player.GetComponent<IDamage>();
            if(iDamage != null)
            {
                Vector2 knockBackDir = (player.transform.position - transform.position).normalized * knockBackAmount;
                iDamage.GetDamage(damageAmount, knockBackDir);
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(transform.position, new Vector2(transform.localScale.x - 0.1f,transform.localScale.y - 0.1f));
    }
}
