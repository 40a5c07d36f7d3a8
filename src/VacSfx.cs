/*
 * Synthesizes three mono clips in code when first needed and plays them through two non-spatial
 * AudioSources on an object that persists across scene loads. There is a looping hum whose volume
 * and pitch follow the power passed to Run, plus one-shot slurp and dump sounds. Ensure builds
 * everything once, and Run, Slurp, Dump and Prewarm each swallow exceptions so sound failures
 * never reach the caller. Run with near-zero power stops the loop without creating anything.
 */
using System;
using UnityEngine;

namespace VacuumMod;

/// <summary>The Shop Vac's sounds, made up in code: a looping motor hum that follows the vac's power, a short slurp each time
/// something goes in the tank, and a dump sound.</summary>
internal static class VacSfx
{
    const int Rate = 22050;
    static AudioClip _hum, _slurp, _dump;
    static AudioSource _loop, _oneShots;
    static bool _made;
    static float _nextSlurp;

    /// <summary>
    /// The sample count is seconds × Rate, so the 2 s hum has 44100 samples. The generator gets the
    /// time in seconds and a seeded Random, and each sample is clamped to ±1.
    /// </summary>
    static AudioClip Make(string name, float seconds, Func<float, System.Random, float> f)
    {
        int n = (int)(seconds * Rate);
        var data = new float[n];
        // The seed depends only on the name's length, so each clip comes out the same on every
        // run: "vac_hum" gives 7 × 977 + 3 = 6842.
        var r = new System.Random(name.Length * 977 + 3);
        for (int i = 0; i < n; i++)
            data[i] = Mathf.Clamp(f(i / (float)Rate, r), -1f, 1f);
        var clip = AudioClip.Create(name, n, 1, Rate, false);
        clip.SetData(new Il2CppInterop.Runtime.InteropTypes.Arrays.Il2CppStructArray<float>(data), 0);
        // Keeps the clip from being freed by unused-asset cleanup.
        clip.hideFlags = HideFlags.DontUnloadUnusedAsset;
        return clip;
    }

    static void Ensure()
    {
        // Rebuilds if the loop source has been destroyed, even though _made is already set.
        if (_made && _loop != null) return;
        _made = true;
        var go = new GameObject("VAC_Audio");
        UnityEngine.Object.DontDestroyOnLoad(go);
        _loop = go.AddComponent<AudioSource>();
        _loop.spatialBlend = 0f;
        _loop.loop = true;
        _loop.playOnAwake = false;
        _loop.volume = 0f;
        _oneShots = go.AddComponent<AudioSource>();
        _oneShots.spatialBlend = 0f;
        _oneShots.playOnAwake = false;

        // Filter state is captured by the generators and advanced once per sample in order: lp
        // moves 22% of the way toward the new noise value, and lp2 smooths lp again by half.
        float lp = 0f, lp2 = 0f;
        _hum = Make("vac_hum", 2f, (t, r) =>
        {
            float n = (float)(r.NextDouble() * 2 - 1);
            lp += (n - lp) * 0.22f;            // a deeper bed of rush
            lp2 += (lp - lp2) * 0.5f;
            float whir = Mathf.Sin(t * 2f * Mathf.PI * 120f) * 0.18f + Mathf.Sin(t * 2f * Mathf.PI * 240f) * 0.1f + Mathf.Sin(t * 2f * Mathf.PI * 960f) * 0.035f;
            return lp2 * 0.75f + whir;
        });
        _slurp = Make("vac_slurp", 0.14f, (t, r) =>
        {
            // The half-sine envelope is zero at both ends and peaks at 0.07 s.
            float e = Mathf.Sin(Mathf.Clamp01(t / 0.14f) * Mathf.PI);
            // The frequency starts at 500 Hz and climbs 4000 Hz per second, reaching 1060 Hz at
            // 0.14 s.
            float f = 500f + t * 4000f; // a sweep up
            return (Mathf.Sin(t * 2f * Mathf.PI * f) * 0.25f + (float)(r.NextDouble() - 0.5) * 0.4f) * e;
        });
        float lp3 = 0f;
        _dump = Make("vac_dump", 0.6f, (t, r) =>
        {
            float n = (float)(r.NextDouble() * 2 - 1);
            lp3 += (n - lp3) * 0.12f;
            // Rises over the first 1/60 s, then decays as exp(-5t).
            float e = Mathf.Exp(-t * 5f) * Mathf.Clamp01(t * 60f);
            return lp3 * e * 1.4f + Mathf.Sin(t * 2f * Mathf.PI * 80f) * Mathf.Exp(-t * 14f) * 0.4f;
        });
        _loop.clip = _hum;
    }

    /// <summary>Build the vacuum's clips and its audio sources ahead of time, so the first use doesn't have to.</summary>
    public static void Prewarm()
    {
        try { Ensure(); }
        catch { }
    }

    public static void Run(float power)
    {
        try
        {
            // At full power the volume is 0.16 and the pitch 1.05; as power falls toward zero the
            // pitch approaches 0.55.
            if (power <= 0.001f) { if (_loop != null && _loop.isPlaying) _loop.Stop(); return; }
            Ensure();
            if (!_loop.isPlaying) _loop.Play();
            _loop.volume = power * 0.32f * 0.5f;
            _loop.pitch = 0.55f + power * 0.5f;
        }
        catch { }
    }

    public static void Slurp()
    {
        try
        {
            // Limits slurps to one per 0.06 s of unscaled time, so several items reaching the
            // nozzle in the same frame make a single sound.
            if (Time.unscaledTime < _nextSlurp) return;
            _nextSlurp = Time.unscaledTime + 0.06f;
            Ensure();
            _oneShots.PlayOneShot(_slurp, 0.5f);
        }
        catch { }
    }

    /// <summary>Plays the dump sound.</summary>
    public static void Dump()
    {
        try { Ensure(); _oneShots.PlayOneShot(_dump, 0.7f); }
        catch { }
    }
}
