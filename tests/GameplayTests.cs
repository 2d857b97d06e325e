using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>One test for each thing the game does, in the order of play.</summary>
public class GameplayTests
{
    [Fact]
    public void StartShowsMainMenuWithTeamsAtFaceoffAndPlayOpensModeSelect()
    {
        Game.Start();
        Assert.True(Game.Shown("MainMenu"));
        Assert.False(Game.Shown("ModeMenu"));
        Assert.True(Game.Sound.isPlaying && Game.Sound.loop);
        Assert.Equal("MenusMusic", Game.Sound.clip.name);
        var friendlySlots = GameObject.Find("Friendly").transform;
        var hostileSlots = GameObject.Find("Hostile").transform;
        // Child 0 of Friendly is the player's place and children 1 to 5 the friendly AI places,
        // and Hostile holds six, so the order of each AI list is checked as well as the places.
        Assert.Equal(friendlySlots.GetChild(0).position, Game.Player.transform.position);
        Assert.Equal(Enumerable.Range(1, 5).Select(i => friendlySlots.GetChild(i).position), Game.Team(true).Select(ai => ai.transform.position));
        Assert.Equal(Enumerable.Range(0, 6).Select(i => hostileSlots.GetChild(i).position), Game.Team(false).Select(ai => ai.transform.position));
        Assert.Equal(GameObject.Find("Centre").transform.position, Game.Puck.position);

        // Clearing the last one-shot means the ButtonPressed sound checked below can only come
        // from Play.
        Game.Sound.lastOneShot = null;
        Game.M.Play();
        Assert.True(Game.Shown("ModeMenu"));
        Assert.False(Game.Shown("MainMenu"));
        Assert.Equal("ButtonPressed", Game.Sound.lastOneShot.name);
    }

    [Fact]
    public void EachModeSetsItsCountersAndTimerAndReportsItsName()
    {
        // Each tuple is the name reported to the ads log, whether the goal counter shows instead
        // of the possession panel, and the starting timer text; mode n reads tuple n - 1.
        var modes = new[] { ("Arcade", true, ""), ("GoalMaster", true, "60"), ("PossessionMaster", false, "60") };
        for (int mode = 1; mode <= 3; mode++)
        {
            Game.Start();
            Game.M.Play();
            Game.M.SelectMode(mode);
            var (name, goals, timer) = modes[mode - 1];
            Assert.Equal(goals, Game.Shown("InGame/GoalCounter"));
            Assert.Equal(!goals, Game.Shown("InGame/Possession"));
            Assert.Equal(timer, Game.Text("InGame/TimerPanel/GameTimer"));
            Assert.Equal("SceneLoadEvent " + name, AdsManager.Calls.Last());
            Assert.True(Game.Shown("DifficultyMenu"));
        }
    }

    [Fact]
    public void DifficultyShowsFrozenInstructionsThenTheCountdownStartsPlay()
    {
        Game.Start();
        Game.M.Play();
        Game.M.SelectMode(2);
        Game.M.SelectDifficulty(3);
        // Difficulty button 3 gives the factor 1.3, while the shown instructions hold time at
        // scale 0, so a second of Run leaves the countdown at 3.
        Assert.Equal(1.3f, Game.M.Difficulty);
        Assert.True(Game.Shown("InGame") && Game.Shown("InGame/Instructions"));
        Assert.StartsWith("The Team With Maximum Goals", Game.Text("InGame/Instructions/Box/InstructionText"));
        Assert.Equal(0, Time.timeScale);
        Engine.Run(1);
        Assert.Equal("3", Game.Text("InGame/StartCount"));

        // Once the instructions are hidden at scale 1.1, the countdown reads 2 after a second and
        // ends after 2.8 seconds in all, the span Game.KickOff also runs.
        Game.M.HideInstructions();
        Assert.Equal(1.1f, Time.timeScale);
        Assert.False(Game.Shown("InGame/Instructions"));
        Engine.Run(1);
        Assert.Equal("2", Game.Text("InGame/StartCount"));
        Assert.False(Game.M.GameInProgress);
        Engine.Run(1.8f);
        Assert.True(Game.M.GameInProgress);
        Assert.False(Game.Puck.GetComponent<Rigidbody>().isKinematic);
        Assert.True(Game.Puck.GetComponent<BoxCollider>().enabled);
        Assert.False(Game.Shown("InGame/Tutorial") || Game.Shown("InGame/StartCount"));
        Assert.Equal("HideBanner", AdsManager.Calls.Last());
    }

