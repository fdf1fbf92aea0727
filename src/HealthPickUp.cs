/*
 * Handles a health-potion pickup that is first pushed away from the player for
 * flyTorwardsPlayerTimer seconds, waits timeUntilFlying seconds, then homes in at flySpeed. When
 * it comes within 0.1 of the player layer, it adds one potion only if the player is below the
 * maximum, refreshes the health bar, and is destroyed either way.
 */
using UnityEngine;

public class HealthPickUp : MonoBehaviour
{
    public float knockBackForce;
    public float flySpeed;

    private PlayerManager playerManager;
    public LayerMask whatIsPlayer;
    public float flyTorwardsPlayerTimer;
    public float timeUntilFlying;

    private void Start()
    {
        playerManager = FindObjectOfType<PlayerManager>();
    }

    private void Update()
    {
        if(Physics2D.OverlapCircle(transform.position, 0.1f, whatIsPlayer))
        {
            if(playerManager.healthPotionAmount < playerManager.maxHealthPotionAmount)
            {
                playerManager.healthPotionAmount++;
                playerManager.UpdateHealthbar();
            }
            Destroy(gameObject);
        }
        if(flyTorwardsPlayerTimer > 0)
        {
            flyTorwardsPlayerTimer -= Time.deltaTime;
            // The negated direction to the player pushes the pickup away, scaled by knockBackForce
            // per second.
            transform.Translate(-(playerManager.transform.position - transform.position).normalized * knockBackForce * Time.deltaTime);
        }
        else
        {
            if (timeUntilFlying > 0)
            {
                timeUntilFlying -= Time.deltaTime;
            }
            else
            {
                transform.position = Vector2.MoveTowards(transform.position, playerManager.transform.position, flySpeed * Time.deltaTime);
            }
        }
    }
}
