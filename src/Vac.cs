/*
 * Runs the held first-person vacuum every frame. Holding is called while the item is held: it
 * stamps the frame, eases a 0–1 power value toward the input, poses the held model under the
 * camera, drives the motor hum and, while input is held, calls Suck. Suck walks the trash
 * manager's list, pulls items near the view direction toward the nozzle, and destroys those that
 * get within 0.45 units of it. Update runs separately and tears everything down once Holding has
 * not been called for more than two frames. Draw shows a hint box only while Active.
 */
using System;
using System.Collections.Generic;
using FybCommon;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.PlayerScripts;
using Il2CppScheduleOne.Trash;
using UnityEngine;
using UnityEngine.InputSystem;
using WoodKit;

namespace VacuumMod;

/// <summary>The Shop Vac cleanup tool: held in first person, hold the left mouse button (or the right trigger) to pull trash in its cone
/// towards the nozzle, where it is removed.</summary>
internal static class Vac
{
    /// <summary>
    /// Starts at -10 so Active is false before the first Holding call: at frame 0, 0 - (-10) = 10,
    /// which is more than 2.
    /// </summary>
    static int _frame = -10;
    static GameObject _held;
    static Transform _nozzle, _fan;
    /// <summary>
    /// Power runs from 0 to 1; suction only acts above 0.3, and the hint switches to its active
    /// text at the same point.
    /// </summary>
    static float _power;
    static string _toast;
    static float _toastUntil;
    /// <summary>
    /// Number of items steered in the last Suck pass; it is zeroed when the input is released and
    /// it picks the hint text.
    /// </summary>
    static int _pulling;
    /// <summary>
    /// Instance ids of trash already sent to DestroyTrash, so an item still in the manager's list
    /// is not picked again; cleared every 600 frames.
    /// </summary>
    static readonly HashSet<int> _eaten = new();
    /// <summary>
    /// Instance id to the time until which Blocked answers true without raycasting.
    /// </summary>
    static readonly Dictionary<int, float> _blockedUntil = new();
    /// <summary>
    /// Counts only removals where DestroyTrash did not throw.
    /// </summary>
    public static int Cleaned;

    /// <summary>
    /// Stays true for two frames after the last Holding call: stamped at frame 100, still active at
    /// 102, false at 103, when Update tears down.
    /// </summary>
    public static bool Active => Time.frameCount - _frame <= 2;

    /// <summary>
    /// Prefers the game's player camera, falls back to Camera.main and returns null if neither
    /// exists; errors from the singleton are swallowed.
    /// </summary>
    static Transform Cam()
    {
        try
        {
            var pc = PlayerSingleton<PlayerCamera>.Instance;
            if (pc != null && pc.Camera != null) return pc.Camera.transform;
        }
        catch { }
        return Camera.main != null ? Camera.main.transform : null;
    }

    /// <summary>
    /// Prefers the Input System mouse and falls back to the legacy Input API when there is no mouse
    /// device or the lookup throws.
    /// </summary>
    static bool MouseHeld()
    {
        try
        {
            var m = Mouse.current;
            if (m != null) return m.leftButton.isPressed;
        }
        catch { }
        try { return Input.GetMouseButton(0); }
        catch { return false; }
    }

    static bool PadHeld()
    {
        try { var g = Gamepad.current; return g != null && g.rightTrigger.isPressed; }
        catch { return false; }
    }

    static void Toast(string s, float secs = 2.5f)
    {
        _toast = s;
        _toastUntil = Time.unscaledTime + secs;
    }

    /// <summary>
    /// Always returns true with a null hint. With no camera transform it returns right after
    /// stamping the frame, so the vac counts as Active but does nothing.
    /// </summary>
    public static bool Holding(ItemSpec s, Camera cam, Player pl, out string hint)
    {
        hint = null;
        _frame = Time.frameCount;
        var ct = cam != null ? cam.transform : Cam();
        if (ct == null) return true;
        bool cursorLocked = !Cursor.visible;
        bool input = cursorLocked && (MouseHeld() || PadHeld()); // not while a menu / the pause screen is up
        // Power rises at 4 per second and falls at 2.5 per second: from rest it reaches the 0.3
        // suction threshold after 0.075 s and full power after 0.25 s, and it drops from full to
        // zero in 0.4 s.
        _power = Mathf.MoveTowards(_power, input ? 1f : 0f, Time.deltaTime * (input ? 4f : 2.5f));
        Pose(ct);
        VacSfx.Run(_power);
        // Releasing the input zeroes _pulling at once, while power only decays gradually.
        if (input) Suck(ct); else _pulling = 0;
        // Ctrl+8 spills test trash, but only when dev keys are enabled and the cursor is locked.
        if (cursorLocked && FortifyApi.DevKeys && (FortifyApi.KeyHeld(KeyCode.LeftControl) || FortifyApi.KeyHeld(KeyCode.RightControl)) && FortifyApi.KeyDown(KeyCode.Alpha8))
            DevSpill(ct);
        return true;
    }

