// Stand-in for MelonLoader, the loader that starts mods in the game: the attribute that names a mod, the mod's base class and its logger.
using System;
using System.Reflection;

namespace MelonLoader;

[AttributeUsage(AttributeTargets.Assembly)]
public sealed class MelonInfoAttribute : Attribute
{
    public MelonInfoAttribute(Type type, string name, string version, string author) { SystemType = type; Name = name; }
    public Type SystemType { get; }
    public string Name { get; }
}

public abstract class MelonMod
{
    MelonLogger.Instance _logger;
    // Named after the mod's MelonInfo, as the loader names it.
    public MelonLogger.Instance LoggerInstance => _logger ??= new(GetType().Assembly.GetCustomAttribute<MelonInfoAttribute>()?.Name ?? GetType().Name);
    public virtual void OnInitializeMelon() { }
    public virtual void OnUpdate() { }
    public virtual void OnGUI() { }
    public virtual void OnSceneWasLoaded(int buildIndex, string sceneName) { }
}

public static class MelonLogger
{
    public sealed class Instance
    {
        readonly string _name;
        public Instance(string name) => _name = name;
        public void Msg(string text) => Console.WriteLine($"[{_name}] {text}");
        public void Warning(string text) => Console.WriteLine($"[{_name}] Warning: {text}");
    }
}