    [Fact]
    public void PlayerSkatesOppositeTheDragAtTheSpeedItsLengthGives()
    {
        Game.KickOff();
        var rb = Game.Player.GetComponent<Rigidbody>();
        // The mouse stays held except for one released frame per round, so each round is a fresh
        // press at (100,100), then a drag held for 0.1 seconds.
        Input.held = true;
        // The drag is in screen pixels, ten to a world unit: 3, 7, then 15 units up the screen.
        foreach (var (y, expected) in new[] { (130, 3f), (170, -3f), (250, -4f) })
        {
            Input.mousePosition = new Vector3(100, 100, 0);
            Engine.Frame();
            Input.mousePosition = new Vector3(100, y, 0);
            Engine.Run(0.1f);
            // A 3-unit drag gives +3 on z, 7 and 15 units give -3 and -4, each within 0.15; the
            // straight upward drag keeps x near 0.
            Assert.InRange(rb.velocity.z, expected - 0.15f, expected + 0.15f);
            Assert.InRange(rb.velocity.x, -0.05f, 0.05f);
            Input.held = false;
            Engine.Frame();
            Input.held = true;
        }
    }

    [Fact]
    public void DoubleTapShootsTheHeldPuckForward()
    {
        Game.KickOff();
        var player = Game.Player;
        Game.Feed(player, Game.OwnCorner);
        Assert.True(player.HasPuck);

        // Two taps 0.1 seconds apart make the double tap, which sets Shoot on the Right child's
        // animator and sends the puck faster than 9 along the player's forward.
        Game.Tap();
        Engine.Run(0.1f);
        Game.Tap();
        Assert.Equal(1, player.transform.Find("Right").GetComponent<Animator>().parameters["Shoot"]);
        Assert.False(player.HasPuck);
        var velocity = Game.Puck.GetComponent<Rigidbody>().velocity;
        Assert.True(velocity.magnitude > 9);
        Assert.True(Vector3.Distance(velocity / velocity.magnitude, player.transform.forward) < 0.05f);

        // The shot gives back the top speed that carrying the puck took: a long drag boosts again.
        Input.held = true;
        // Game.Tap leaves the mouse at (100,100), so this held frame starts a drag there and the
        // move to 250 is the 15-unit drag that gave -4 in the drag test.
        Engine.Frame();
        Input.mousePosition = new Vector3(100, 250, 0);
        Engine.Run(0.1f);
        Assert.InRange(player.GetComponent<Rigidbody>().velocity.z, -4.15f, -3.85f);
    }

    [Fact]
    public void CarriedPuckRidesAtPuckPositionUntaggedAndCountsPossession()
    {
        Game.KickOff(3);
        var player = Game.Player;
        Game.Feed(player, Game.OwnCorner);
        // A held puck is parented to PuckPosition and follows it exactly with its tag cleared,
        // while team 1 is recorded as holding it.
        Assert.Same(player.transform.Find("PuckPosition"), Game.Puck.parent);
        Engine.Run(0.5f);
        Assert.Equal(Game.Puck.parent.position, Game.Puck.position);
        Assert.Equal("Untagged", Game.Puck.tag);
        Assert.Equal(1, Game.M.TeamHasPuck);
        // 26 frames of 0.022 scaled seconds, shown with one decimal.
        Assert.Equal("0.6", Game.Text("InGame/Possession/FriendlyPossession"));
        Assert.Equal("0", Game.Text("InGame/Possession/HostilePossession"));
    }

