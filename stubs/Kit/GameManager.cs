// Stand-in for the studio kit's game manager: only what the game calls.
public class GameManager
{
    public static GameManager Instance { get; } = new GameManager();

    public bool IsSFXControllerAvailable() => GDK_SFXController.Instance != null;
}