    /// <summary>
    /// Builds the held model on first use and finds its Nozzle and Motor/Fan children by path;
    /// either may be null, in which case Suck falls back to a point in front of the camera and the
    /// fan is not spun.
    /// </summary>
    static void Pose(Transform ct)
    {
        if (_held == null)
        {
            _held = VacModels.Held();
            _held.name = "VAC_Held";
            _nozzle = _held.transform.Find("Nozzle");
            _fan = _held.transform.Find("Motor/Fan");
        }
        if (_held.transform.parent != ct) _held.transform.SetParent(ct, false);
        // The idle sway fades out as power rises, while the random jitter grows with it, up to
        // ±0.0015 on x and y at full power.
        float sway = Mathf.Sin(Time.time * 1.7f) * 0.004f * (1f - _power);
        float shake = _power * 0.0015f;
        var jitter = new Vector3(UnityEngine.Random.Range(-shake, shake), UnityEngine.Random.Range(-shake, shake), 0f);
        _held.transform.localPosition = new Vector3(0.19f, -0.25f + sway, 0.26f) + jitter;
        _held.transform.localRotation = Quaternion.Euler(4f, -9f, 3f);
        // The fan turns at power × 2400 degrees per second about its own z axis.
        if (_fan != null)
            _fan.Rotate(0f, 0f, _power * 2400f * Time.deltaTime, Space.Self);
    }

    /// <summary>
    /// Returns null if the network singleton is unavailable or throws.
    /// </summary>
    static TrashManager Manager()
    {
        try { return NetworkSingleton<TrashManager>.Instance; }
        catch { return null; }
    }

    /// <summary>True if something solid stands in the way - ignoring the trash being sucked up itself, the vacuum you are holding,
    /// loose physics objects, other trash and players.</summary>
    static bool Blocked(Vector3 from, TrashItem t, Vector3 to)
    {
        int id = t.GetInstanceID();
        // Only blocked results are cached; a clear path is raycast again on the next frame.
        if (_blockedUntil.TryGetValue(id, out float until) && Time.time < until) return true;
        try
        {
            var dir = to - from;
            foreach (var h in Physics.RaycastAll(from, dir.normalized, Vector3.Distance(from, to), -1, QueryTriggerInteraction.Ignore))
            {
                if (h.collider == null) continue;
                var ht = h.collider.transform;
                if (ht.IsChildOf(t.transform)) continue;
                if (_held != null && ht.IsChildOf(_held.transform)) continue;
                if (h.collider.attachedRigidbody != null && !h.collider.attachedRigidbody.isKinematic) continue;
                if (ht.GetComponentInParent<TrashItem>() != null || ht.GetComponentInParent<Player>() != null) continue;
                // The first solid hit marks the item as blocked for 0.4 s.
                _blockedUntil[id] = Time.time + 0.4f; // remember the blocked items, so we don't raycast everything every frame
                return true;
            }
        }
        catch { }
        // Any exception while raycasting counts as not blocked.
        return false;
    }

    static void Suck(Transform ct)
    {
        var tm = Manager();
        // Below 0.3 power this returns before _pulling is updated, so the counter keeps its
        // previous value.
        if (tm == null || _power < 0.3f) return;
        var list = tm._trashItems;
        if (list == null) return;
        // Without a Nozzle child, the point 0.8 ahead of and 0.3 below the camera is used instead.
        Vector3 nozzle = _nozzle != null ? _nozzle.position : ct.position + ct.forward * 0.8f - ct.up * 0.3f;
        Vector3 org = ct.position, fwd = ct.forward;
        float range = VacuumCore.Range;
        float cosHalf = Mathf.Cos(40f * Mathf.Deg2Rad);
        // Trash that reaches the nozzle is collected here and removed after the loop, so the list isn't changed while it is walked.
        List<TrashItem> reached = null;
        int inRange = 0;
        for (int i = 0; i < list.Count; i++)
        {
            var t = list[i];
            if (t == null) continue;
            var tp = t.transform.position;
            var to = tp - org;
            float d = to.magnitude;
            // Distance is measured from the camera with 0.6 of slack beyond the range; items
            // within 0.01 are skipped, which also keeps the division by d below away from zero.
            if (d > range + 0.6f || d < 0.01f) continue;
            // Dividing by d makes the direction a unit vector, so a dot product of at least cos
            // 40° (about 0.766) means the item lies within 40° of the view direction. Items
            // outside that cone still pass when they are within 0.9 of the nozzle.
            if (Vector3.Dot(to / d, fwd) < cosHalf && Vector3.Distance(tp, nozzle) > 0.9f) continue;
            if (_eaten.Contains(t.GetInstanceID())) continue;
            bool isBag = false;
            try { isBag = t.TryCast<TrashBag>() != null; } catch { }
            // Bags are never pulled; a failed cast counts as not a bag, and if IsBeingDragged
            // throws the item is still processed.
            if (isBag) continue;
            try { if (t.IsBeingDragged()) continue; } catch { }
            float nd = Vector3.Distance(tp, nozzle);
            // Items that reach the nozzle skip the line-of-sight check and are not counted in
            // inRange.
            if (nd < 0.45f) // any closer and it has gone into the tank
            {
                (reached ??= new List<TrashItem>()).Add(t);
                continue;
            }
            if (Blocked(nozzle, t, tp)) continue;
            inRange++;
            var rb = t._rigidbody;
            if (rb == null) rb = t.GetComponent<Rigidbody>();
            var dir = (nozzle - tp) / nd;
            // Speed goes from 9 at the nozzle down to 2.5 at full range and is then scaled by
            // power. For example, at half range and full power it is Lerp(9, 2.5, 0.5) = 5.75
            // units per second.
            float spd = Mathf.Lerp(9f, 2.5f, Mathf.Clamp01(nd / range)) * _power;
            // Physics bodies have their velocity blended toward the target at a rate of 8 per
            // second and get a random tumble; kinematic items, or items without a rigidbody, are
            // moved directly.
            if (rb != null && !rb.isKinematic)
            {
                rb.WakeUp();
                rb.velocity = Vector3.Lerp(rb.velocity, dir * spd, Time.deltaTime * 8f);
                rb.angularVelocity += UnityEngine.Random.insideUnitSphere * 4f * Time.deltaTime;
            }
            else
                t.transform.position = Vector3.MoveTowards(tp, nozzle, spd * Time.deltaTime);
        }
        _pulling = inRange;
        if (reached == null) return;
        foreach (var t in reached)
        {
            // The id is recorded before destroying, so an item whose DestroyTrash throws is also
            // skipped afterwards and is not counted.
            _eaten.Add(t.GetInstanceID());
            try { t.DestroyTrash(); }
            catch (Exception e) { Kit.Log?.Warning("Shop Vac: removing trash (" + e.Message + ")."); continue; }
            Cleaned++;
            VacSfx.Slurp();
        }
    }

