/*
 * Drives the shop vac end to end through the host. Each test drops trash, bags or walls into the
 * stub world, sets the mouse button, trigger or cursor, and advances time with Host.Run. It then
 * reads the outcome back from the world: the trash left, the VAC_Held model, the VAC_Audio hum,
 * the GUI texts drawn and the one-shots heard. Engine, mod and host share static state, so the
 * tests run one at a time. A test may still see objects an earlier test left behind.
 */
using System;
using System.IO;
using System.Linq;
using FybCommon;
using UnityEngine;
using UnityEngine.InputSystem;
using VacuumHost;
using Xunit;

// The engine, the mod and the host keep their state in statics, as in the game.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VacuumMod.Tests;

/// <summary>One test a job, each through VacuumCore and the registered item as the host joins them, then the rules of the pull.</summary>
public sealed class VacTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so Host.Start runs before every test.
    /// </summary>
    public VacTests() => Host.Start();

    static AudioSource Hum => GameObject.Find("VAC_Audio").GetComponent<AudioSource>();
    /// <summary>
    /// Empty texts are dropped and the rest joined with |, so a control box and its label read as
    /// "[Left Click]|Vacuum".
    /// </summary>
    static string Hud => string.Join("|", GUI.Drawn.Where(t => t != ""));
    static void Press() => Mouse.current.leftButton.isPressed = true;

    [Fact]
    public void StartRegistersTheShopVacAndPrewarmsItsSounds()
    {
        // An earlier test may have made the sounds; with them gone, only the start makes them again.
        UnityEngine.Object.Destroy(GameObject.Find("VAC_Audio"));
        Host.Start();
        // A non-null Holding shows the item was registered with the loader.
        Assert.NotNull(Host.Item.Holding);
        Assert.Equal("vac_hum", Hum.clip.name);
    }

    [Fact]
    public void HoldingPullsTrashInFrontIntoTheNozzleAndRemovesIt()
    {
        var cup = Host.Drop("cup", new Vector3(0f, 0.2f, 3f));
        int cleaned = Vac.Cleaned;
        AudioSource.OneShots.Clear();
        Press();
        Host.Run(2f);
        Assert.Empty(Host.Trash._trashItems);
        // The stub's == treats a destroyed object as null, so this proves the cup was destroyed; a
        // reference check such as Assert.Null would fail.
        Assert.True(cup == null);
        Assert.Equal(cleaned + 1, Vac.Cleaned);
        Assert.Contains(AudioSource.OneShots, c => c.name == "vac_slurp");
    }

    [Fact]
    public void HeldModelSitsUnderTheCameraAndRunsWithPower()
    {
        Host.Run(0.1f);
        var held = GameObject.Find("VAC_Held").transform;
        var fan = held.Find("Motor/Fan");
        var idle = fan.localRotation;
        Assert.True(held.parent == Host.Cam.transform);
        Assert.False(Hum.isPlaying);
        Press();
        Host.Run(0.5f);
        Assert.NotEqual(idle, fan.localRotation);
        Assert.True(Hum.isPlaying);
        // Compared to three decimal places, as float maths rarely hits 1.05 exactly.
        Assert.Equal(1.05f, Hum.pitch, 3);
        Mouse.current.leftButton.isPressed = false;
        Host.Run(0.5f);
        Assert.False(Hum.isPlaying);
    }

    [Fact]
    public void HudHintShowsTheControlAndWhatTheVacIsDoing()
    {
        Host.Run(0.1f);
        Assert.Equal("[Left Click]|Vacuum", Hud);
        Press();
        Host.Run(0.5f);
        Assert.Equal("[Left Click]|Vacuuming", Hud);
        Host.Drop("cup", new Vector3(0f, 0.2f, 4f));
        Host.Run(0.1f);
        Assert.Equal("[Left Click]|Sucking up trash", Hud);
    }

    [Fact]
    public void PuttingTheVacAwayTakesItsModelHumAndHint()
    {
        Press();
        Host.Run(0.5f);
        Host.Run(0.1f, held: false);
        Assert.True(GameObject.Find("VAC_Held") == null);
        Assert.False(Hum.isPlaying);
        // Once the vac is put away, not even an empty text is drawn.
        Assert.Empty(GUI.Drawn);
    }

    [Fact]
    public void NewSceneResetsTheVac()
    {
        Press();
        Host.Run(0.5f);
        Host.Mod.OnSceneWasLoaded(1, "Next");
        Assert.True(GameObject.Find("VAC_Held") == null);
        Assert.False(Hum.isPlaying);
    }

    [Fact]
    public void DevSpillScattersTwelveTrashOnlyWithTheDevKeysSetting()
    {
        var log = new StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        Host.Spill();
        // With DevKeys off, Spill must add no trash and write nothing, since the log below must
        // hold exactly one line.
        Assert.Empty(Host.Trash._trashItems);
        FortifyApi.DevKeys = true;
        Host.Spill();
        Console.SetOut(console);
        Assert.Equal(12, Host.Trash._trashItems.Count);
        Assert.Equal("[Shop Vac] Dev: spilled some trash." + Environment.NewLine, log.ToString());
    }

    [Fact]
    public void WorldModelIsTheRedShopVac()
    {
        var vac = Host.Item.Model().transform;
        // The count is of the model's live direct children.
        Assert.Equal(25, vac.childCount);
        Assert.Equal("vac_red", vac.Find("Tank").GetComponent<Renderer>().material.name);
        Assert.NotNull(vac.Find("Nozzle"));
        UnityEngine.Object.Destroy(vac.gameObject);
    }

    [Fact]
    public void PullsOnlyWithinRangeAndConeOrRightAtTheNozzle()
    {
        Host.Run(0.1f);
        var behind = Host.Drop("cup", new Vector3(0f, 0.2f, -2f));
        var far = Host.Drop("can", new Vector3(0f, 0.2f, 8f));
        // Below the nozzle, outside the cone from the eye but within 0.9 of the nozzle.
        Host.Drop("wrapper", GameObject.Find("VAC_Held").transform.Find("Nozzle").position - new Vector3(0f, 0.7f, 0f));
        Press();
        Host.Run(2f);
        // Array equality checks order too: the two out-of-reach items stay in the order they were
        // dropped.
        Assert.Equal(new[] { behind, far }, Host.Trash._trashItems);
    }

    [Fact]
    public void BagsDraggedItemsAndItemsBehindWallsStay()
    {
        var bag = Host.Drop("bag", new Vector3(-0.5f, 0.2f, 2.5f));
        var dragged = Host.Drop("cup", new Vector3(0.5f, 0.2f, 2.5f));
        dragged.Dragged = true;
        Host.Wall(new Vector3(0f, 1f, 4f), new Vector3(4f, 2f, 0.2f));
        var walled = Host.Drop("can", new Vector3(0f, 0.2f, 5f));
        Press();
        Host.Run(2f);
        Assert.Equal(new[] { bag, dragged, walled }, Host.Trash._trashItems);
        // Zero velocity shows these were never pulled at all, not just stopped short of the
        // nozzle.
        Assert.All(Host.Trash._trashItems, t => Assert.Equal(Vector3.zero, t._rigidbody.velocity));
    }

    [Fact]
    public void PullsOnTheTriggerButNotWithAMenuOpen()
    {
        var cup = Host.Drop("cup", new Vector3(0f, 0.2f, 3f));
        // A visible cursor stands for an open menu, as the example's menu line sets it.
        Cursor.visible = true;
        Press();
        Host.Run(1f);
        Assert.Equal(Vector3.zero, cup._rigidbody.velocity);
        Cursor.visible = false;
        Mouse.current.leftButton.isPressed = false;
        // Releasing the mouse and pressing the trigger must pull just as the mouse does.
        Gamepad.current.rightTrigger.isPressed = true;
        Host.Run(2f);
        Assert.Empty(Host.Trash._trashItems);
    }
}
