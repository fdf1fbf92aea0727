/*
 * A wall that only takes damage from the side given by lookDirection. Each accepted hit spawns the
 * rock particle effect at rockTransform and lowers health, and the wall destroys itself at zero or
 * below.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class DestructableWalls : MonoBehaviour, IDamage
{
    [Header("Wall")] [Range(-1f, 1f)]
    public int lookDirection;
    
    public float healthPoints;

    private Transform playerTransform;

    public ParticleSystem rockEffect;
    public Transform rockTransform;

    void Start()
    {
        playerTransform = FindObjectOfType<PlayerManager>().transform;
    }

    public void Die()
    {
        Destroy(gameObject);
    }

    public void GetDamage(float damage, Vector2 knockBack)
    {
        // Mathf.Sign returns 1 for zero or positive input and -1 otherwise, so a player exactly
        // level with the wall counts as being on the right; a hit from the other side is dropped
        // before any effect or damage.
        if (Mathf.Sign(playerTransform.position.x - transform.position.x) != lookDirection)
        {
            print(Mathf.Sign(playerTransform.position.x - transform.position.x));
            return;
        }
        
        Instantiate(rockEffect, rockTransform.position, rockTransform.rotation);

        healthPoints = healthPoints - damage;

        if (healthPoints <= 0)
        {
            Die();
        }
    }

}
