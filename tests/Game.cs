using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in holds one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's rink scene the way the example does.</summary>
static class Game
{
    /// <summary>A place in the friendly half, away from the faceoff.</summary>
    public static readonly Vector3 OwnCorner = new Vector3(-10, 0, -20);

    public static GManager M => GManager.Instance;

    public static PlayerControls Player => GameObject.FindObjectOfType<PlayerControls>();

    public static Transform Puck => GameObject.Find("Puck").transform;

    public static AudioSource Sound => GDK_SFXController.Instance.GetComponent<AudioSource>();

    /// <summary>A new start of the game, its saves in the given folder or a new one.</summary>
    public static void Start(string saves = null)
    {
        UnityEngine.Random.InitState(7);
        Application.persistentDataPath = saves ?? Directory.CreateTempSubdirectory().FullName;
        RinkScene.Load();
        Engine.Run(0.1f);
    }

    /// <summary>Through the menus with the buttons, to the end of the countdown.</summary>
    public static void KickOff(int mode = 1, int difficulty = 2)
    {
        Start();
        M.Play();
        M.SelectMode(mode);
        M.SelectDifficulty(difficulty);
        M.HideInstructions();
        Engine.Run(2.8f);
    }

    public static Transform UI(string path)
    {
        var t = GameObject.Find("Canvas").transform;
        foreach (var name in path.Split('/'))
            t = t.Find(name);
        return t;
    }

    public static bool Shown(string path) => UI(path).gameObject.activeSelf;

    public static string Text(string path) => UI(path).GetComponent<Text>().text;

    public static T Get<T>(object script, string field) => (T)Field(script, field).GetValue(script);

    public static void Set(object script, string field, object value) => Field(script, field).SetValue(script, value);

    private static FieldInfo Field(object script, string field) => script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);

    public static List<AI> Team(bool friendly) => Get<List<AI>>(M, friendly ? "friendlyAi" : "hostileAi");

    public static Animator Model(Component skater) => skater.transform.Find("Model").GetComponent<Animator>();

    public static void Tap()
    {
        Input.mousePosition = new Vector3(100, 100, 0);
        Input.held = true;
        Engine.Frame();
        Input.held = false;
        Engine.Frame();
    }

    /// <summary>Moves the skater to a place and puts the loose puck against it.</summary>
    public static void Feed(Component skater, Vector3 at)
    {
        skater.transform.position = at;
        Puck.position = at + skater.transform.forward * 0.6f;
        Engine.Frame();
    }

    /// <summary>Puts the loose puck into the named goal.</summary>
    public static void Shoot(string goal)
    {
        Puck.position = GameObject.Find(goal).transform.position;
        Engine.Frame();
    }

    public static bool RunUntil(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += Engine.FrameSeconds)
            Engine.Frame();
        return done();
    }
}
