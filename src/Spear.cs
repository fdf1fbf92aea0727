using UnityEngine;

/// <summary>
/// The spear prop of the animation rig. Held while isFlying is false; flies on along its up axis once
/// it is true.
/// </summary>
public class Spear : MonoBehaviour
{
    public float speed;
    [HideInInspector] public bool isFlying;

    private void Update()
    {
        if (isFlying)
        {
            transform.position += transform.up * speed * Time.deltaTime;
        }
    }
}
