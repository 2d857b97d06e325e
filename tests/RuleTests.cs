/*
 * Checks gameplay rules by running scripted matches: each scenario starts a mode with
 * Game.KickOff, advances play with Engine.Run or Engine.Frame, and asserts on match state, HUD
 * text or which dialog is shown. Several tests run more than one scenario in a row, each one
 * starting from its own KickOff.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules and branches that play rests on.</summary>
public class RuleTests
{
    [Fact]
    public void DifficultiesSetTheirFactors()
    {
        Game.Start();
        // Level n expects factors[n - 1], so level 3 expects 1.3.
        var factors = new[] { 0.85f, 1.0f, 1.3f, 1.6f };
        for (int difficulty = 1; difficulty <= 4; difficulty++)
        {
            Game.M.SelectDifficulty(difficulty);
            Assert.Equal(factors[difficulty - 1], Game.M.Difficulty);
        }
    }

    [Fact]
    public void TimedModesWinOnlyWhenAheadInTheirMeasure()
    {
        // Goal Master at 0 - 0 is a draw, and a draw loses.
        Game.KickOff(2);
        // Cutting gameTime to 0.1 lets the clock run out within the following two-second run while
        // the score is still 0 - 0.
        Game.Set(Game.M, "gameTime", 0.1f);
        Engine.Run(2);
        Assert.True(Game.Shown("LoseDialog"));
        Assert.False(Game.Shown("WinDialog"));

        // Possession Master counts possession, not goals.
        Game.KickOff(3);
        Game.Shoot("EnemyGoal");
        // Play must resume after the goal, with a limit of 6, before the puck can be fed.
        Assert.True(Game.RunUntil(() => Game.M.GameInProgress, 6));
        Game.Feed(Game.Player, Game.OwnCorner);
        Engine.Run(2.5f);
        Game.Set(Game.M, "gameTime", 0.1f);
        Engine.Run(2);
        Assert.True(Game.Shown("WinDialog"));
    }

    [Fact]
    public void GoalsCountByModeAndACarriedPuckDoesNotScore()
    {
        Game.KickOff(2);
        Game.Shoot("EnemyGoal");
        Assert.Equal("1", Game.Text("InGame/GoalCounter/HostileGoals"));

        Game.KickOff(3);
        Game.Shoot("PlayerGoal");
        Assert.Equal("2.0", Game.Text("InGame/Possession/FriendlyPossession"));
        Assert.True(Game.RunUntil(() => Game.M.GameInProgress, 6));

        var player = Game.Player;
        Game.Feed(player, Game.OwnCorner);
        // Holding the puck, the player faces negative z just 1.5 in front of EnemyGoal; the
        // asserts require play to go on.
        player.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, -1), Vector3.up);
        player.transform.position = GameObject.Find("EnemyGoal").transform.position + new Vector3(0, 0, 1.5f);
        Engine.Run(0.1f);
        Assert.True(Game.M.GameInProgress);
        Assert.Equal("0", Game.Text("InGame/Possession/HostilePossession"));
    }

    [Fact]
    public void TapsFurtherApartThanTheWindowDoNotShoot()
    {
        Game.KickOff();
        var player = Game.Player;
        Game.Feed(player, Game.OwnCorner);
        Game.Tap();
        // Half a second between taps is more than the shoot window allows, so the second tap must
        // not release the puck.
        Engine.Run(0.5f);
        Game.Tap();
        Assert.True(player.HasPuck);
        Assert.False(player.transform.Find("Right").GetComponent<Animator>().parameters.ContainsKey("Shoot"));
    }

    [Fact]
    public void ACheckDoesNotVibrateWhenVibrationIsOff()
    {
        Game.KickOff();
        Game.M.ToggleVibration();
        var player = Game.Player;
        Game.Feed(player, Game.OwnCorner);
        // Team(false)[3] is placed 1.6 to the side, close enough that a single frame takes the
        // puck away.
        Game.Team(false)[3].transform.position = player.transform.position + new Vector3(1.6f, 0, 0);
        Engine.Frame();
        Assert.False(player.HasPuck);
        Assert.Equal(0, Handheld.vibrations);
    }
}
