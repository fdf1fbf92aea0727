/*
 * Base for damageable enemies: damage lowers current health, and the overridable Die runs at zero
 * or below, which by default deactivates the GameObject.
 */
using AK.Wwise;
using UnityEngine;

public class EnemyAnimals : MonoBehaviour, IDamage
{
    public float maxHealthPoints;
    public AK.Wwise.Event getDamageSound;
    public AK.Wwise.Event dieSound;

    [HideInInspector] public float currentHealthPoints;


    public virtual void GetDamage(float damage, Vector2 knockBack)
    {
        currentHealthPoints -= damage;

        if (currentHealthPoints <= 0)
        {
            Die();
        }
    }

    public virtual void Die()
    {
        gameObject.SetActive(false);
    }
}
