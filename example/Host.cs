using System;
using System.Linq;
using System.Reflection;
using FybCommon;
using Il2CppScheduleOne.PlayerScripts;
using Il2CppScheduleOne.Trash;
using MelonLoader;
using UnityEngine;
using UnityEngine.InputSystem;

namespace VacuumHost;

/// <summary>What the game, its loader and the item API do for the mod, and no more: a player with a camera and a trash
/// manager, the mod started from its MelonInfo, and frames at 60 a second. The example and the tests share it.</summary>
public static class Host
{
    public const float Step = 1f / 60f;
    public static MelonMod Mod;
    public static ItemSpec Item;
    public static Camera Cam;
    public static Player Player;
    public static TrashManager Trash;
    static GameObject _world;

    /// <summary>A new world and a newly started mod; the world before it is destroyed.</summary>
    public static void Start()
    {
        UnityEngine.Object.Destroy(_world);
        _world = new GameObject("World");
        Player = Add<Player>("Player", _world.transform, Vector3.zero);
        var pc = Add<PlayerCamera>("Camera", Player.transform, new Vector3(0f, 1.6f, 0f));
        Cam = pc.Camera = pc.gameObject.AddComponent<Camera>();
        Trash = Add<TrashManager>("TrashManager", _world.transform, Vector3.zero);
        foreach (var id in new[] { "cup", "can", "wrapper", "bag" })
        {
            TrashItem p = id == "bag" ? Add<TrashBag>(id, Trash.transform, Vector3.zero) : Add<TrashItem>(id, Trash.transform, Vector3.zero);
            p.ID = id;
            p.transform.localScale = Vector3.one * (id == "bag" ? 0.4f : 0.15f);
            Trash.TrashPrefabs.Add(p);
        }
        Cursor.visible = false;
        Mouse.current = new Mouse();
        Gamepad.current = new Gamepad();
        Input.Held.Clear();
        FortifyApi.DevKeys = false;
        FortifyApi.Items.Clear();

        var info = Assembly.Load("VacuumMod").GetCustomAttribute<MelonInfoAttribute>();
        Mod = (MelonMod)Activator.CreateInstance(info.SystemType);
        Mod.OnInitializeMelon();
        Mod.OnSceneWasLoaded(0, "World");
        Item = FortifyApi.Items.Single(i => i.Name == "Shop Vac");
    }

    static T Add<T>(string name, Transform parent, Vector3 at) where T : Component, new()
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = at;
        return go.AddComponent<T>();
    }

    public static TrashItem Drop(string id, Vector3 at) => Trash.CreateTrashItem(id, at, Quaternion.identity, Vector3.zero, "");

    public static void Wall(Vector3 at, Vector3 size)
    {
        var w = GameObject.CreatePrimitive(PrimitiveType.Cube);
        w.transform.SetParent(_world.transform, false);
        w.transform.localPosition = at;
        w.transform.localScale = size;
    }

    /// <summary>Frames for the given seconds (one at least): the clock, physics, the held item's handler, then the loader's calls.</summary>
    public static void Run(float seconds, bool held = true)
    {
        for (int i = Math.Max(1, (int)MathF.Round(seconds / Step)); i > 0; i--)
        {
            Time.frameCount++;
            Time.deltaTime = Step;
            Time.time += Step;
            Time.unscaledTime += Step;
            Physics.Simulate(Step);
            GUI.Drawn.Clear();
            if (held) Item.Holding(Item, Cam, Player, out _);
            Mod.OnUpdate();
            Mod.OnGUI();
            Input.Down.Clear();
        }
    }

    /// <summary>Ctrl+8 for one frame.</summary>
    public static void Spill()
    {
        Input.Held.Add(KeyCode.LeftControl);
        Input.Down.Add(KeyCode.Alpha8);
        Run(0f);
        Input.Held.Remove(KeyCode.LeftControl);
    }
}
