// Stand-in for the studio kit's ads manager, an ad service: it shows no ads and keeps each call,
// in order, so a run can see what the game reported.
using System.Collections.Generic;
using UnityEngine;

public static class AdsManager
{
    public static readonly List<string> Calls = new List<string>();

    static AdsManager() => Application.quitting += Calls.Clear;

    public static void SceneLoadEvent(string scene) => Calls.Add("SceneLoadEvent " + scene);

    public static void HideBanner() => Calls.Add("HideBanner");

    public static void LevelCompletedEvent(int level) => Calls.Add("LevelCompletedEvent " + level);

    public static void LevelFailedEvent(int level) => Calls.Add("LevelFailedEvent " + level);

    public static void ShowAds(int sequenceID, bool isActiveAd, AdTypes adType, Scenes scene) =>
        Calls.Add($"ShowAds {sequenceID} {isActiveAd} {adType} {scene}");
}
