// Stand-in for the third-party tween plug-in iTween, not its code: a small working replacement
// written from how NewMenu and DoomBringer call it. Each tween runs on an iTween behaviour on its
// target and is advanced by that behaviour's Update.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInQuad, easeOutQuad }

    private class Tween
    {
        public float time, elapsed;
        public EaseType ease;
        public string kind;
        public Action<float> apply;
        public Action done;
    }

    private static GUITexture cameraFade;
    private readonly List<Tween> tweens = new List<Tween>();

    void Update()
    {
        foreach (Tween t in tweens.ToArray())
        {
            t.elapsed += Time.deltaTime;
            float k = t.time <= 0 ? 1 : Mathf.Min(t.elapsed / t.time, 1);
            t.apply(t.ease == EaseType.easeInQuad ? k * k : k * (2 - k));
            if (k < 1) continue;
            tweens.Remove(t);
            if (t.done != null) t.done();
        }
    }

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    /// <summary>Sends the eased value from "from" to "to" to the target's "onupdate" method each frame.</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        float from = Number(args, "from", 0), to = Number(args, "to", 0);
        string onupdate = (string)args["onupdate"];
        Run(target, null, Number(args, "time", 1), Ease(args), k => target.SendMessage(onupdate, from + (to - from) * k, SendMessageOptions.RequireReceiver), null);
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Vector3 start = target.transform.position;
        Run(target, "move", time, EaseType.easeOutQuad, k => target.transform.position = start + (position - start) * k, null);
    }

    /// <summary>Fades the target's GUITexture colour to "alpha".</summary>
    public static void FadeTo(GameObject target, Hashtable args) { Fade(target.guiTexture, Number(args, "alpha", 0), args, null); }

    /// <summary>Brings the target's AudioSource to volume; the pitch is not modelled.</summary>
    public static void AudioTo(GameObject target, float volume, float pitch, float time)
    {
        AudioSource source = target.GetComponent<AudioSource>();
        float from = source.volume;
        Run(target, null, time, EaseType.easeOutQuad, k => source.volume = from + (volume - from) * k, null);
    }

    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        Vector3 rest = target.transform.localPosition;
        Run(target, null, time, EaseType.easeInQuad, k =>
        {
            Vector3 shake = new Vector3(amount.x * UnityEngine.Random.Range(-1f, 1f), amount.y * UnityEngine.Random.Range(-1f, 1f), amount.z * UnityEngine.Random.Range(-1f, 1f));
            target.transform.localPosition = k < 1 ? rest + shake : rest;
        }, null);
    }

    /// <summary>A full-screen black GUITexture at alpha 0, for CameraFadeTo.</summary>
    public static GameObject CameraFadeAdd()
    {
        if (cameraFade == null)
        {
            var fade = new GameObject("iTween Camera Fade");
            cameraFade = fade.AddComponent<GUITexture>();
            cameraFade.texture = new Texture2D(1, 1, TextureFormat.ARGB32, false) { name = "black" };
            cameraFade.color = new Color(0, 0, 0, 0);
        }
        return cameraFade.gameObject;
    }

    public static void CameraFadeDepth(int depth)
    {
        Vector3 p = cameraFade.transform.position;
        cameraFade.transform.position = new Vector3(p.x, p.y, depth);
    }

    /// <summary>Fades the camera fade to "amount", then sends "oncomplete" to "oncompletetarget".</summary>
    public static void CameraFadeTo(Hashtable args)
    {
        var target = args["oncompletetarget"] as GameObject;
        string oncomplete = args["oncomplete"] as string;
        Fade(cameraFade, Number(args, "amount", 1), args, () =>
        {
            if (target != null && oncomplete != null) target.SendMessage(oncomplete);
        });
    }

    /// <summary>Eases the texture's alpha to "to" over the args' time and ease.</summary>
    private static void Fade(GUITexture texture, float to, Hashtable args, Action done)
    {
        float from = texture.color.a;
        Run(texture.gameObject, "fade", Number(args, "time", 1), Ease(args), k => SetAlpha(texture, from + (to - from) * k), done);
    }

    /// <summary>Steps current toward target by speed·deltaTime of the gap.</summary>
    public static float FloatUpdate(float current, float target, float speed)
    {
        return current + (target - current) * speed * Time.deltaTime;
    }

    /// <summary>A tween of a kind (move, fade) replaces the target's running one of that kind.</summary>
    private static void Run(GameObject target, string kind, float time, EaseType ease, Action<float> apply, Action done)
    {
        iTween runner = target.GetComponent<iTween>() ?? target.AddComponent<iTween>();
        if (kind != null) runner.tweens.RemoveAll(t => t.kind == kind);
        runner.tweens.Add(new Tween { time = time, ease = ease, kind = kind, apply = apply, done = done });
    }

    private static float Number(Hashtable args, string key, float fallback) { return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback; }

    private static EaseType Ease(Hashtable args) { return args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutQuad; }

    private static void SetAlpha(GUITexture texture, float alpha)
    {
        Color c = texture.color;
        texture.color = new Color(c.r, c.g, c.b, alpha);
    }
}
