// Stand-in for the Unity engine (UnityEngine): only the members the mod and its host call. Transforms compose, a destroyed
// object reads as null, rays test colliders' boxes, bodies move by their velocity, GUI and audio keep what they were given.
using System;
using System.Collections.Generic;
using System.Linq;
using Il2CppInterop.Runtime.InteropTypes;
using Il2CppInterop.Runtime.InteropTypes.Arrays;

namespace UnityEngine;

#pragma warning disable CS0660, CS0661 // == reads a destroyed object as null, as Unity's does; Equals stays by reference

public enum PrimitiveType { Sphere, Cylinder, Cube }
public enum Space { Self = 1 }
public enum HideFlags { DontUnloadUnusedAsset = 32 }
public enum TextAnchor { MiddleLeft = 3 }
public enum QueryTriggerInteraction { Ignore = 1 }
public enum KeyCode { Alpha8 = 56, RightControl = 305, LeftControl = 306, Mouse0 = 323 }

public class Object : Il2CppObjectBase
{
    static int _ids;
    readonly int _id = ++_ids;
    internal bool dead;
    public string name;
    public HideFlags hideFlags;
    public int GetInstanceID() => _id;
    /// <summary>
    /// The object is marked dead and unlinked at once here, whereas Unity's Destroy waits until the
    /// end of the current frame.
    /// </summary>
    public static void Destroy(Object o) => o?.Kill();
    // Scenes are the host's to load and nothing here unloads objects, so there is nothing to keep.
    public static void DontDestroyOnLoad(Object o) { }
    internal virtual void Kill() => dead = true;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.dead) && (b is null || b.dead);
    public static bool operator !=(Object a, Object b) => !(a == b);
}

public sealed class GameObject : Object
{
    // The live objects, for Find and for the physics world.
    internal static readonly List<GameObject> All = new();
    readonly List<Component> _components = new();
    public Transform transform { get; }
    public GameObject(string name) { this.name = name; transform = AddComponent<Transform>(); All.Add(this); }
    public T AddComponent<T>() where T : Component, new() { var c = new T { gameObject = this }; _components.Add(c); return c; }
    public T GetComponent<T>() where T : Component => _components.OfType<T>().FirstOrDefault(c => !c.dead);
    /// <summary>
    /// Only an exact whole name matches here; Unity's GameObject.Find also accepts a
    /// slash-separated path and skips inactive objects.
    /// </summary>
    public static GameObject Find(string name) => All.FirstOrDefault(g => g.name == name);
    public static GameObject CreatePrimitive(PrimitiveType type)
    {
        var g = new GameObject(type.ToString());
        g.AddComponent<Renderer>();
        g.AddComponent<Collider>();
        return g;
    }
    internal override void Kill() { base.Kill(); All.Remove(this); foreach (var c in _components) c.Kill(); }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    public T GetComponentInParent<T>() where T : Component
    {
        for (var t = transform; t != null; t = t.parent)
            if (t.GetComponent<T>() is { } c) return c;
        return null;
    }
}

public class MonoBehaviour : Component { }

public sealed class Transform : Component
{
    readonly List<Transform> _children = new();
    public Transform parent { get; private set; }
    public Vector3 localPosition, localScale = Vector3.one;
    public Quaternion localRotation = Quaternion.identity;
    public int childCount => _children.Count(c => c != null);
    public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 up => rotation * Vector3.up;

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
        set
        {
            if (parent == null) { localPosition = value; return; }
            var v = Quaternion.Inverse(parent.rotation) * (value - parent.position);
            var s = parent.lossyScale;
            localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
        }
    }

    // Every caller keeps the local place (worldPositionStays false).
    public void SetParent(Transform p, bool worldPositionStays)
    {
        parent?._children.Remove(this);
        parent = p;
        p?._children.Add(this);
    }

    public Transform Find(string path)
    {
        var t = this;
        foreach (var n in path.Split('/'))
            if ((t = t._children.FirstOrDefault(c => c != null && c.gameObject.name == n)) == null) return null;
        return t;
    }

    // The mod turns only in Self space.
    public void Rotate(float x, float y, float z, Space space) => localRotation *= Quaternion.Euler(x, y, z);

    public bool IsChildOf(Transform p)
    {
        for (var t = this; t != null; t = t.parent)
            if (t == p) return true;
        return false;
    }

    internal override void Kill() { base.Kill(); foreach (var c in _children) c.gameObject.Kill(); }
}