    [Fact]
    public void AISkatersTakeFaceoffTargetsBoostAndShootFromNearTheirGoal()
    {
        Game.KickOff();
        var friendly = Game.Team(true);
        var hostile = Game.Team(false);
        Transform Target(AI ai) => Game.Get<Transform>(ai, "target");
        // At the faceoff the first three of each team go for the puck, friendly 3 to 5 mark
        // hostile AIs, hostile 3 and 4 friendly AIs, and hostile 5 the player.
        Assert.All(friendly.Take(3).Concat(hostile.Take(3)), ai => Assert.Same(Game.Puck, Target(ai)));
        Assert.All(friendly.Skip(3), ai => Assert.Equal(Faction.Hostile, Target(ai).GetComponent<AI>().Faction));
        Assert.All(hostile.Skip(3).Take(2), ai => Assert.Equal(Faction.Friendly, Target(ai).GetComponent<AI>().Faction));
        Assert.Same(Game.Player.transform, Target(hostile[5]));
        Assert.All(hostile, ai => Assert.Equal(0.5f, Game.Model(ai).parameters["Speed"]));
        Engine.Run(3);
        Assert.Contains(hostile, ai => Game.Model(ai).parameters["Speed"] == 1);

        // A free skater, not sent off after a check of its own.
        var carrier = friendly.First(ai => !ai.HaltMove && !Game.Get<bool>(ai, "hitting") && Game.Get<Transform>(ai, "tempTarget") == null);
        var goal = GameObject.Find("PlayerGoal").transform;
        // Fed at (12, 0, 20), the carrier aims at PlayerGoal and must release within 2 seconds
        // from 12.5 to 13 units off it, the puck heading at the goal.
        Game.Feed(carrier, new Vector3(12, 0, 20));
        Assert.Same(goal, Target(carrier));
        Assert.True(Game.RunUntil(() => Game.Puck.parent == null, 2));
        Assert.InRange(Vector3.Distance(carrier.transform.position, goal.position), 12.5f, 13);
        var velocity = Game.Puck.GetComponent<Rigidbody>().velocity;
        Assert.True(Vector3.Distance(velocity / velocity.magnitude, (goal.position - Game.Puck.position) / Vector3.Distance(goal.position, Game.Puck.position)) < 0.1f);

        // A hostile that takes the puck again after a release has its top speed of 8 * 1.6 cut
        // by 1; a teammate with no unique target keeps a target meanwhile.
        Game.KickOff(1, 4);
        var hostileCarrier = Game.Team(false)[0];
        Game.Feed(hostileCarrier, new Vector3(-12, 0, 20));
        // Shoot and a frame release the puck; stopping it lets the second Feed put the loose puck
        // against the same carrier, which is the take after a release.
        hostileCarrier.Shoot();
        Engine.Frame();
        Game.Puck.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Game.Feed(hostileCarrier, new Vector3(-12, 0, 20));
        var mate = Game.Team(false)[1];
        mate.UniqueTarget = null;
        Engine.Run(0.1f);
        Assert.Equal(2, Game.M.TeamHasPuck);
        Assert.InRange(Game.Get<float>(hostileCarrier, "boostSpeed"), 11.79f, 11.81f);
        Assert.NotNull(Target(mate));
    }

    [Fact]
    public void PlayerChecksAHostileThatDropsThePuckAndHitCompleteGivesTheStickBack()
    {
        Game.KickOff();
        var player = Game.Player;
        var victim = Game.Team(false)[5];
        Game.Feed(victim, new Vector3(10, 0, 10));
        Assert.Equal(2, Game.M.TeamHasPuck);
        // Set 1.5 units ahead of the player, the carrier is checked in one frame: it halts, drops
        // the puck and is thrown with a flat velocity against its own forward.
        victim.transform.position = player.transform.position + player.transform.forward * 1.5f;
        Engine.Frame();
        Assert.True(victim.HaltMove);
        Assert.Null(Game.Puck.parent);
        Assert.Equal(0, Game.M.TeamHasPuck);
        var thrown = victim.GetComponent<Rigidbody>().velocity;
        Assert.True(thrown.x * victim.transform.forward.x + thrown.z * victim.transform.forward.z < 0);
        // The checker plays HitOther, sets Hit and turns IK off; 0.6 seconds later IK is back,
        // layer 1 weighs 0 and the IK stick replaces the hand stick.
        Assert.Equal("HitOther", player.GetComponent<AudioSource>().lastOneShot.name);
        var model = Game.Model(player);
        Assert.Equal(1, model.parameters["Hit"]);
        Assert.False(player.GetComponentInChildren<IKManager>().IKActive);

        Engine.Run(0.6f);
        Assert.True(player.GetComponentInChildren<IKManager>().IKActive);
        Assert.Equal(0, model.layerWeights[1]);
        Assert.True(player.transform.Find("Right").Find("IKStick").gameObject.activeSelf);
        Assert.False(player.transform.Find("Right").Find("HandStick").gameObject.activeSelf);
    }

