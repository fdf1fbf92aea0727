/*
 * Forwards StartRangeAttack to the assigned EnemySquirrel, and does nothing when none is set.
 */
using UnityEngine;

public class EnemySquirrelAnimationManager : MonoBehaviour
{
    public EnemySquirrel enemySquirrel;

    public void StartRangeAttack()
    {
        if (enemySquirrel != null)
        {
            enemySquirrel.StartRangeAttack();
        }
    }
}
