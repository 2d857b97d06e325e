/// <summary>
/// Which side a skater plays for; the example counts AI skaters of each.
/// </summary>
public enum Faction
{
    Friendly,
    Hostile
}
