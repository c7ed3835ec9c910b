// The start: plays the engine's part. Lays out the level named by the argument (default NewMenu),
// then reads a player's commands from standard input, one a line (see README.md).
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Levels.Register();
        Host.LevelLoaded += name => Console.WriteLine("level " + name);
        Host.SoundPlayed += name => Console.WriteLine("sound " + name);
        Host.ErrorLogged = error => Console.WriteLine("error " + error);
        Host.Reset(Environment.TickCount);
        Host.LoadLevel(args.Length > 0 ? args[0] : "NewMenu");
        Host.Frame(1 / 60f);
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            string[] values = rest.Split(' ');
            switch (words[0])
            {
                case "wait": Host.Run(Number(rest)); break;
                case "click": if (!Click(rest)) Console.WriteLine("nothing to click shows \"" + rest + "\""); break;
                case "type": Host.Type(rest); Host.Frame(1 / 60f); break;
                case "press": Host.SetButton(rest, true); break;
                case "release": Host.SetButton(rest, false); break;
                case "axis": Host.SetAxis(values[0], Number(values[values.Length - 1])); break;
                case "mouse": Host.SetMouse(Number(values[0]), Number(values[values.Length - 1])); break;
                case "look": Look(); break;
                case "": break;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }
        if (Host.QuitRequested) Console.WriteLine("quit");
    }

    private static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

    /// <summary>
    /// Clicks the centre of the visible button, grid cell or text field showing the text and runs a
    /// frame (a tenth of a second when that loads a level); false when nothing shows it.
    /// </summary>
    public static bool Click(string text)
    {
        GuiElement e = Host.Gui.FindLast(g => g.Text == text && g.Alpha > 0.01f && g.Kind != "text" && g.Kind != "label" && g.Kind != "texture");
        if (e == null) return false;
        string level = Host.Level;
        Host.Click(e.Rect.x + e.Rect.width / 2, e.Rect.y + e.Rect.height / 2);
        Host.Frame(1 / 60f);
        if (Host.Level != level) Host.Run(0.1f);
        return true;
    }

    /// <summary>Prints the last GUI pass, the visible screen pictures, each drawn object and each
    /// source that can be heard.</summary>
    private static void Look()
    {
        foreach (GuiElement e in Host.Gui)
        {
            if (e.Alpha <= 0.01f || e.Text == null) continue;
            string at = " at " + (int)(e.Rect.x + e.Rect.width / 2) + "," + (int)(e.Rect.y + e.Rect.height / 2);
            Console.WriteLine(e.Kind == "text" || e.Kind == "label" ? e.Text.Replace("\n", " ") : e.Kind + " [" + e.Text + "]" + at);
        }
        Camera camera = Camera.main;
        var seen = new System.Collections.Generic.HashSet<GameObject>();
        foreach (GameObject go in Host.LiveObjects())
        {
            GUITexture picture = go.guiTexture;
            if (picture != null && picture.color.a > 0.01f)
            {
                Console.WriteLine("picture " + go.name + (picture.texture == null ? "" : " (" + picture.texture.name + ")") + " alpha " + picture.color.a.ToString("0.00", CultureInfo.InvariantCulture));
            }
            Renderer renderer = go.renderer;
            Transform root = go.transform;
            while (root.parent != null) root = root.parent;
            if (camera == null || renderer == null || renderer.material.color.a <= 0.01f || seen.Contains(root.gameObject)) continue;
            Vector3 p = camera.WorldToScreenPoint(go.transform.position);
            if (p.x < 0 || p.x > Screen.width || p.y < 0 || p.y > Screen.height) continue;
            seen.Add(root.gameObject);
            Console.WriteLine("object " + root.name + " at " + (int)p.x + "," + (int)(Screen.height - p.y));
        }
        foreach (GameObject go in Host.LiveObjects())
        {
            AudioSource source = go.GetComponent<AudioSource>();
            if (source != null && source.volume > 0.01f && (source.loop || source.isPlaying)) Console.WriteLine("audio " + go.name + " " + source.volume.ToString("0.00", CultureInfo.InvariantCulture));
        }
    }
}
