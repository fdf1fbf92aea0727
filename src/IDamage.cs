/*
 * Lets thrown spears and nuts damage whatever they hit, passing a knockback vector.
 */
using UnityEngine;

public interface IDamage
{
    void GetDamage(float damage, Vector2 knockBack);
}
