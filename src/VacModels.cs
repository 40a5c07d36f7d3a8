using FybCommon;
using UnityEngine;

namespace VacuumMod;

/// <summary>Built out of plain shapes, the same as the other mods: a red Ridgid-style shop vac, and a smaller handheld version you hold,
/// with the nozzle wand out of the body and the head at the end.</summary>
internal static class VacModels
{
    static Material Red => FortifyApi.Mat("vac_red", new Color(0.78f, 0.12f, 0.1f), 0.1f, 0.55f);
    static Material Black => FortifyApi.Mat("vac_black", new Color(0.08f, 0.08f, 0.09f), 0.2f, 0.35f);
    static Material Hose => FortifyApi.Mat("vac_hose", new Color(0.16f, 0.17f, 0.19f), 0f, 0.25f);
    static Material Steel => FortifyApi.Mat("vac_steel", new Color(0.74f, 0.75f, 0.78f), 0.9f, 0.7f);
    static Material Grey => FortifyApi.Mat("vac_grey", new Color(0.42f, 0.43f, 0.45f), 0.3f, 0.4f);
    static Material Label => FortifyApi.Mat("vac_label", new Color(0.95f, 0.82f, 0.25f), 0f, 0.4f);

    static GameObject P(Transform parent, PrimitiveType t, Vector3 pos, Vector3 scale, Material m, Vector3? euler = null, string name = null)
        => FortifyApi.Part(parent, t, pos, scale, m, euler, false, name);

    static void Tube(Transform parent, Vector3 a, Vector3 b, float r, Material m, string name = null)
    {
        var mid = (a + b) * 0.5f;
        float len = Vector3.Distance(a, b);
        // Unity's cylinder primitive is 2 units tall, so a Y scale of half the length spans
        // exactly from a to b.
        var s = P(parent, PrimitiveType.Cylinder, mid, new Vector3(r * 2f, len * 0.5f, r * 2f), m, name: name);
        // Turns the cylinder's up axis onto the a-to-b direction, with mid as its centre.
        s.transform.localRotation = Quaternion.FromToRotation(Vector3.up, (b - a).normalized);
    }

    /// <summary>The red shop vac: an upright drum, a lid, a motor housing on the top with a handle, and a hose that runs from
    /// the side port down into the nozzle wand that sticks out the front.</summary>
    public static GameObject ShopVac()
    {
        var root = new GameObject("vac_ShopVac");
        var r = root.transform;
        P(r, PrimitiveType.Cylinder, new Vector3(0f, 0.30f, 0f), new Vector3(0.42f, 0.22f, 0.42f), Red, name: "Tank");
        P(r, PrimitiveType.Cylinder, new Vector3(0f, 0.53f, 0f), new Vector3(0.44f, 0.02f, 0.44f), Black, name: "Rim");
        P(r, PrimitiveType.Cylinder, new Vector3(0f, 0.60f, 0f), new Vector3(0.36f, 0.06f, 0.36f), Black, name: "Motor");
        P(r, PrimitiveType.Cube, new Vector3(0f, 0.70f, 0f), new Vector3(0.26f, 0.05f, 0.05f), Black, name: "Handle");
        P(r, PrimitiveType.Cube, new Vector3(0f, 0.67f, 0.10f), new Vector3(0.03f, 0.06f, 0.03f), Black);
        P(r, PrimitiveType.Cube, new Vector3(0f, 0.67f, -0.10f), new Vector3(0.03f, 0.06f, 0.03f), Black);
        P(r, PrimitiveType.Cube, new Vector3(0f, 0.32f, 0.205f), new Vector3(0.16f, 0.08f, 0.01f), Label, name: "Label");
        P(r, PrimitiveType.Cylinder, new Vector3(0f, 0.08f, 0f), new Vector3(0.46f, 0.02f, 0.46f), Black, name: "Base");
        for (int i = 0; i < 4; i++)
        {
            // Places four feet at 45, 135, 225 and 315 degrees, radius 0.19, just above the floor.
            float a = i * 90f + 45f;
            var p = Quaternion.Euler(0f, a, 0f) * Vector3.forward;
            P(r, PrimitiveType.Sphere, p * 0.19f + Vector3.up * 0.035f, Vector3.one * 0.06f, Grey);
        }
        // Hose connector, then the hose down to the wand
        P(r, PrimitiveType.Cylinder, new Vector3(0.22f, 0.40f, 0f), new Vector3(0.08f, 0.03f, 0.08f), Black, new Vector3(0f, 0f, 90f), "Port");
        // Each hose segment is a tube with a sphere at its end joint to cover the gaps at the
        // bends. The last point is where the wand begins.
        var pts = new[] { new Vector3(0.24f, 0.40f, 0f), new Vector3(0.36f, 0.34f, 0.04f), new Vector3(0.44f, 0.20f, 0.10f), new Vector3(0.46f, 0.08f, 0.22f), new Vector3(0.40f, 0.06f, 0.36f), new Vector3(0.30f, 0.10f, 0.44f) };
        for (int i = 0; i < pts.Length - 1; i++)
        {
            Tube(r, pts[i], pts[i + 1], 0.03f, Hose);
            P(r, PrimitiveType.Sphere, pts[i + 1], Vector3.one * 0.062f, Hose);
        }
        // Starts at the hose's last point so the two meet.
        Tube(r, new Vector3(0.30f, 0.10f, 0.44f), new Vector3(0.05f, 0.04f, 0.78f), 0.018f, Steel, "Wand");
        P(r, PrimitiveType.Cube, new Vector3(0.02f, 0.02f, 0.82f), new Vector3(0.22f, 0.03f, 0.07f), Black, new Vector3(0f, -30f, 0f), "Nozzle");
        return root;
    }

