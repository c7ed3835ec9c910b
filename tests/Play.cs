using System;
using UnityEngine;

/// <summary>Drives the example's levels as a player would.</summary>
public static class Play
{
    /// <summary>Loads the level; setup runs on the laid-out level before its first frame.</summary>
    public static void Start(string level, Action setup = null)
    {
        Levels.Register();
        Host.Reset(7);
        DoomBringer.CivilizedMode = false;
        NewMenu.ContinueGame = false;
        CharSelect.selectedSeed = -1;
        HighscoreList.Highscores.Clear();
        Host.LoadLevel(level);
        if (setup != null) setup();
        Host.Frame(1 / 60f);
    }

    /// <summary>Clicks the centre of the visible button, grid cell or field showing the text.</summary>
    public static void Click(string text)
    {
        GuiElement e = Host.Gui.FindLast(g => g.Text == text && g.Alpha > 0.01f && g.Kind != "text" && g.Kind != "label");
        if (e == null) throw new InvalidOperationException("nothing visible shows " + text);
        string level = Host.Level;
        Host.Click(e.Rect.x + e.Rect.width / 2, e.Rect.y + e.Rect.height / 2);
        Host.Frame(1 / 60f);
        if (Host.Level != level) Host.Frame(1 / 60f);
    }

    public static bool Shows(string text) { return Host.Gui.Exists(g => g.Text == text && g.Alpha > 0.01f); }

    public static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
}
