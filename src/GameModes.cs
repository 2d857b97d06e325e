/// <summary>
/// Three modes of play; as a plain enum, Arcade is 0, GoalMaster 1 and PossessionMaster 2.
/// </summary>
public enum GameModes
{
    Arcade,
    GoalMaster,
    PossessionMaster
}