    [Fact]
    public void HostileChecksThePlayerAndOpposingAIsCheckEachOther()
    {
        Game.KickOff();
        var player = Game.Player;
        Game.Feed(player, Game.OwnCorner);
        var checker = Game.Team(false)[3];
        // Hostile 3 set 1.6 units beside the puck-carrying player checks it in one frame: halt,
        // lost puck, Hit sound and one vibration.
        checker.transform.position = player.transform.position + new Vector3(1.6f, 0, 0);
        Engine.Frame();
        Assert.True(player.HaltMove);
        Assert.False(player.HasPuck);
        Assert.Equal("Hit", player.GetComponent<AudioSource>().lastOneShot.name);
        Assert.Equal(1, Handheld.vibrations);

        var carrier = Game.Team(true)[4];
        Game.Feed(carrier, new Vector3(10, 0, 0));
        Assert.Equal(1, Game.M.TeamHasPuck);
        // The same check on friendly AI 4 halts it and frees the puck but adds no vibration.
        Game.Team(false)[4].transform.position = carrier.transform.position + new Vector3(1.6f, 0, 0);
        Engine.Frame();
        Assert.True(carrier.HaltMove);
        Assert.Null(Game.Puck.parent);
        Assert.Equal(1, Handheld.vibrations);

        // A hostile that stays against a player without the puck checks it once when the
        // player's halt ends, however many delayed checks it rolled meanwhile.
        Game.KickOff();
        // HaltMove is set by hand, so the halt starts without any check, and the marker stands at
        // the 1.6 units that set off the checks above.
        Game.Player.HaltMove = true;
        var marker = Game.Team(false)[5];
        marker.transform.position = Game.Player.transform.position + new Vector3(1.6f, 0, 0);
        Engine.Run(0.6f);
        Assert.Equal(1, Game.Model(marker).parameters["Hit"]);
    }

    [Fact]
    public void BoardsHaltASkaterAndThrowItBack()
    {
        Game.KickOff();
        var player = Game.Player;
        var rb = player.GetComponent<Rigidbody>();
        // Set at z 28.8, against the boards, the player must be halted within a second.
        player.transform.position = new Vector3(10, 0, 28.8f);
        Assert.True(Game.RunUntil(() => player.HaltMove, 1));
        // Thrown back faster than the cap of boost speed 4 that holds when not halted.
        Assert.True(rb.velocity.z < -10);
        Engine.Run(0.3f);
        Assert.False(player.HaltMove);
        Assert.True(rb.velocity.magnitude <= 4.01f);
    }

