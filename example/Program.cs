// The start: plays the engine's part. It loads the rink scene, then reads one command a line from
// standard input, turning touches into input, button clicks into GManager calls, and waits into
// frames. See the README for the commands.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

RinkScene.Load();
// Run(0.1f) is Math.Round(0.1 / 0.02) = 5 frames, so every script's Start has run before the first
// command is read.
Engine.Run(0.1f);
string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    // Blank lines and lines starting with # are skipped without being echoed.
    if (line.Length == 0 || line.StartsWith('#'))
        continue;
    Console.WriteLine("> " + line);
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words[0])
    {
        case "click":
            // The word after click must be the exact name of a public GManager method; a name that
            // matches none prints "no button".
            var method = typeof(GManager).GetMethod(words[1]);
            if (method == null)
                Console.WriteLine("no button " + words[1]);
            else
                method.Invoke(GManager.Instance, words.Length < 3 ? null : new[] { Convert.ChangeType(words[2], method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
            break;
        case "press":
        case "drag":
        case "tap":
            // Each of these holds the button at the given pixel position for one frame. The first
            // held frame reports a button down; later ones, as in a drag, report neither down nor
            // up.
            Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
            Input.held = true;
            Engine.Frame();
            // A tap is two frames: one pressed, then one released, which reports the button up.
            if (words[0] == "tap")
                goto case "release";
            break;
        case "release":
            Input.held = false;
            Engine.Frame();
            break;
        case "wait":
            // Seconds become whole frames of 0.02 s, so "wait 1" runs 50 frames.
            Engine.Run(Number(words[1]));
            break;
        case "show":
            Show();
            break;
        default:
            Console.WriteLine("unknown command " + words[0]);
            break;
    }
}

static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

static void Show()
{
    Console.WriteLine("screen:");
    ShowUI(GameObject.Find("Canvas").transform, "  ");
    Console.WriteLine("camera: " + GameObject.FindObjectOfType<Camera>().name);
    Console.WriteLine("time scale: " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
    var player = GameObject.FindObjectOfType<PlayerControls>();
    Console.WriteLine($"player: at {player.transform.position}, velocity {player.GetComponent<Rigidbody>().velocity}, has puck {player.HasPuck}");
    var puck = GameObject.Find("Puck").transform;
    // The carrier is read from the puck's grandparent, which fits a puck parented to a skater's
    // PuckPosition child.
    Console.WriteLine($"puck: at {puck.position}, held by {(puck.parent == null ? "nobody" : puck.parent.parent.name)}, tag {puck.tag}; team with puck {GManager.Instance.TeamHasPuck}");
    // Only the cloned AI skaters carry the AI tag; the player is tagged Player and isn't counted.
    var skaters = GameObject.FindGameObjectsWithTag("AI").Select(g => g.GetComponent<AI>().Faction).ToList();
    Console.WriteLine($"skaters: friendly {skaters.Count(f => f == Faction.Friendly)}, hostile {skaters.Count(f => f == Faction.Hostile)}");
    Console.WriteLine($"vibration {SaveData.Instance.Vibration} (icon {GameObject.Find("VibrationIcon").GetComponent<Image>().sprite.name}), " +
                      $"sound {SaveData.Instance.Sound} (icon {GameObject.Find("SoundIcon").GetComponent<Image>().sprite.name}), listener paused {AudioListener.pause}, vibrations {Handheld.vibrations}");
    var audio = GDK_SFXController.Instance.GetComponent<AudioSource>();
    Console.WriteLine($"music: {(audio.isPlaying ? audio.clip.name : "none")}; last sound: {audio.lastOneShot?.name ?? "none"}; scene loaded: {SceneManager.loadedScene ?? "none"}");
    Console.WriteLine("ads: " + string.Join(", ", AdsManager.Calls));
}

static void ShowUI(Transform t, string indent)
{
    // Only children active on their own are printed and descended into, so a hidden panel hides
    // its whole subtree.
    foreach (var child in Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.gameObject.activeSelf))
    {
        var text = child.GetComponent<Text>();
        // A Text's line breaks become spaces so each object stays on one output line.
        Console.WriteLine(indent + child.name + (text != null ? ": " + text.text.Replace("\n", " ") : ""));
        ShowUI(child, indent + "  ");
    }
}
