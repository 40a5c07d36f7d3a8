// Stand-in for FybCommon, the maker's shared library: the API of the host mod that owns held items, with its input,
// IMGUI and primitive-model helpers, drawn and built through the engine's stand-in.
using System;
using System.Collections.Generic;
using Il2CppScheduleOne.PlayerScripts;
using UnityEngine;

namespace FybCommon;

/// <summary>Called by the host each frame the item is held.</summary>
public delegate bool HoldingHandler(ItemSpec spec, Camera cam, Player player, out string hint);

public sealed class ItemSpec
{
    public string Name;
    public Func<GameObject> Model;
    public HoldingHandler Holding;
}

public static class FortifyApi
{
    /// <summary>The dev keys setting, off until the player turns it on.</summary>
    public static bool DevKeys;
    /// <summary>The registered items, which the host reads.</summary>
    public static readonly List<ItemSpec> Items = new();
    static readonly Dictionary<string, Material> Mats = new();

    public static void Register(ItemSpec spec) => Items.Add(spec);
    public static bool KeyHeld(KeyCode key) => Input.GetKey(key);
    public static bool KeyDown(KeyCode key) => Input.GetKeyDown(key);
    // Colour, size, anchor and the flag only style what is drawn, and the engine's stand-in keeps no style.
    public static void UiFill(Rect r, Color c) => GUI.Box(r, "");
    public static void UiText(Rect r, string text, int size, Color c, TextAnchor anchor, bool flag) => GUI.Label(r, text);

    // The engine's stand-in renders nothing, so a material keeps only its name.
    public static Material Mat(string name, Color c, float metallic, float smoothness)
    {
        if (!Mats.TryGetValue(name, out var m))
            Mats[name] = m = new Material { name = name };
        return m;
    }

    public static GameObject Part(Transform parent, PrimitiveType type, Vector3 pos, Vector3 scale, Material m, Vector3? euler, bool collider, string name)
    {
        var go = GameObject.CreatePrimitive(type);
        if (name != null) go.name = name;
        go.transform.SetParent(parent, false);
        go.transform.localPosition = pos;
        go.transform.localScale = scale;
        if (euler is { } e) go.transform.localRotation = Quaternion.Euler(e.x, e.y, e.z);
        go.GetComponent<Renderer>().material = m;
        if (!collider) UnityEngine.Object.Destroy(go.GetComponent<Collider>());
        return go;
    }
}