public sealed class Camera : Component
{
    /// <summary>
    /// Any object with a Camera counts here; Unity's Camera.main looks only for an enabled camera
    /// tagged MainCamera.
    /// </summary>
    public static Camera main => GameObject.All.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
}

public class Collider : Component
{
    public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
}

public sealed class Rigidbody : Component
{
    public bool isKinematic;
    public Vector3 velocity, angularVelocity;
    // Bodies never sleep here, so there is nothing to wake.
    public void WakeUp() { }
}

public sealed class Renderer : Component { public Material material; }
public sealed class Material : Object { }

public struct RaycastHit { public Collider collider; }

public static class Physics
{
    /// <summary>
    /// The layer mask and trigger setting are ignored, so every live collider can be hit. Unity
    /// filters by layer and reports a distance and point with each hit.
    /// </summary>
    public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
        => GameObject.All.Select(g => g.GetComponent<Collider>())
            .Where(c => c != null && Crosses(c.transform, origin, direction, maxDistance))
            .Select(c => new RaycastHit { collider = c }).ToArray();

    // A slab test against the collider's box: its position ± half its scale, along the world axes.
    static bool Crosses(Transform box, Vector3 o, Vector3 d, float max)
    {
        Vector3 c = box.position, h = box.lossyScale * 0.5f;
        float near = 0f, far = max;
        for (int i = 0; i < 3; i++)
        {
            float lo = c[i] - MathF.Abs(h[i]), hi = c[i] + MathF.Abs(h[i]);
            if (MathF.Abs(d[i]) < 1e-6f) { if (o[i] < lo || o[i] > hi) return false; continue; }
            float a = (lo - o[i]) / d[i], b = (hi - o[i]) / d[i];
            near = MathF.Max(near, MathF.Min(a, b));
            far = MathF.Min(far, MathF.Max(a, b));
            if (near > far) return false;
        }
        return true;
    }

    /// <summary>
    /// Only the linear velocity moves bodies here. There is no gravity, collision or angular
    /// velocity, all of which Unity's simulation applies.
    /// </summary>
    public static void Simulate(float step)
    {
        foreach (var rb in GameObject.All.Select(g => g.GetComponent<Rigidbody>()).Where(r => r != null && !r.isKinematic).ToList())
            rb.transform.position += rb.velocity * step;
    }
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => default;
    public static Vector3 one => new(1f, 1f, 1f);
    public static Vector3 up => new(0f, 1f, 0f);
    public static Vector3 forward => new(0f, 0f, 1f);
    public float this[int i] => i == 0 ? x : i == 1 ? y : z;
    public float magnitude => MathF.Sqrt(Dot(this, this));
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public static Vector3 ProjectOnPlane(Vector3 v, Vector3 normal) => v - normal * (Dot(v, normal) / Dot(normal, normal));
    public static Vector3 MoveTowards(Vector3 a, Vector3 b, float maxDelta)
    {
        float d = Distance(a, b);
        return d <= maxDelta ? b : a + (b - a) / d * maxDelta;
    }
    public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new(0f, 0f, 0f, 1f);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var u = new Vector3(q.x, q.y, q.z);
        var t = Vector3.Cross(u, v) * 2f;
        return v + t * q.w + Vector3.Cross(u, t);
    }

    public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

    static Quaternion AngleAxis(float degrees, Vector3 axis)
    {
        float h = degrees * Mathf.Deg2Rad * 0.5f;
        var a = axis.normalized * MathF.Sin(h);
        return new(a.x, a.y, a.z, MathF.Cos(h));
    }

    // Unity turns about Z first, then X, then Y.
    public static Quaternion Euler(float x, float y, float z)
        => AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1f, 0f, 0f)) * AngleAxis(z, Vector3.forward);

    public static Quaternion FromToRotation(Vector3 from, Vector3 to)
    {
        from = from.normalized;
        to = to.normalized;
        float d = Vector3.Dot(from, to);
        // Opposite directions: half a turn about any axis square to from.
        if (d < -0.99999f) return AngleAxis(180f, Vector3.Cross(from, MathF.Abs(from.x) < 0.9f ? new Vector3(1f, 0f, 0f) : Vector3.up));
        var c = Vector3.Cross(from, to);
        var q = new Quaternion(c.x, c.y, c.z, 1f + d);
        float m = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
        return new(q.x / m, q.y / m, q.z / m, q.w / m);
    }

    // Z onto forward first, then a roll about it that brings Y round to upwards.
    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
    {
        var q = FromToRotation(Vector3.forward, forward);
        return FromToRotation(q * Vector3.up, Vector3.ProjectOnPlane(upwards, forward)) * q;
    }
}

