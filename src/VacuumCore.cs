using FybCommon;
using MelonLoader;
using WoodKit;

[assembly: MelonInfo(typeof(VacuumMod.VacuumCore), "Shop Vac", "1.0.0", "VacuumMod")]

namespace VacuumMod;

/// <summary>The mod's start: the loader makes it, it hands the Shop Vac to the item API, and it runs the vac each frame.</summary>
public sealed class VacuumCore : MelonMod
{
    /// <summary>How far the vac pulls trash, in metres.</summary>
    public const float Range = 6f;

    public override void OnInitializeMelon()
    {
        Kit.Log = LoggerInstance;
        FortifyApi.Register(new ItemSpec { Name = "Shop Vac", Model = VacModels.ShopVac, Holding = Vac.Holding });
        // The clips are made in code, which would stall the first frame the vac runs.
        VacSfx.Prewarm();
    }

    public override void OnUpdate() => Vac.Update();
    public override void OnGUI() => Vac.Draw();
    public override void OnSceneWasLoaded(int buildIndex, string sceneName) => Vac.Reset();
}
