// Stand-in for Il2CppInterop, which wraps the game's IL2CPP objects and arrays for managed code; here they are plain managed ones.
namespace Il2CppInterop.Runtime.InteropTypes
{
    public class Il2CppObjectBase { public T TryCast<T>() where T : Il2CppObjectBase => this as T; }
}

namespace Il2CppInterop.Runtime.InteropTypes.Arrays
{
    public sealed class Il2CppStructArray<T> where T : unmanaged
    {
        internal readonly T[] Items;
        public Il2CppStructArray(T[] items) => Items = items;
    }
}
