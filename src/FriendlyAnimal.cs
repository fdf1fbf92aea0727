/*
 * A base for friendly animals. Each Update resets all sprites to normalMaterial, so a highlight
 * from ShowSelection lasts only until the next base Update and must be reapplied to stay.
 * Subclasses give their kind and may override SwitchAnimal, which returns 1 by default.
 */
using Anima2D;
using UnityEngine;

public abstract class FriendlyAnimal : MonoBehaviour
{
    [Header("FriendlyAnimal")]
    public Material normalMaterial;
    public Material selectedMaterial;
    public SpriteMeshInstance[] animalSprites;

    [HideInInspector] public bool selected;

    public virtual void Update()
    {
        if (animalSprites.Length != 0)
        {
            for (int i = 0; i < animalSprites.Length; i++)
            {
                animalSprites[i].sharedMaterial = normalMaterial;
            }
        }
    }

    public void ShowSelection()
    {
        if (animalSprites.Length != 0)
        {
            for (int i = 0; i < animalSprites.Length; i++)
            {
                animalSprites[i].sharedMaterial = selectedMaterial;
            }
        }
    }

    public virtual int SwitchAnimal()
    {
        return 1;
    }

    public abstract KindOfAnimalType KindOfAnimal { get; }
}