    [Fact]
    public void ArcadeGoalsCountToFiveWithFaceoffsBetweenAndAdsAtTheThirdAndSixth()
    {
        Game.KickOff();
        // A shot into PlayerGoal scores for the friendly side: counter 1 / 5, goal camera, play
        // stopped, GameState 1 on the player's model and 2 on a hostile's.
        Game.Shoot("PlayerGoal");
        Assert.Equal("1 / 5", Game.Text("InGame/GoalCounter/FriendlyGoals"));
        Assert.Equal("FriendlyGoalCamera", GameObject.FindObjectOfType<Camera>().name);
        Assert.False(Game.M.GameInProgress);
        Assert.Equal(1, Game.Model(Game.Player).parameters["GameState"]);
        Assert.Equal(2, Game.Model(Game.Team(false)[0]).parameters["GameState"]);
        // 2.8 seconds later the next faceoff stands ready: play camera, puck at Centre, 11 AI
        // skaters and the countdown back at 3.
        Engine.Run(2.8f);
        Assert.Equal("PlayCamera", GameObject.FindObjectOfType<Camera>().name);
        Assert.Equal(GameObject.Find("Centre").transform.position, Game.Puck.position);
        Assert.Equal(11, GameObject.FindGameObjectsWithTag("AI").Length);
        Assert.Equal("3", Game.Text("InGame/StartCount"));

        // Counting LevelSelection ad calls after each goal: with the first, the loop scores goals
        // 2 to 6, and the count steps up at goal 3 and goal 6, giving 0, 1, 1, 1, 2.
        var ads = new System.Collections.Generic.List<int>();
        foreach (var goal in new[] { "EnemyGoal", "PlayerGoal", "PlayerGoal", "PlayerGoal", "PlayerGoal" })
        {
            Assert.False(Game.Shown("WinDialog"));
            Assert.True(Game.RunUntil(() => Game.M.GameInProgress, 6));
            Game.Shoot(goal);
            ads.Add(AdsManager.Calls.Count(c => c.EndsWith("LevelSelection")));
        }
        Assert.Equal("1 / 5", Game.Text("InGame/GoalCounter/HostileGoals"));
        Assert.Equal("5 / 5", Game.Text("InGame/GoalCounter/FriendlyGoals"));
        Assert.Equal(new[] { 0, 1, 1, 1, 2 }, ads);
        Engine.Run(1.6f);
        Assert.True(Game.Shown("WinDialog"));
    }

