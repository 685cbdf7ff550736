// Stand-in for small parts of the maker's framework (AngleAnimation, RenderTextureCamera, extensions, BannerAnchor, BMGDPR, Share).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Holoville.HOTween;
using UnityEngine;

// Tweens a renderer's material "_Angle" (a radial progress shader) with HOTween.
public class AngleAnimation : MonoBehaviour
{
    class AngleTarget
    {
        public Renderer r;
        public float Angle { get { return r.material.GetFloat("_Angle"); } set { r.material.SetFloat("_Angle", value); } }
    }

    public void Do(Renderer r, float from, float to, float seconds)
    {
        string id = "AngleAnimation" + GetInstanceID();
        HOTween.Kill(id);
        var t = new AngleTarget { r = r };
        t.Angle = from;
        HOTween.To(t, seconds, new TweenParms().Prop("Angle", to).Ease(EaseType.Linear).Id(id));
    }
}

// No renderer to read back: the texture is blank, of the screen's size.
public class RenderTextureCamera : MonoBehaviour
{
    public Texture2D BuildTexture2D() { return new Texture2D(Screen.width, Screen.height); }
}

public class BannerAnchor : MonoBehaviour
{
    public static bool BannerActive = false;
}

public static class BMGDPR
{
    // EU member states, plus the rest of the EEA and the UK, where GDPR applies.
    static readonly HashSet<string> eu = new HashSet<string> {
        "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT", "LU",
        "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "IS", "LI", "NO", "GB" };

    // The machine's region: the locale's territory (LC_ALL or LANG, e.g. de_DE.UTF-8), else the current culture's.
    public static bool IsEU()
    {
        string locale = Environment.GetEnvironmentVariable("LC_ALL");
        if (string.IsNullOrEmpty(locale)) locale = Environment.GetEnvironmentVariable("LANG") ?? "";
        int i = locale.IndexOf('_');
        if (i >= 0 && locale.Length >= i + 3) return eu.Contains(locale.Substring(i + 1, 2).ToUpperInvariant());
        try { return eu.Contains(RegionInfo.CurrentRegion.TwoLetterISORegionName.ToUpperInvariant()); }
        catch (Exception) { return false; }
    }
}

public static class BMExtensions
{
    // Shakes the transform's localPosition randomly within strength for that long, then puts it back at rest.
    public static void Shake(this GameObject go, float seconds, Vector3 strength)
    {
        var s = go.GetComponent<BMShaker>();
        if (s == null) s = go.AddComponent<BMShaker>();
        s.Begin(seconds, strength);
    }

    public static T GetPropValue<T>(this object obj, string name)
    {
        const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        PropertyInfo p = obj.GetType().GetProperty(name, f);
        if (p != null) return (T)p.GetValue(obj);
        FieldInfo fi = obj.GetType().GetField(name, f);
        if (fi != null) return (T)fi.GetValue(obj);
        throw new MissingMemberException(obj.GetType().Name, name);
    }

    public static void SetPropValue<T>(this object obj, string name, T value)
    {
        const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        PropertyInfo p = obj.GetType().GetProperty(name, f);
        if (p != null) { p.SetValue(obj, value); return; }
        FieldInfo fi = obj.GetType().GetField(name, f);
        if (fi != null) { fi.SetValue(obj, value); return; }
        throw new MissingMemberException(obj.GetType().Name, name);
    }
}

public class BMShaker : MonoBehaviour
{
    Vector3 rest, strength;
    float end;
    bool shaking;

    public void Begin(float seconds, Vector3 strength)
    {
        if (!shaking) rest = transform.localPosition;
        shaking = true;
        this.strength = strength;
        end = Time.time + seconds;
        enabled = true;
    }

    void Update()
    {
        if (!shaking) return;
        if (Time.time >= end) { transform.localPosition = rest; shaking = false; return; }
        transform.localPosition = rest + new Vector3(R() * strength.x, R() * strength.y, R() * strength.z);
    }

    void OnDisable() { if (shaking) { transform.localPosition = rest; shaking = false; } }

    static float R() { return UnityEngine.Random.Range(-1f, 1f); }
}

namespace BMCommon
{
    public static class Share
    {
        public static void SendFeedback() { Console.WriteLine("[share] feedback mail"); }
        public static void ShowPrivacyPolicyNotice() { Console.WriteLine("[share] privacy policy"); }
    }
}
