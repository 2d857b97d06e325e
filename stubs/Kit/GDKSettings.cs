// Stand-in for the studio kit's settings: the fade time and one ad row per scene.
public enum Scenes
{
    LevelSelection,
    GamePlay,
    LoadingScreen
}

public enum AdTypes
{
    Interstitial
}

public static class GDKSettings
{
    // One row per scene, in the order of Scenes.
    private static readonly (int sequenceID, bool adStatus, AdTypes adType)[] sceneAds =
    {
        (1, true, AdTypes.Interstitial),
        (2, true, AdTypes.Interstitial),
        (3, false, AdTypes.Interstitial)
    };

    public static float GetFadeDuration() => 0.5f;

    public static int GetCurrentSceneSequenceID(Scenes scene) => sceneAds[(int)scene].sequenceID;

    public static bool GetCurrentSceneAdStatus(Scenes scene) => sceneAds[(int)scene].adStatus;

    public static AdTypes GetCurrentSceneAdType(Scenes scene) => sceneAds[(int)scene].adType;
}