    [Fact]
    public void TimedGoalMasterEndsAtZeroWithTheResultOfTheGoals()
    {
        Game.KickOff(2);
        // One friendly goal, then up to 150 seconds until a result dialog shows with the timer at
        // 0.
        Game.Shoot("PlayerGoal");
        Assert.True(Game.RunUntil(() => Game.Shown("WinDialog") || Game.Shown("LoseDialog"), 150));
        Assert.Equal("0", Game.Text("InGame/TimerPanel/GameTimer"));
        // The AI skaters may score meanwhile, so the result is worked out from the counters: a win
        // needs more friendly than hostile goals.
        bool won = int.Parse(Game.Text("InGame/GoalCounter/FriendlyGoals")) > int.Parse(Game.Text("InGame/GoalCounter/HostileGoals"));
        Assert.Equal(won, Game.Shown("WinDialog"));
        Assert.Equal(won ? "LevelComplete" : "LevelFailed", Game.Sound.lastOneShot.name);
        Assert.Contains(won ? "LevelCompletedEvent 1" : "LevelFailedEvent 1", AdsManager.Calls);
        Engine.Run(0.5f);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void PauseFreezesPlayWithAnAdAndResumes()
    {
        Game.KickOff();
        // Pausing freezes time at scale 0 and logs an interstitial ad, so half a second of Run
        // leaves the player in place; resuming restores 1.1.
        Game.M.PauseGame(true);
        Assert.True(Game.Shown("PauseDialog"));
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("ShowAds 2 True Interstitial GamePlay", AdsManager.Calls.Last());
        var at = Game.Player.transform.position;
        Engine.Run(0.5f);
        Assert.Equal(at, Game.Player.transform.position);

        Game.M.PauseGame(false);
        Assert.False(Game.Shown("PauseDialog"));
        Assert.Equal(1.1f, Time.timeScale);
        Engine.Run(0.2f);
        Assert.NotEqual(at, Game.Player.transform.position);
    }

    [Fact]
    public void RestartZeroesTheMatchAndStartsOverFromTheInstructions()
    {
        Game.KickOff(2);
        // A goal and the following faceoff come first, so Restart has a score and a paused game to
        // undo.
        Game.Shoot("PlayerGoal");
        Assert.True(Game.RunUntil(() => Game.M.GameInProgress, 6));
        Game.M.PauseGame(true);
        Game.M.Restart();
        // 0.1 seconds after Restart the goals read 0, the timer 60, the dialogs are hidden, the
        // instructions and countdown are back and the player is on its slot.
        Engine.Run(0.1f);
        Assert.Equal("0", Game.Text("InGame/GoalCounter/FriendlyGoals"));
        Assert.Equal("60", Game.Text("InGame/TimerPanel/GameTimer"));
        Assert.False(Game.Shown("PauseDialog") || Game.Shown("WinDialog") || Game.Shown("LoseDialog"));
        Assert.True(Game.Shown("InGame/Instructions"));
        Assert.Equal("3", Game.Text("InGame/StartCount"));
        Assert.Equal(GameObject.Find("Friendly").transform.GetChild(0).position, Game.Player.transform.position);
        Assert.Equal(11, GameObject.FindGameObjectsWithTag("AI").Length);
        Game.M.HideInstructions();
        Engine.Run(2.8f);
        Assert.True(Game.M.GameInProgress);
    }

    [Fact]
    public void MainMenuLoadsTheLoadingScreenOnce()
    {
        Game.KickOff();
        Game.M.PauseGame(true);
        // Called from the pause, MainMenu loads LoadingScreen and puts the time scale back from 0
        // to 1.1.
        Game.M.MainMenu();
        Assert.Equal("LoadingScreen", SceneManager.loadedScene);
        Assert.Equal(1.1f, Time.timeScale);
        // Clearing the scene and sound first shows the second call loads nothing and plays no
        // button sound.
        SceneManager.loadedScene = null;
        Game.Sound.lastOneShot = null;
        Game.M.MainMenu();
        Assert.Null(SceneManager.loadedScene);
        Assert.Null(Game.Sound.lastOneShot);
    }

    [Fact]
    public void SettingsToggleTheirIconsAndAreReadBackAtTheNextStart()
    {
        // One saves folder serves every start, so each new Start reads back what the two toggles
        // wrote.
        var saves = System.IO.Directory.CreateTempSubdirectory().FullName;
        Game.Start(saves);
        Game.M.ToggleVibration();
        Game.M.ToggleSound();
        for (int start = 0; start < 2; start++)
        {
            Assert.False(SaveData.Instance.Vibration);
            Assert.Equal("VibrationOff", Game.UI("Settings/VibrationIcon").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.True(SaveData.Instance.Sound && AudioListener.pause);
            Assert.Equal("SoundIcon0", Game.UI("Settings/SoundIcon").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Game.Start(saves);
        }
    }

    [Fact]
    public void IKPutsLookAndHandsOnTheirTargetsExceptDuringAHit()
    {
        Game.KickOff();
        var player = Game.Player;
        var anim = Game.Model(player);
        var stick = player.transform.Find("Right").Find("IKStick");
        // After a frame the look-at and hand IK goals sit on LookPoint and the IK stick's hand
        // targets, the left hand at weight 1.
        Engine.Frame();
        Assert.Equal(player.transform.Find("LookPoint").position, anim.lookAtPosition);
        Assert.Equal(stick.Find("LeftHandTarget").position, anim.ikPositions[AvatarIKGoal.LeftHand]);
        Assert.Equal(stick.Find("RightHandTarget").position, anim.ikPositions[AvatarIKGoal.RightHand]);
        Assert.Equal(1, anim.ikWeights[AvatarIKGoal.LeftHand]);

        // Hostile 5 placed 1.5 units ahead brings on a hit, and the look position stays frozen for
        // 0.2 seconds while LookPoint moves, following it again by 0.6.
        Game.Team(false)[5].transform.position = player.transform.position + player.transform.forward * 1.5f;
        Engine.Frame();
        var held = anim.lookAtPosition;
        Engine.Run(0.2f);
        Assert.Equal(held, anim.lookAtPosition);
        Assert.NotEqual(held, player.transform.Find("LookPoint").position);
        Engine.Run(0.4f);
        Assert.Equal(player.transform.Find("LookPoint").position, anim.lookAtPosition);
    }
}
