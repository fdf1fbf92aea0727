/*
 * Mole-kind friendly animal that only reports its kind and returns 2.
 */
using UnityEngine;

public class Molehill : FriendlyAnimal
{
    public override KindOfAnimalType KindOfAnimal => KindOfAnimalType.Mole;

    public override int SwitchAnimal()
    {
        return 2;
    }
}
