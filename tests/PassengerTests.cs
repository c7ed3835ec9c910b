/*
 * Checks passenger routes, stair assignment, waiting at hazards, panic speed and following the
 * player, recruiting an ally, and passenger records for name, speech and death line. BaitOnly
 * points every passenger at a single bait and stores them all in the static npcs. Tests call
 * BaitOnly inside the Play.Start callback so passengers choose routes with that bait already set.
 * They then pick passengers by fixed index, so results depend on the order FindObjectsOfType
 * returns. Most tests step frames until a passenger reaches a deck, then check the x where it
 * arrived, which shows the stairs it used.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PassengerTests
{
    /// <summary>
    /// Filled only by BaitOnly, so after a test that skips it the array still holds objects from an
    /// earlier start.
    /// </summary>
    private static AIScript[] npcs;

    /// <summary>Only the bait on the given deck draws passengers, and it stands at x.</summary>
    private static void BaitOnly(int deck, float x)
    {
        foreach (AIBaitScript bait in Object.FindObjectsOfType(typeof(AIBaitScript)))
        {
            // Weight 1 for the one bait named after the deck and 0 for the rest, with width 0 on
            // every bait.
            bait.weight = bait.name == "Bait" + deck ? 1 : 0;
            bait.width = 0;
            if (bait.weight > 0) bait.transform.position = new Vector3(x, bait.transform.position.y, 0);
        }
        // Read after the baits are set, inside the start callback, so the array matches the new
        // level.
        npcs = (AIScript[])Object.FindObjectsOfType(typeof(AIScript));
    }

    [Fact]
    public void PassengersRouteByTheFewestThenShortestStairsToTheirGoal()
    {
        Play.Start("Ixrelor", () => BaitOnly(5, 300));
        AIScript npc = npcs[4 * 18 - 1];
        GameObject deck5 = GameObject.Find("Deck5");
        // Up to 600 frames (ten seconds) to reach deck 5; arriving at x 460 shows which stairs the
        // route chose.
        for (int i = 0; i < 600 && npc.myDeck != deck5; i++) Host.Frame(1 / 60f);
        Assert.Equal(deck5, npc.myDeck);
        Assert.Equal(460, npc.transform.position.x, 0);

        Host.Run(15);
        // Fifteen seconds later the passenger must be idle or within 20 of the bait at x 300.
        Assert.True(npc.idle || Mathf.Abs(npc.transform.position.x - 300) < 20);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void OfRoutesWithAsManyStairsTheOneWithTheShortestWholeWalkWins()
    {
        AIScript npc = null;
        Play.Start("Ixrelor", () =>
        {
            BaitOnly(3, 0);
            // Passenger 89 is moved to x -420 before routes are made; it reaches deck 4 at -420,
            // so that route wins among routes with equal stair counts.
            npc = npcs[5 * 18 - 1];
            npc.transform.position = new Vector3(-420, npc.transform.position.y, 0);
        });
        GameObject deck4 = GameObject.Find("Deck4");
        for (int i = 0; i < 600 && npc.myDeck != deck4; i++) Host.Frame(1 / 60f);
        Assert.Equal(deck4, npc.myDeck);
        Assert.Equal(-420, npc.transform.position.x, 0);
    }

    [Fact]
    public void APassengerTakesTheOnlyStairsDownToADeadEndDeck()
    {
        AIScript npc = null;
        Play.Start("Ixrelor", () =>
        {
            BaitOnly(1, 0);
            // Decks 1 and 2 are cut off from the rest, so no longer route follows the one that reaches deck 1.
            GameObject.Find("Stairs2up").tag = GameObject.Find("Stairs3down").tag = "Untagged";
            npc = npcs[2 * 18 - 1];
        });
        GameObject deck1 = GameObject.Find("Deck1");
        // 900 frames give fifteen seconds for the longer climb down to deck 1.
        for (int i = 0; i < 900 && npc.myDeck != deck1; i++) Host.Frame(1 / 60f);
        Assert.Equal(deck1, npc.myDeck);
    }

    [Fact]
    public void StairsStandOnTheNearestDeckBelowThem()
    {
        // Deck 1, raised to 50 below deck 2, lies in the downward sweep of deck 2's stairs too.
        Play.Start("Ixrelor", () => GameObject.Find("Deck1").transform.position = new Vector3(0, Levels.Floor(2) - 50, 0));
        GameObject deck2 = GameObject.Find("Deck2");
        Stairs stairs = Play.Find<Stairs>("Stairs2down");
        // Both the stairs' own myDeck and the NavigationMap node for deck 2 must claim these
        // stairs, even though deck 1 also lies within reach below.
        Assert.Equal(deck2, stairs.myDeck);
        Assert.Contains(NavigationMap.decks, d => d.realDeck == deck2 && d.stairs.Contains(stairs));
    }

    [Fact]
    public void PassengersStopBeforeAnActiveHazardAndGoOnWhenItStops()
    {
        Play.Start("Ixrelor", () => BaitOnly(2, 300));
        // Passenger 18 walks toward deck 2's bait at x 300 while the steam valve there is on.
        AIScript npc = npcs[18];
        Danger steam = MatchTests.DangerOn("Deck2", "SteamValveGround");
        steam.gameObject.SendMessage("Activate");
        Host.Run(10);
        // Ten seconds on, it waits between -185 and -165 and is still alive.
        Assert.InRange(npc.transform.position.x, -185, -165);
        Assert.False(npc.IsDead);
        // RequireReceiver logs an error if no component takes Deactivate; once the steam stops the
        // passenger moves past -60 within five seconds.
        steam.gameObject.BroadcastMessage("Deactivate", SendMessageOptions.RequireReceiver);
        Host.Run(5);
        Assert.True(npc.transform.position.x > -60);
    }

    [Fact]
    public void InPanicPassengersRunFastAndMayGoAfterThePlayer()
    {
        Play.Start("Ixrelor", () => BaitOnly(1, 0));
        Host.Run(1.1f);
        // Sets the follow chance to 1 and ends civilized mode by hand, then zeroes every
        // passenger's survivability, skipping the normal shock sequence.
        DoomBringer.RouteToPlayerChance = 1;
        DoomBringer.CivilizedMode = false;
        foreach (AIScript n in npcs) n.trueSurvivability = 0;
        Host.Run(0.5f);
        // Array.Find returns null if no moving passenger follows the player, and the next line
        // then throws.
        AIScript npc = System.Array.Find(npcs, n => n.toFollow != null && n.toFollow.name == "Player" && !n.idle);
        Assert.Equal(npc.MovementPanic, npc.MovementSpeedHorizontal);
        float start = npc.transform.position.x;
        Host.Run(0.5f);
        // At panic speed the passenger covers more than 60 units in half a second.
        Assert.True(Mathf.Abs(npc.transform.position.x - start) > 60);
    }
}

public class AllyTests
{
    [Fact]
    public void AllyRecruitsASpeakingPassengerWhoJumpsAndFollows()
    {
        Play.Start("Ixrelor");
        Avatar player = Play.Find<Avatar>("Player");
        // Puts passenger 7 at 15 units to the player's right, idle and talking, so a single frame
        // with Ally held recruits it.
        var friend = (AIScript)Object.FindObjectsOfType(typeof(AIScript))[7];
        friend.transform.position = player.transform.position + new Vector3(15, 0, 0);
        friend.idle = true;
        friend.text.text = "Hi there";
        Host.SetButton("Ally", true);
        Host.Frame(1 / 60f);
        Host.SetButton("Ally", false);

        Assert.Contains(friend, player.friends);
        // Recruiting sets a follow distance of 20, marks both speech boxes and plays a sound.
        Assert.Equal(20, friend.followDist);
        Assert.True(friend.text.isFriended && player.text.IsApproving);
        Assert.Contains("Ping", Host.Sounds);
        // After the speech is cleared, the friend is above y 25 within 0.1 seconds and the happy
        // and like elements show; the player's approval ends within a second.
        friend.text.text = "";
        Host.Run(0.1f);
        Assert.True(friend.transform.position.y > 25);
        Assert.Contains(Host.Gui, e => e.Text == "happy");
        Assert.Contains(Host.Gui, e => e.Text == "like");
        Host.Run(1);
        Assert.False(player.text.IsApproving);

        Host.SetAxis("Horizontal", 1);
        Host.Run(2);
        Host.SetAxis("Horizontal", 0);
        Host.Run(2);
        // After two seconds walking right and two standing, the friend trails 15 to 35 units
        // behind the player.
        Assert.InRange(player.transform.position.x - friend.transform.position.x, 15, 35);
    }
}

public class DialogTextTests
{
    [Fact]
    public void PassengersTakeTheirRecordBySeedCallOutAndSayTheirDeathSentence()
    {
        AIScript npc = null;
        Play.Start("Ixrelor", () =>
        {
            npc = (AIScript)Object.FindObjectsOfType(typeof(AIScript))[0];
            // Setting the graphics seed before the first frame fixes which record the passenger
            // takes: its name, object name, ability type and survivability.
            npc.GetComponentInChildren<DudeGraphics>().Seed = 6291462;
        });
        Assert.Equal("Martha Kettleworth", npc.characterName);
        Assert.Equal("Martha Kettleworth", npc.name);
        Assert.Equal(Avatar.AbilityType.Charger, npc.myType);
        Assert.Equal(0.8f, npc.trueSurvivability);

        var texts = (TextGUIScript[])Object.FindObjectsOfType(typeof(TextGUIScript));
        int most = 0;
        bool shown = false;
        // Over twenty seconds (1200 frames), one to six passengers may talk at once, and at least
        // one line in name, colon, newline form must appear.
        for (int frame = 0; frame < 60 * 20; frame++)
        {
            Host.Frame(1 / 60f);
            most = System.Math.Max(most, System.Array.FindAll(texts, t => t.text != "").Length);
            shown |= Host.Gui.Exists(e => e.Kind == "text" && e.Text.Contains(": \n"));
        }
        Assert.InRange(most, 1, 6);
        Assert.True(shown);

        npc.Kill();
        // Kill sets the death line at once, without waiting a frame.
        Assert.Equal("Martha Kettleworth: \nI'll haunt the buffet.", npc.text.text);
    }

    [Fact]
    public void PassengersDrawEachRecordOnceBeforeAnyRepeats()
    {
        Play.Start("Ixrelor");
        var names = System.Array.ConvertAll((AIScript[])Object.FindObjectsOfType(typeof(AIScript)), npc => npc.characterName);
        // The shared pool may start part-used: after the first few draws each run of sixteen is every record once.
        Assert.Contains(Enumerable.Range(0, 16), first => Runs(names, first).All(run => run.Distinct().Count() == run.Length));
    }

    /// <summary>
    /// The first chunk holds the first few names, then chunks of sixteen follow. With offset 11,
    /// for example, names 0 to 10 form one chunk, then 11 to 26, 27 to 42 and so on, and the last
    /// chunk may be shorter. Offset 0 gives an empty first chunk, which passes trivially.
    /// </summary>
    private static System.Collections.Generic.IEnumerable<string[]> Runs(string[] names, int first)
    {
        yield return names.Take(first).ToArray();
        for (int i = first; i < names.Length; i += 16) yield return names.Skip(i).Take(16).ToArray();
    }
}
