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
        DoomBringer.RouteToPlayerChance = 0;
        NewMenu.ContinueGame = false;
        CharSelect.selectedSeed = -1;
        HighscoreList.Highscores.Clear();
        Host.LoadLevel(level);
        if (setup != null) setup();
        Host.Frame(1 / 60f);
    }

    /// <summary>Clicks as the example's click command does.</summary>
    public static void Click(string text)
    {
        if (!Program.Click(text)) throw new InvalidOperationException("nothing visible shows " + text);
    }

    public static bool Shows(string text) { return Host.Gui.Exists(g => g.Text == text && g.Alpha > 0.01f); }

    public static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
}
