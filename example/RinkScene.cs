/*
 * Builds the rink in code for Engine. It clears the last scene, then makes the two AI skater
 * prefabs, the player, the puck, the boards, the goals, the cameras, the formation slots and the
 * UI canvas. It then wires them into GManager by writing its fields by name. All of this happens
 * before any frame runs, so every field is in place when Engine.Frame first calls the scripts'
 * Start. The prefabs are taken out of the scene, so they run no scripts and take no part in
 * physics until cloned.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rink scene, built as the engine loads it: the objects, their components and the values
/// the scene sets. The example and the tests both load it. The art (sprites, clips) is blank.
/// </summary>
public static class RinkScene
{
    public static void Load()
    {
        // Reset also raises Application.quitting, which clears the recorded ad calls and drops the
        // cached SaveData, so a second Load starts from nothing.
        Engine.Reset();
        // Prefab removes the skater and all its children from the live object list; the faction is
        // written on the prefab itself, before anything is cloned from it.
        var friendlyPrefab = Engine.Prefab(Skater<AI>("FriendlySkater", "AI"));
        Set(friendlyPrefab.GetComponent<AI>(), "faction", Faction.Friendly);
        var hostilePrefab = Engine.Prefab(Skater<AI>("HostileSkater", "AI"));
        Set(hostilePrefab.GetComponent<AI>(), "faction", Faction.Hostile);
        // Unlike the AI skaters, the player stays in the scene; its speed is 3.
        Set(Skater<PlayerControls>("Player", "Player").GetComponent<PlayerControls>(), "speed", 3f);

        var puck = new GameObject("Puck") { tag = "Puck" };
        // Being kinematic, the puck is skipped by the physics step and moves only through its
        // transform; its box is disabled, so it overlaps nothing, goals included, until a script
        // enables it.
        Body(puck, 1, 0.5f).isKinematic = true;
        puck.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        puck.GetComponent<BoxCollider>().enabled = false;

        // The rink is 30 wide (x) and 60 long (z), inside boards that push back as hard as a check.
        Board("NorthBoard", new Vector3(0, 0, 35), new Vector3(50, 10, 10));
        // Inner faces: 35 - 10/2 = 30 for North and South, and 20 - 10/2 = 15 for East and West;
        // the 50 and 80 lengths make the boards meet past the corners.
        Board("SouthBoard", new Vector3(0, 0, -35), new Vector3(50, 10, 10));
        Board("EastBoard", new Vector3(20, 0, 0), new Vector3(10, 10, 80));
        Board("WestBoard", new Vector3(-20, 0, 0), new Vector3(10, 10, 80));
        // Each goal trigger spans x from -3 to 3 and z from 1 short of to 1 past ±28, inside the
        // 30 line; PlayerGoal, at +z where the hostile slots stand, gets friendlyGoal true.
        Goal("PlayerGoal", 28, true);
        Goal("EnemyGoal", -28, false);

        // Only PlayCamera is tagged MainCamera and the two goal cameras start inactive, so
        // Camera.main finds the play camera; GManager receives the three in this order.
        var cams = new[] { new GameObject("PlayCamera") { tag = "MainCamera" }, new GameObject("FriendlyGoalCamera"), new GameObject("HostileGoalCamera") };
        foreach (var cam in cams)
            cam.AddComponent<Camera>();
        cams[1].SetActive(false);
        cams[2].SetActive(false);
        var sound = new GameObject("SFXController");
        sound.AddComponent<GDK_SFXController>();
        // GDK_SFXController plays on the AudioSource of its own object, so both go on one object.
        sound.AddComponent<AudioSource>();

        // Friendly slots face the hostile end (+z), hostile slots face back; child 2 is the centre.
        var positions = new GameObject("Positions");
        // Sibling order matters: Friendly is child 0, Hostile child 1, Centre child 2.
        var friendlySlots = Child(positions, "Friendly", Vector3.zero);
        var hostileSlots = Child(positions, "Hostile", Vector3.zero);
        Child(positions, "Centre", Vector3.zero);
        // Each row is an x offset and a distance from the centre line.
        float[,] slots = { { 0, 4 }, { -5, 7 }, { 5, 7 }, { -8, 14 }, { 8, 14 }, { 0, 20 } };
        for (int i = 0; i < 6; i++)
        {
            // Friendly slots lie behind the centre at negative z, and hostile ones mirror them at
            // positive z. Row 5 puts friendly Slot5 at (0, 0, -20) and hostile Slot5 at (0, 0,
            // 20).
            Child(friendlySlots, "Slot" + i, new Vector3(slots[i, 0], 0, -slots[i, 1]));
            // Hostile slots are turned to face -z; friendly slots keep the identity rotation,
            // facing +z.
            Child(hostileSlots, "Slot" + i, new Vector3(slots[i, 0], 0, slots[i, 1])).transform.rotation =
                Quaternion.LookRotation(new Vector3(0, 0, -1), Vector3.up);
        }

        var canvas = new GameObject("Canvas");
        // The four menus all start active here; index 3 is the in-game panel that holds the
        // counters and the countdown.
        var menus = new[] { Child(canvas, "MainMenu", Vector3.zero), Child(canvas, "ModeMenu", Vector3.zero), Child(canvas, "DifficultyMenu", Vector3.zero), Child(canvas, "InGame", Vector3.zero) };
        var inGame = menus[3];
        var goalCounter = Child(inGame, "GoalCounter", Vector3.zero);
        var possession = Child(inGame, "Possession", Vector3.zero);
        var instructions = Child(inGame, "Instructions", Vector3.zero);
        var tutorial = Child(inGame, "Tutorial", Vector3.zero);
        var dialogs = new[] { Child(canvas, "WinDialog", Vector3.zero), Child(canvas, "LoseDialog", Vector3.zero), Child(canvas, "PauseDialog", Vector3.zero) };
        var startCount = Text(inGame, "StartCount");
        // These start with activeSelf false, so the example's screen listing leaves them out until
        // a script shows them.
        foreach (var hidden in new[] { instructions, tutorial, startCount.gameObject, dialogs[0], dialogs[1], dialogs[2] })
            hidden.SetActive(false);
        var settings = Child(canvas, "Settings", Vector3.zero);

        var manager = new GameObject("GManager").AddComponent<GManager>();
        Set(manager, "hostilePrefab", hostilePrefab);
        Set(manager, "friendlyPrefab", friendlyPrefab);
        Set(manager, "positionHolder", positions.transform);
        Set(manager, "puck", puck.transform);
        // The timer text is made inside TimerPanel and the panel is hidden, so the text stays
        // activeSelf but is not active in the hierarchy until the panel is shown.
        var timer = Text(Child(inGame, "TimerPanel", Vector3.zero), "GameTimer");
        timer.transform.parent.gameObject.SetActive(false);
        // Each name below must match a field that GManager declares, spelled as it is there. A
        // name with no such field makes GetField return null, and the SetValue call then throws.
        Set(manager, "gameTimerTxt", timer);
        Set(manager, "goalCounterParent", goalCounter);
        Set(manager, "possessionTimerParent", possession);
        Set(manager, "friendlyGoalTxt", Text(goalCounter, "FriendlyGoals"));
        Set(manager, "hostileGoalTxt", Text(goalCounter, "HostileGoals"));
        Set(manager, "friendlyPossessionTxt", Text(possession, "FriendlyPossession"));
        Set(manager, "hostilePossesionTxt", Text(possession, "HostilePossession"));
        Set(manager, "instructionTxt", Text(Child(instructions, "Box", Vector3.zero), "InstructionText"));
        Set(manager, "startCount", startCount);
        Set(manager, "tut", tutorial);
        Set(manager, "menu", menus);
        Set(manager, "cams", cams);
        Set(manager, "winDialog", dialogs[0]);
        Set(manager, "looseDialog", dialogs[1]);
        Set(manager, "pauseDialog", dialogs[2]);
        Set(manager, "Vibration", Child(settings, "VibrationIcon", Vector3.zero).AddComponent<Image>());
        Set(manager, "Sound", Child(settings, "SoundIcon", Vector3.zero).AddComponent<Image>());
        // Index 0 is the off sprite and index 1 the on one, going by their names.
        Set(manager, "VibrationStates", new[] { new Sprite { name = "VibrationOff" }, new Sprite { name = "VibrationOn" } });
        Set(manager, "SoundStates", new[] { new Sprite { name = "SoundIcon0" }, new Sprite { name = "SoundIcon1" } });
    }

    /// <summary>A skater: body and reach colliders, the model with its animator and IK before
    /// "Right" with the stick's animator and both sticks, and "PuckPosition" in front.</summary>
    private static GameObject Skater<T>(string name, string tag) where T : MonoBehaviour
    {
        var skater = new GameObject(name) { tag = tag };
        var script = skater.AddComponent<T>();
        // Mass 10 against the puck's 1. A drag of 1 takes 1 - 1 * 0.02 off each step, so the
        // skater keeps 98% of its speed per 0.02 s frame.
        Body(skater, 10, 1);
        skater.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        // The reach trigger's extents are 1.2 on every axis, so with the puck's 0.25 it overlaps
        // an enabled puck whenever that puck is within 1.45 on x, y and z.
        var reach = skater.AddComponent<SphereCollider>();
        reach.isTrigger = true;
        reach.radius = 1.2f;
        skater.AddComponent<AudioSource>();
        var model = Child(skater, "Model", Vector3.zero);
        // The Hit trigger schedules HitComplete half a scaled second later and sends it to the
        // Model object only, so the behaviour that handles it must sit on Model.
        model.AddComponent<Animator>().events["Hit"] = ("HitComplete", 0.5f);
        var ik = model.AddComponent<IKManager>();
        var right = Child(skater, "Right", new Vector3(0.4f, 0, 0));
        right.AddComponent<Animator>();
        var handStick = Child(right, "HandStick", new Vector3(0, 0.5f, 0.5f));
        // The hand stick starts hidden and the IK stick shown, both at the same spot under Right.
        handStick.SetActive(false);
        var ikStick = Child(right, "IKStick", new Vector3(0, 0.5f, 0.5f));
        Child(skater, "PuckPosition", new Vector3(0, 0, 1.5f));
        // The IK targets are a look point 1.6 up and 5 ahead, plus two hand targets parented to
        // the IK stick so the hands follow it.
        Set(ik, "point", Child(skater, "LookPoint", new Vector3(0, 1.6f, 5)).transform);
        Set(ik, "leftHand", Child(ikStick, "LeftHandTarget", new Vector3(0, 0.4f, -0.3f)).transform);
        Set(ik, "rightHand", Child(ikStick, "RightHandTarget", new Vector3(0, 0.1f, 0.3f)).transform);
        // Set looks fields up on the runtime type, so both AI and PlayerControls must declare
        // handHockey, ikHockey, hitClip and hitOther.
        Set(script, "handHockey", handStick);
        Set(script, "ikHockey", ikStick);
        Set(script, "hitClip", new AudioClip { name = "Hit" });
        Set(script, "hitOther", new AudioClip { name = "HitOther" });
        return skater;
    }

    private static Rigidbody Body(GameObject g, float mass, float drag)
    {
        var rb = g.AddComponent<Rigidbody>();
        rb.mass = mass;
        rb.drag = drag;
        rb.useGravity = false;
        // Freezing Y keeps bodies on the ice plane, since the physics step drops the vertical part
        // of each move; gravity is off as well.
        rb.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        return rb;
    }

    private static void Board(string name, Vector3 position, Vector3 size)
    {
        var board = new GameObject(name);
        board.transform.position = position;
        board.AddComponent<BoxCollider>().size = size;
        Set(board.AddComponent<Wall>(), "forceMult", 20f);
    }

    private static void Goal(string name, float z, bool friendlyGoal)
    {
        var goal = new GameObject(name);
        goal.transform.position = new Vector3(0, 0, z);
        var trigger = goal.AddComponent<BoxCollider>();
        trigger.size = new Vector3(6, 2, 2);
        trigger.isTrigger = true;
        // global:: is needed because inside RinkScene the name Goal means this method, not the
        // Goal class.
        Set(goal.AddComponent<global::Goal>(), "friendlyGoal", friendlyGoal);
    }

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = localPosition;
        return child;
    }

    private static Text Text(GameObject parent, string name) => Child(parent, name, Vector3.zero).AddComponent<Text>();

    /// <summary>Sets a serialized field, as the scene file does.</summary>
    private static void Set(object component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);
}
