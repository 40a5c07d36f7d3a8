// Stand-in for Unity's Input System package: the current mouse and gamepad, whose buttons the host presses.
namespace UnityEngine.InputSystem;

public sealed class ButtonControl { public bool isPressed { get; set; } }
public sealed class Mouse { public static Mouse current { get; set; } public ButtonControl leftButton { get; } = new(); }
public sealed class Gamepad { public static Gamepad current { get; set; } public ButtonControl rightTrigger { get; } = new(); }
