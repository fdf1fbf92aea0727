/// <summary>
/// The kinds PlayerManager matches to pair a friendly animal with a learned form.
/// </summary>
public enum KindOfAnimalType
{
    Player,
    Fox,
    Squirrel,
    Bird,
    Mole,
    Fish
}
