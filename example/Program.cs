// Plays a scene file against the mod as the game and its loader would: world lines build the world, action lines are the
// player's, and after each action one status line is read from the world.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using FybCommon;
using UnityEngine;
using UnityEngine.InputSystem;
using VacuumHost;

Host.Start();
var model = Host.Item.Model();
Console.WriteLine($"registered {Host.Item.Name}; its world model {model.name} has {model.transform.childCount} parts");
UnityEngine.Object.Destroy(model);

// Lines are trimmed first, so indented lines work and blank lines or lines starting with # are
// skipped.
foreach (var line in File.ReadAllLines(args[0]).Select(l => l.Trim()).Where(l => l != "" && !l.StartsWith('#')))
{
    var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Numbers are parsed with the invariant culture, so a decimal point reads the same on any
    // machine. V reads three words in a row as x, y, z: "wall 0 1 4 4 2 0.2" gives V(1) = (0, 1,
    // 4) and V(4) = (4, 2, 0.2).
    float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
    Vector3 V(int i) => new(F(i), F(i + 1), F(i + 2));
    switch (w[0])
    {
        // The world-building lines use continue, so they print no status line; only action lines
        // reach the report below.
        case "trash": Host.Drop(w[1], V(2)); continue;
        case "bag": Host.Drop("bag", V(1)); continue;
        case "wall": Host.Wall(V(1), V(4)); continue;
        case "devkeys": FortifyApi.DevKeys = w[1] == "on"; break;
        case "spill": Host.Spill(); break;
        case "away": Host.Run(F(1), held: false); break;
        case "scene": Host.Mod.OnSceneWasLoaded(1, "Next"); break;
        // hold presses the mouse button, pad the trigger, and menu the button with the cursor
        // showing; wait presses nothing. All three are released after the run, so every action
        // line starts from no input.
        case "hold" or "pad" or "wait" or "menu":
            Mouse.current.leftButton.isPressed = w[0] is "hold" or "menu";
            Gamepad.current.rightTrigger.isPressed = w[0] == "pad";
            Cursor.visible = w[0] == "menu";
            Host.Run(F(1));
            Mouse.current.leftButton.isPressed = Gamepad.current.rightTrigger.isPressed = Cursor.visible = false;
            break;
        default: throw new FormatException("unknown scene line: " + line);
    }
    var hum = GameObject.Find("VAC_Audio").GetComponent<AudioSource>();
    var hud = string.Join(" / ", GUI.Drawn.Where(t => t != ""));
    // Each trash item prints as its ID followed directly by its position.
    var trash = string.Join(" ", Host.Trash._trashItems.Select(t => t.ID + t.transform.position));
    Console.WriteLine($"{line,-12} held={GameObject.Find("VAC_Held") != null} hum={(hum.isPlaying ? "on pitch " + hum.pitch.ToString("F2", CultureInfo.InvariantCulture) : "off")} "
        + $"hud=[{hud}] trash {Host.Trash._trashItems.Count}: {trash}");
}
