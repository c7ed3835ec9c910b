/*
 * Checks that the ship level's ambient loops follow the player's floor, the civilized phase and
 * the water level, and that the menu's walkers spawn, move right and are removed. Each step
 * changes one thing and then runs whole simulated seconds, so volume fades and walker motion can
 * settle before the asserts.
 */
using UnityEngine;
using Xunit;

public class AmbienceTests
{
    private static float Volume(string name) { return GameObject.Find(name).GetComponent<AudioSource>().volume; }

    /// <summary>
    /// Moves the player and runs one second, long enough for the asserted volumes to settle on the
    /// new zone.
    /// </summary>
    private static void MoveTo(Avatar player, float x, float y)
    {
        player.transform.position = new Vector3(x, y, 0);
        Host.Run(1);
    }

    [Fact]
    public void VolumesFollowThePhaseAndThePlayersZones()
    {
        Play.Start("Ixrelor");
        Avatar player = Play.Find<Avatar>("Player");
        Host.Run(1);
        Assert.Equal(1, Volume("Chatter"));
        Assert.Equal(0, Volume("DoomBringer"));
        Assert.Equal(0, Volume("BirdSong"));
        Assert.Equal(0, Volume("Music"));
        Assert.Contains(Host.Sounds, s => s.StartsWith("Accordeon"));

        MoveTo(player, 0, Levels.Floor(5) + 20);
        Assert.Equal(0.8f, Volume("BirdSong"), 3);
        MoveTo(player, 0, Levels.Floor(4) + 20);
        Assert.Equal(0, Volume("BirdSong"));
        Assert.Equal(0.8f, Volume("Music"), 3);
        MoveTo(player, 0, Levels.Floor(2) + 20);
        Assert.Equal(0, Volume("Music"));
        Assert.Equal(1, Volume("HorizontalMusic"));
        MoveTo(player, 0, 20);
        Assert.Equal(0, Volume("HorizontalMusic"));
        Assert.Equal(0, Volume("UnderWater"));

        // Ending the civilized phase swaps the chatter for the doom loop at half volume.
        DoomBringer.CivilizedMode = false;
        Host.Run(1);
        Assert.Equal(0, Volume("Chatter"));
        Assert.Equal(0.5f, Volume("DoomBringer"), 3);

        // Both the ocean's target and its transform are raised, so the player, standing at y 20,
        // is under the water at once.
        Play.Find<Ocean>("Ocean").TargetHeight = 100;
        GameObject.Find("Ocean").transform.position = new Vector3(0, 100, 0);
        Host.Run(1);
        Assert.Equal(1, Volume("UnderWater"));
    }
}

public class WalkerTests
{
    [Fact]
    public void SpawnerClonesWalkersThatWalkRightUntilTheDestroyer()
    {
        Play.Start("NewMenu");
        Assert.Single(Walkers());
        Host.Run(4.1f);
        Assert.InRange(Walkers().Length, 2, 3);
        GameObject first = Walkers()[0];
        // -600 + 128·3.5 = -152, so the first walker must be past that x after 4.1 seconds.
        Assert.True(first.transform.position.x > -600 + 128 * 3.5f);
        Host.Run(6);
        Assert.True(first == null);
        Assert.Empty(Host.Errors);
    }

    private static GameObject[] Walkers() { return System.Array.FindAll(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name == "Walker(Clone)"); }
}
