// Stand-in for WoodKit, the maker's shared library: the log the mod writes through, which the mod's start sets.
using MelonLoader;

namespace WoodKit;

public static class Kit { public static MelonLogger.Instance Log; }