public static class Mathf
{
    public const float PI = MathF.PI, Deg2Rad = PI / 180f;
    public static float Sin(float f) => MathF.Sin(f);
    public static float Cos(float f) => MathF.Cos(f);
    public static float Exp(float f) => MathF.Exp(f);
    public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    public static float Clamp01(float v) => Clamp(v, 0f, 1f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float MoveTowards(float current, float target, float maxDelta)
        => MathF.Abs(target - current) <= maxDelta ? target : current + MathF.Sign(target - current) * maxDelta;
    public static int RoundToInt(float f) => (int)MathF.Round(f);
}

public static class Random
{
    // Seeded, so a run can be played again the same.
    internal static readonly System.Random Rng = new(1);
    public static float Range(float min, float max) => min + (float)Rng.NextDouble() * (max - min);
    public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
    public static Vector3 insideUnitSphere
    {
        get
        {
            Vector3 v;
            do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.magnitude > 1f);
            return v;
        }
    }
}

// The host advances the clock, a frame at a time.
public static class Time { public static int frameCount; public static float deltaTime, time, unscaledTime; }
/// <summary>
/// The size is fixed here; Unity reports the real window size.
/// </summary>
public static class Screen { public static int width = 1920, height = 1080; }
public static class Cursor { public static bool visible = true; }

public static class Input
{
    // The keys the host holds down, and those that went down this frame.
    public static readonly HashSet<KeyCode> Held = new(), Down = new();
    public static bool GetMouseButton(int button) => Held.Contains(KeyCode.Mouse0 + button);
    public static bool GetKey(KeyCode key) => Held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new(1f, 1f, 1f);
}

public struct Rect
{
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

// Keeps the texts drawn, so the host can read the screen; the host clears it each frame.
public static class GUI
{
    public static readonly List<string> Drawn = new();
    public static void Box(Rect position, string text) => Drawn.Add(text);
    public static void Label(Rect position, string text) => Drawn.Add(text);
}

public sealed class AudioClip : Object
{
    float[] _data;
    /// <summary>
    /// Frequency and stream are dropped; the clip keeps only its samples, unlike Unity's clip,
    /// which reports its frequency.
    /// </summary>
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        => new() { name = name, _data = new float[lengthSamples * channels] };
    public bool SetData(Il2CppStructArray<float> data, int offsetSamples) { data.Items.CopyTo(_data, offsetSamples); return true; }
}

public sealed class AudioSource : Component
{
    // Every one-shot that any source plays, so the host can hear what went off.
    public static readonly List<AudioClip> OneShots = new();
    public AudioClip clip;
    public float spatialBlend, volume = 1f, pitch = 1f;
    public bool loop, playOnAwake = true;
    public bool isPlaying { get; private set; }
    /// <summary>
    /// Play only sets the flag. Unity's isPlaying turns false when a clip that does not loop ends,
    /// but here it stays true until Stop.
    /// </summary>
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
    /// <summary>
    /// volumeScale is ignored, and nothing sounds; the clip is only recorded.
    /// </summary>
    public void PlayOneShot(AudioClip c, float volumeScale) => OneShots.Add(c);
}
