/// <summary>
/// Pack kinds: Character is 0 and so the default, and StarterPackF is 5.
/// </summary>
public enum PackType
{
    Character,
    Ride,
    CharacterRide,
    Other,
    StarterPackM,
    StarterPackF
}
