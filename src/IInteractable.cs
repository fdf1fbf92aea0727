/// <summary>
/// Three callbacks with no arguments: an interaction, and being near or no longer near.
/// </summary>
public interface IInteractable
{
    void OnInteract();
    void InNear();
    void NotInNear();
}