    /// <summary>The vac you hold in first person: a small handheld body with a fan at the back, and a rigid steel wand
    /// running from the collar down to the nozzle head.</summary>
    public static GameObject Held()
    {
        var root = new GameObject("vac_Held");
        var r = root.transform;
        var body = new GameObject("Motor").transform; body.SetParent(r, false);
        // the whole unit lies along itself (a handheld, not an upright canister): motor housing, tank and grip all flat
        P(body, PrimitiveType.Cylinder, Vector3.zero, new Vector3(0.11f, 0.09f, 0.11f), Red, new Vector3(90f, 0f, 0f), "Body"); // motor housing + tank
        P(body, PrimitiveType.Cylinder, new Vector3(0f, 0f, -0.095f), new Vector3(0.114f, 0.010f, 0.114f), Black, new Vector3(90f, 0f, 0f)); // rear cap
        P(body, PrimitiveType.Cube, new Vector3(0f, 0.075f, -0.010f), new Vector3(0.025f, 0.03f, 0.13f), Black, name: "Grip");
        P(body, PrimitiveType.Cube, new Vector3(0f, 0f, 0.056f), new Vector3(0.06f, 0.035f, 0.004f), Label);
        // Named Fan under Motor so Vac finds it at Motor/Fan and spins it about its local Z axis.
        var fan = new GameObject("Fan").transform; fan.SetParent(body, false);
        fan.localPosition = new Vector3(0f, 0f, -0.102f);
        for (int i = 0; i < 3; i++)
            P(fan, PrimitiveType.Cube, Vector3.zero, new Vector3(0.09f, 0.012f, 0.004f), Grey, new Vector3(0f, 0f, i * 60f)); // blade, spun in code
        // Collar on the front of the body, where the wand starts
        P(body, PrimitiveType.Cylinder, new Vector3(0f, -0.02f, 0.11f), new Vector3(0.05f, 0.03f, 0.05f), Black, new Vector3(90f, 0f, 0f), "Collar");
        var from = new Vector3(0f, -0.02f, 0.13f);
        var to = new Vector3(0f, -0.20f, 0.75f);
        Tube(r, from, to, 0.016f, Steel, "Wand");
        var nozzle = new GameObject("Nozzle").transform; nozzle.SetParent(r, false);
        // This empty marker sits 0.05 past the wand end. Vac reads its world position as the
        // suction point, so it must keep the name Nozzle.
        nozzle.localPosition = to + (to - from).normalized * 0.05f;
        var head = P(r, PrimitiveType.Cube, to + (to - from).normalized * 0.02f, new Vector3(0.12f, 0.03f, 0.06f), Black, name: "Head");
        // LookRotation points the head's Z axis along the wand, so its wide X side lies across the
        // end.
        head.transform.localRotation = Quaternion.LookRotation((to - from).normalized, Vector3.up);
        head.transform.localScale = new Vector3(0.12f, 0.03f, 0.06f);
        return root;
    }
}
