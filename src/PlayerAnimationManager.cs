/*
 * Relays parameterless calls to the player and to its fox, bird and squirrel forms. Most methods
 * here make one call on one of the four serialized references, so those references must be
 * assigned in the Inspector before any of them runs.
 */
using UnityEngine;

public class PlayerAnimationManager : MonoBehaviour
{

    [SerializeField]
    Player player;

    [SerializeField]
    Fox playerFox;
    [SerializeField]
    Bird playerBird;

    [SerializeField]
    Squirrel playerSquirrel;

    private void PlayerFootsteps()
    {
        player.PlayFootstepSound();
    }
    public void BirdFlip()
    {

    }
    public void BirdFootsteps()
    {
        playerBird.PlayFootstepSound();
    }
    public void Heal()
    {
        player.Heal();
    }
    public void FoxAttack()
    {
        playerFox.StartAttack();
    }
    public void FoxFootSteps()
    {
        playerFox.PlayFootstepSound();
    }
    public void ThrowNut()
    {
        playerSquirrel.Nut();
    }
    /// <summary>
    /// Makes the same Nut call as ThrowNut; which way the nut faces comes from the direction the
    /// squirrel stored when the throw was started, not from this method.
    /// </summary>
    public void ThrowNutBack()
    {
        playerSquirrel.Nut();
    }
    public void SquirrelFootsteps()
    {
        playerSquirrel.PlayFootstepSound();
    }

}
