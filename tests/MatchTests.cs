/*
 * Plays the ship level in a simulated host and checks how a match unfolds: a calm opening, a shock
 * pause with the fire bell, hazards switching on, rounds ending once enough passengers have died,
 * the sea target stepping up, and the highscore screen at game over. Each test starts the level
 * afresh with Play.Start, then advances time with Host.Run or single Host.Frame steps. Checks read
 * static state such as DoomBringer.CivilizedMode, Avatar.NumDead and HighscoreList, and the
 * sounds, GUI elements and errors the host records. HazardTests checks single hazards and the sea
 * on their own, and shares DangerOn.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTests
{
    /// <summary>
    /// Takes the last matching text element, so the newest captain line wins; it gives an empty
    /// string when none shows, so a StartsWith check fails instead of throwing.
    /// </summary>
    private static string CaptainText { get { GuiElement e = Host.Gui.FindLast(g => g.Kind == "text" && g.Text.Contains("CAPTAIN")); return e == null ? "" : e.Text; } }

    /// <summary>
    /// Searches the scene again on every call, so a check always sees each hazard's activation
    /// state at that moment.
    /// </summary>
    private static List<Danger> Dangers() { return new List<Danger>((Danger[])Object.FindObjectsOfType(typeof(Danger))); }

    /// <summary>
    /// The dead are filtered out at call time, so callers ask again after each round of kills.
    /// </summary>
    public static List<AIScript> LivingPassengers() { return new List<AIScript>((AIScript[])Object.FindObjectsOfType(typeof(AIScript))).FindAll(a => !a.IsDead); }

    [Fact]
    public void RoundsShockDisasterAllClearRisingSeaAndGameOver()
    {
        Play.Start("Ixrelor");
        // Two seconds in, the captain's greeting is up and the game is still in civilized mode.
        Host.Run(2);
        Assert.StartsWith("CAPTAIN BARNABY: Welcome aboard", CaptainText);
        Assert.True(DoomBringer.CivilizedMode);

        // About 21 seconds in, the shock pause has begun: the player has no control, the bell has
        // rung and the camera has left the player.
        Host.Run(19.2f);
        Avatar player = Play.Find<Avatar>("Player");
        Transform camera = Camera.main.transform;
        Assert.True(DoomBringer.inShock && !player.HasControl);
        Assert.Contains("Fire Bell Loud", Host.Sounds);
        Assert.NotEqual(player.transform.position.x, camera.position.x);
        // Steps one frame at a time, for at most 300 frames (five seconds), until civilized mode
        // ends; control then returns and at least one hazard is active.
        for (int i = 0; i < 300 && DoomBringer.CivilizedMode; i++) Host.Frame(1 / 60f);
        Assert.True(player.HasControl);
        Assert.Contains(Dangers(), d => d.Activated);

        LivingPassengers()[0].characterName = "Skipper Dorn";
        // NumDead is checked before each kill, so exactly twelve die even when more passengers are
        // alive.
        foreach (AIScript npc in LivingPassengers()) if (Avatar.NumDead < 12) npc.Kill();
        // Half a second after the toll the round is over: calm again, every hazard off, the
        // captain line has its ghost prefix and the round counter reads 2.
        Host.Run(0.5f);
        Assert.True(DoomBringer.CivilizedMode);
        Assert.DoesNotContain(Dangers(), d => d.Activated);
        Assert.StartsWith("GHOST-CAPTAIN BARNABY: ", CaptainText);
        Assert.Equal(2, Play.Find<DoomBringer>("DoomBringer").round);

        // After the calm the next round starts with a sea target of -280, the same value as the
        // second entry of seas in the next test.
        Host.Run(22);
        Assert.False(DoomBringer.CivilizedMode);
        Assert.Equal(-280, Play.Find<Ocean>("Ocean").TargetHeight);

        player.Kill();
        // Once the player dies, the host switches to the HighscoreScreen level within 2.2 seconds.
        // One more frame is needed before the list and its GUI are filled, and the last entry
        // (index 90 of 91) is shown ranked first.
        Host.Run(2.2f);
        Assert.Equal("HighscoreScreen", Host.Level);
        Host.Frame(1 / 60f);
        Assert.Equal(91, HighscoreList.Highscores.Count);
        Assert.Contains("YOU!!", HighscoreList.Highscores);
        Assert.Contains(Host.Gui, e => e.Text == "1. " + HighscoreList.Highscores[90]);
        Assert.Empty(Host.Errors);
    }

    /// <summary>Kills passengers, lowest deck first, until that many have died.</summary>
    private static void KillUpTo(int toll)
    {
        // Sorting by height kills the lowest decks first; NumDead is checked before each kill, so
        // the count stops exactly at toll, or short of it if too few passengers are left.
        foreach (AIScript npc in LivingPassengers().OrderBy(n => n.transform.position.y)) if (Avatar.NumDead < toll) npc.Kill();
    }

    [Fact]
    public void EachRoundEndsAtItsDeathTollTheSeaFloodsADeckEveryOtherRoundAndEightyFourEndTheGame()
    {
        Play.Start("Ixrelor");
        Ocean ocean = Play.Find<Ocean>("Ocean");
        // Puts the player 20 above the floor of deck 5.
        GameObject.Find("Player").transform.position = new Vector3(-175, Levels.Floor(5) + 20, 0);
        // Passengers stay on their decks and touch nobody, so the sea drowns only decks already emptied.
        foreach (AIScript npc in LivingPassengers()) npc.MovementCivilized = npc.MovementPanic = npc.trueSurvivability = 0;
        // tolls holds the total death count that ends each round. seas holds the sea target for
        // each round, which rises every other round after the first, and the ninth toll of 84 ends
        // the game.
        int[] tolls = { 12, 30, 40, 50, 59, 67, 74, 81, 84 };
        float[] seas = { -450, -280, -280, -80, -80, 120, 120, 320, 320 };
        // 26.1 seconds carries the game past the opening and the shock pause into the first
        // round's panic.
        Host.Run(26.1f);
        for (int round = 0; round < tolls.Length; round++)
        {
            Assert.False(DoomBringer.CivilizedMode);
            Assert.Equal(seas[round], ocean.TargetHeight);
            // Rounds 0 to 3 must never light SteamValveGround2 and later rounds never
            // SteamValveGround, so the steam pattern switches at round 4.
            string otherPattern = round < 4 ? "SteamValveGround2" : "SteamValveGround";
            Assert.DoesNotContain(Dangers(), d => d.Activated && d.tag == otherPattern);
            // One death short of the toll the round must still be running; the next kill reaches
            // the toll and must end it.
            KillUpTo(tolls[round] - 1);
            Host.Run(0.1f);
            Assert.False(DoomBringer.CivilizedMode);
            KillUpTo(tolls[round]);
            Host.Run(0.1f);
            // The final toll ends the game with no calm, so the loop stops here to check the
            // highscore state.
            if (round == tolls.Length - 1) break;
            Assert.True(DoomBringer.CivilizedMode);
            Assert.DoesNotContain(Dangers(), d => d.Activated);
            // 21.6 seconds spans the calm and reaches the next round's panic.
            Host.Run(21.6f);
        }
        Assert.Equal("HighscoreScreen", Host.Level);
        Assert.Equal(91, HighscoreList.Highscores.Count);
        Assert.True(HighscoreList.PlayerDiePosition >= 84);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// GameObject.Find returns null for a missing deck, so a wrong deck name throws a
    /// NullReferenceException here instead of failing an assertion.
    /// </summary>
    public static Danger DangerOn(string deck, string tag) { return GameObject.Find(deck).transform.FindChild(tag).GetComponent<Danger>(); }

    [Fact]
    public void FireStartsOnlyAboveTheSeaAndTheSecondSteamPatternUsesTheUpperDecks()
    {
        Play.Start("Ixrelor");
        DoomBringer doom = Play.Find<DoomBringer>("DoomBringer");
        // With the sea at -200, ActivateFire1 leaves deck 1's fire off but lights the fires on
        // decks 2 and 5 and the roof fire.
        GameObject.Find("Ocean").transform.position = new Vector3(0, -200, 0);
        doom.ActivateFire1();
        Assert.False(DangerOn("Deck1", "Fire").Activated);
        Assert.True(DangerOn("Deck2", "Fire").Activated && DangerOn("Deck5", "Fire").Activated && DangerOn("Deck5", "FireRoof").Activated);
        doom.DeactivateEverything();
        Assert.DoesNotContain(Dangers(), d => d.Activated);
        doom.ActivateSteamLeak2();
        // After a full reset, the second steam pattern lights nothing below y 0 and does light
        // deck 3's SteamValveGround2.
        Assert.DoesNotContain(Dangers(), d => d.Activated && d.transform.position.y < 0);
        Assert.True(DangerOn("Deck3", "SteamValveGround2").Activated);
    }
}

public class HazardTests
{
    [Fact]
    public void DangerKillsAfterGraceAndExposureAndLeavingSaves()
    {
        Play.Start("Ixrelor");
        Avatar player = Play.Find<Avatar>("Player");
        Danger fire = MatchTests.DangerOn("Deck3", "Fire");
        // Puts the player 20 units below the fire, then waits half a second before lighting it.
        player.transform.position = fire.transform.position + new Vector3(0, -20, 0);
        Host.Run(0.5f);
        fire.gameObject.SendMessage("Activate");
        // Still alive after 1.9 seconds, with the explosion sound already played, but dead by 2.1
        // seconds, so death comes in that window after activation.
        Host.Run(1.9f);
        Assert.False(player.IsDead);
        Assert.Contains("Fire explosie", Host.Sounds);
        Host.Run(0.2f);
        Assert.True(player.IsDead);

        Play.Start("Ixrelor");
        player = Play.Find<Avatar>("Player");
        fire = MatchTests.DangerOn("Deck3", "Fire");
        fire.gameObject.SendMessage("Activate");
        // Here the fire is lit first; leaving it after 1.5 seconds and staying away for 3 more
        // keeps the player alive.
        player.transform.position = fire.transform.position + new Vector3(0, -20, 0);
        Host.Run(1.5f);
        player.transform.position = new Vector3(-175, 20, 0);
        Host.Run(3);
        Assert.False(player.IsDead);

        // One frame after the sea rises to 50, the deck 3 fire is off.
        GameObject.Find("Ocean").transform.position = new Vector3(0, 50, 0);
        Host.Frame(1 / 60f);
        Assert.False(fire.Activated);
    }

    [Fact]
    public void SeaRisesToItsTargetThenDrownsWhoIsInIt()
    {
        Play.Start("Ixrelor");
        // Zero civilized speed keeps passengers where they spawned, so which of them drown depends
        // only on their height.
        foreach (AIScript npc in MatchTests.LivingPassengers()) npc.MovementCivilized = 0;
        Host.Run(0.1f);
        Ocean ocean = Play.Find<Ocean>("Ocean");
        // At 100 units per second the sea climbs from -450 to -350 in the first second, then stops
        // exactly at -285 instead of overshooting.
        ocean.TargetHeight = -285;
        ocean.MaxVelocity = 100;
        Host.Run(1);
        Assert.Equal(-350, ocean.transform.position.y, 0);
        Host.Run(1);
        Assert.Equal(-285, ocean.transform.position.y);
        Host.Run(0.1f);
        foreach (AIScript npc in Object.FindObjectsOfType(typeof(AIScript)))
        {
            // Each passenger must be dead exactly when it stands below -200.
            Assert.Equal(npc.transform.position.y < -200, npc.IsDead);
        }
    }

    [Fact]
    public void WalkingIntoTheSteamVentKnocksBackAndKills()
    {
        Play.Start("Ixrelor");
        Avatar player = Play.Find<Avatar>("Player");
        // Starts the player on deck 1 at x -380 and confirms it is alive before it walks left.
        player.transform.position = new Vector3(-380, Levels.Floor(1) + 20, 0);
        Host.Run(0.5f);
        Assert.False(player.IsDead);
        Host.SetAxis("Horizontal", -1);
        // Allows up to 120 frames (two seconds) of walking left; death must come with a velocity
        // pointing up and to the right, away from the vent.
        for (int i = 0; i < 120 && !player.IsDead; i++) Host.Frame(1 / 60f);
        Assert.True(player.IsDead);
        Rigidbody body = player.GetComponent<Rigidbody>();
        Assert.True(body.velocity.x > 0 && body.velocity.y > 0);
    }
}
