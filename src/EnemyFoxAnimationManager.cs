/*
 * Forwards each call it receives to the EnemyFox on a parent object. StartDamage and StopDamage
 * map to StartAttack and StopAttack. Start replaces any value assigned to the field.
 */
using UnityEngine;

public class EnemyFoxAnimationManager : MonoBehaviour
{
    public EnemyFox enemyFox;

    void Start()
    {
        enemyFox = GetComponentInParent<EnemyFox>();    
    }

    public void TripleAttackLeap()
    {
        enemyFox.TripleAttackLeap();
    }

    public void StartDamage()
    {
        enemyFox.StartAttack();
    }

    public void StopDamage()
    {
        enemyFox.StopAttack();
    }

    public void JumpAttackLeap()
    {
        enemyFox.JumpAttackLeap();
    }
}