    public static void Update()
    {
        // Runs whether or not the vac is active, clearing both caches every 600 frames so they
        // cannot grow without limit.
        if (Time.frameCount % 600 == 0) { _eaten.Clear(); _blockedUntil.Clear(); }
        if (Active) return;
        _power = 0f;
        _pulling = 0;
        VacSfx.Run(0f);
        if (_held != null)
        {
            UnityEngine.Object.Destroy(_held);
            _held = null;
        }
    }

    /// <summary>
    /// Tears down unconditionally and clears both caches; Cleaned is left as it is.
    /// </summary>
    public static void Reset()
    {
        if (_held != null) UnityEngine.Object.Destroy(_held);
        _held = null;
        _power = 0f;
        _eaten.Clear();
        _blockedUntil.Clear();
        VacSfx.Run(0f);
    }

    /// <summary>Dev: scatter some ordinary trash out in front of you, so there is something to test the vacuum on.</summary>
    static void DevSpill(Transform ct)
    {
        var tm = Manager();
        if (tm == null) return;
        // Up to 12 attempts, each of which may fail without stopping the rest. Items land 1.4–2.6
        // ahead along the level forward direction, within 0.6 to either side and 0.8 below the
        // camera.
        Vector3 forward = Vector3.ProjectOnPlane(ct.forward, Vector3.up).normalized;
        for (int i = 0; i < 12; i++)
        {
            try
            {
                var prefab = tm.GetRandomGeneratableTrashPrefab();
                if (prefab == null) continue;
                var pos = ct.position + forward * (1.4f + UnityEngine.Random.Range(0f, 1.2f)) + Vector3.Cross(Vector3.up, forward) * UnityEngine.Random.Range(-0.6f, 0.6f) - Vector3.up * 0.8f;
                tm.CreateTrashItem(prefab.ID, pos, UnityEngine.Random.rotation, default, "");
            }
            catch { }
        }
        Kit.Log?.Msg("Dev: spilled some trash.");
    }

    public static void Draw()
    {
        if (!Active) return;
        // A small on-screen hint with the control and what the vac is doing.
        float s = Mathf.Clamp(Screen.height / 1080f, 0.9f, 2f);
        float w = 340f * s, h = 44f * s;
        // The box is anchored to the bottom right, 24 × s from the right edge and 120 × s above
        // the bottom.
        var box = new Rect(Screen.width - w - 24f * s, Screen.height - h - 120f * s, w, h);
        FortifyApi.UiFill(box, new Color(0f, 0f, 0f, 0.7f));
        FortifyApi.UiFill(new Rect(box.x, box.y, 6f * s, h), new Color(0.78f, 0.12f, 0.1f));
        FortifyApi.UiText(new Rect(box.x + 18f * s, box.y, 130f * s, h), "[Left Click]", Mathf.RoundToInt(18f * s), new Color(1f, 0.85f, 0.45f), TextAnchor.MiddleLeft, true);
        string mode = _power > 0.3f ? (_pulling > 0 ? "Sucking up trash" : "Vacuuming") : "Vacuum";
        FortifyApi.UiText(new Rect(box.x + 150f * s, box.y, w - 160f * s, h), mode, Mathf.RoundToInt(18f * s), _power > 0.3f ? new Color(0.55f, 0.9f, 0.6f) : Color.white, TextAnchor.MiddleLeft, true);
    }
}
