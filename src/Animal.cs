/*
 * Abstract base for playable animals: it holds each animal's sprite, camera, hurt and death sound
 * events and stun settings, plus empty virtual hooks that subclasses may override.
 */
using Cinemachine;
using UnityEngine;

public abstract class Animal : MonoBehaviour
{
    /// <summary>
    /// Each concrete animal must report which kind it is.
    /// </summary>
    public abstract KindOfAnimalType KindOfAnimal { get; }
    public GameObject playerSprite;
	public CinemachineVirtualCamera playerCamera;

	[Header("Animal Audio")]
	public AK.Wwise.Event getDamage;
	public AK.Wwise.Event die;

	[Header("Health")]
    public float stunAcceleration;
	public float stunTime;
	[HideInInspector] public float stunTimer;

    public virtual void AnimalTransition()
    {

    }

    public virtual void SetController()
    {

    }

    public virtual void OnExitAnimal()
    {

    }

    public virtual void GetKnockBack(Vector2 knockBack)
    {

    }
}
