/*
 * Plays the ship level with each ability and checks walking, stairs, doors and the sea, plus the
 * throw, push, charge, lynch and shoot actions with their sounds, knockdowns and HUD cooldowns.
 * Start loads the level, stores the player in a static field the helpers share, and pins every
 * passenger so Place and InFront can set exact distances. The assembly turns off test
 * parallelization, which this shared static state needs.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    private static Avatar player;

    /// <summary>
    /// CharSelect.type is set before loading because Play.Start leaves it alone. CivilizedMode is
    /// set only after 0.2 s of running, since Play.Start forces it false.
    /// </summary>
    private static AIScript[] Start(Avatar.AbilityType type, bool civilized)
    {
        CharSelect.type = type;
        Play.Start("Ixrelor");
        Host.Run(0.2f);
        DoomBringer.CivilizedMode = civilized;
        player = Play.Find<Avatar>("Player");
        var npcs = (AIScript[])Object.FindObjectsOfType(typeof(AIScript));
        foreach (AIScript npc in npcs) Place(npc, npc.transform.position).trueSurvivability = 0;
        return npcs;
    }

    private static void Hold(string button, float seconds)
    {
        Host.SetButton(button, true);
        Host.Run(seconds);
        Host.SetButton(button, false);
    }

    /// <summary>
    /// Always moves the eighth passenger, so tests that need a second one use npcs[6].
    /// </summary>
    private static AIScript InFront(AIScript[] npcs, float dx)
    {
        return Place(npcs[7], player.transform.position + new Vector3(dx, 0, 0));
    }

    /// <summary>Puts a passenger there, standing still.</summary>
    private static AIScript Place(AIScript npc, Vector3 position)
    {
        npc.transform.position = position;
        npc.MovementPanic = npc.MovementCivilized = 0;
        return npc;
    }

    [Fact]
    public void WalkTurnJumpStairsAndCameraFollow()
    {
        Start(Avatar.AbilityType.Thrower, true);
        Host.SetAxis("Horizontal", -1);
        Host.Run(1);
        Host.SetAxis("Horizontal", 0);
        // One second of walking left from x = -175 must cover 128 units, reaching -303.
        Assert.Equal(-175 - 128, player.transform.position.x, 0);
        Assert.Equal(-1, player.FacingDirection.x);
        Assert.Equal(player.transform.position.x, Camera.main.transform.position.x);

        Hold("Jump", 0.1f);
        Assert.True(player.transform.position.y > 25);
        Host.Run(1);
        // After the jump and one second of falling, the player is back at standing height 20.
        Assert.Equal(20, player.transform.position.y, 1);

        player.transform.position = new Vector3(-420, 20, 0);
        Host.Run(0.1f);
        Hold("Step", 0.1f);
        // Step at the stairs near x = -420 takes control away until the player arrives on floor 2.
        Assert.False(player.HasControl);
        Host.Run(1);
        Assert.Equal(Levels.Floor(2) + 20, player.transform.position.y);
        Assert.True(player.HasControl);
        Assert.Contains("elevator arrive", Host.Sounds);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HidingDoorHidesForTheFadesAndWaitTime()
    {
        Start(Avatar.AbilityType.Thrower, true);
        player.transform.position = new Vector3(-350, 20, 0);
        Host.Run(0.1f);
        Hold("Step", 0.1f);
        Assert.True(player.IsInvulnerable && !player.HasControl);
        Assert.Contains("Door open", Host.Sounds);
        // The player is still hidden 1.5 s after stepping in and free again by 1.7 s.
        Host.Run(1.4f);
        Assert.True(player.IsInvulnerable);
        Host.Run(0.2f);
        Assert.True(player.HasControl && !player.IsInvulnerable);
    }

    [Fact]
    public void OffTheOpenTopDeckIntoTheSeaWithOneSplashAndTheKillTriggerBelow()
    {
        Start(Avatar.AbilityType.Thrower, true);
        Play.Find<Ocean>("Ocean").TargetHeight = -280;
        player.transform.position = new Vector3(470, Levels.Floor(5) + 20, 0);
        Host.SetAxis("Horizontal", 1);
        // Each loop is capped at 600 frames, ten simulated seconds, so a condition that never
        // comes fails the test instead of hanging it.
        for (int i = 0; i < 600 && !player.inOcean; i++) Host.Frame(1 / 60f);
        Assert.True(player.transform.position.x > 500 && !player.IsDead);
        for (int i = 0; i < 600 && !player.IsDead; i++) Host.Frame(1 / 60f);
        Assert.True(player.transform.position.y < -600);
        Assert.Single(Host.Sounds.FindAll(s => s.StartsWith("Splash")));
    }

    [Fact]
    public void ThrowHoldsAimsAndLaunchesAndTheLandingKnocksBystanders()
    {
        AIScript[] npcs = Start(Avatar.AbilityType.Thrower, false);
        AIScript held = InFront(npcs, 20), bystander = Place(npcs[6], new Vector3(300, 20, 0));
        Host.SetButton("Throw", true);
        Host.Run(0.3f);
        Assert.True(held.IsKinematic);
        // While held, the passenger sits 10 units along a 10° (π/18) aim plus 10 up, an offset of
        // about (9.85, 11.74).
        Assert.True(Vector3.Distance(player.transform.position + new Vector3(10 * (float)System.Math.Cos(System.Math.PI / 18), 10 * (float)System.Math.Sin(System.Math.PI / 18) + 10, 0), held.transform.position) < 1e-3f);
        Host.SetAxis("Vertical", 1);
        Host.Frame(1 / 60f);
        // Full vertical input turns the aim straight up, 20 units above the player.
        Assert.Equal(player.transform.position + new Vector3(0, 20, 0), held.transform.position);
        Host.SetAxis("Vertical", 0);
        Host.SetAxis("Horizontal", 1);
        Host.Frame(1 / 60f);
        Host.SetButton("Throw", false);
        Host.Frame(1 / 60f);
        Host.SetAxis("Horizontal", 0);
        Assert.Contains("Swoosh3", Host.Sounds);
        float start = held.transform.position.x;
        Host.Frame(1 / 60f);
        while (!held.isGrounded) Host.Frame(1 / 60f);
        Assert.True(held.transform.position.x > start + 50);
        // The bystander is put 30 units past the landing spot, and the impact must push it beyond
        // 31.
        bystander.transform.position = held.transform.position + new Vector3(30, 0, 0);
        Host.Run(0.1f);
        GameObject puff = GameObject.Find("ThrowFeedbackParticle(Clone)");
        Assert.True(puff != null);
        Assert.False(bystander.HasControl);
        Assert.True(bystander.transform.position.x > held.transform.position.x + 31);
        Host.Run(0.5f);
        // About 0.6 s after landing, the throw cooldown reads 1.
        Assert.Equal(1, HUD.Cooldowns[0], 1);
        Host.Run(0.45f);
        // By about 1.05 s after landing, the feedback particle object is gone.
        Assert.True(puff == null);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PushTripsTheOneInFrontFacingLeftButNotInCivilizedMode()
    {
        AIScript[] npcs = Start(Avatar.AbilityType.Thrower, true);
        Host.SetAxis("Horizontal", -1);
        Host.Frame(1 / 60f);
        Host.SetAxis("Horizontal", 0);
        Host.Run(0.2f);
        AIScript npc = InFront(npcs, -5), behind = Place(npcs[6], player.transform.position + new Vector3(12, 0, 0));
        // In civilized mode the push leaves the passenger standing.
        Hold("Push", 0.05f);
        Assert.True(npc.HasControl);
        DoomBringer.CivilizedMode = false;
        Hold("Push", 0.05f);
        Assert.False(npc.HasControl);
        Assert.True(behind.HasControl);
        // The tripped passenger must lie at exactly 89° about z, while the one 12 units behind
        // keeps control.
        Assert.Equal(89, npc.transform.eulerAngles.z);
        Assert.Contains("Trip", Host.Sounds);
        Assert.True(HUD.Cooldowns[1] < 1);
    }

    [Fact]
    public void ChargeKnocksAvatarsInItsPathAndBouncesOffAWall()
    {
        AIScript[] npcs = Start(Avatar.AbilityType.Charger, false);
        AIScript npc = InFront(npcs, 25);
        Host.SetButton("Charge", true);
        Host.Run(0.05f);
        Assert.Contains("charge 1", Host.Sounds);
        Host.Run(0.1f);
        Assert.False(npc.HasControl);
        // Standing height is 20, so y above 21 shows the charge lifted the passenger.
        Assert.True(npc.transform.position.y > 21);
        bool bounced = false;
        // Waits up to 120 frames; losing control marks the bounce off the wall, beyond x = 450.
        for (int i = 0; i < 120 && !bounced; i++)
        {
            Host.Frame(1 / 60f);
            bounced = !player.HasControl;
        }
        Assert.True(bounced && player.transform.position.x > 450);
        Host.SetButton("Charge", false);
        Host.Run(1);
        // A second after letting go, the player has control again and has moved back under x =
        // 480.
        Assert.True(player.HasControl && player.transform.position.x < 480);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LynchMarksTheTargetAndSendsAMobThenReleasesIt()
    {
        AIScript[] npcs = Start(Avatar.AbilityType.Lyncher, false);
        // LynchChance is set to 1 before the frame that should show the crosshair.
        player.LynchChance = 1;
        Host.Frame(1 / 60f);
        Assert.Contains(Host.Gui, e => e.Text == "crosshair");
        AIScript target = InFront(npcs, 100);
        // Two of the target's deck who can't lynch, so the mob starts no lynch of its own.
        AIScript[] mob = System.Array.FindAll(npcs, n => n != target && n.myDeck == target.myDeck && n.myType != Avatar.AbilityType.Lyncher);
        Place(mob[0], target.transform.position + new Vector3(30, 0, 0));
        Place(mob[1], target.transform.position + new Vector3(-60, 0, 0));
        Host.Run(0.1f);
        Hold("Lynch", 0.05f);
        Assert.Equal("Get him!", player.text.text);
        Assert.True(target.text.isLynched);
        Assert.Contains("Reload", Host.Sounds);
        Assert.Contains(Host.Gui, e => e.Text == "lynch");
        Assert.True(mob[0].isLynching && mob[0].toFollow == target);
        Assert.True(mob[1].isLynching);
        // No passenger from another deck may join the mob.
        Assert.DoesNotContain(npcs, n => n.isLynching && n.toFollow == target && n.myDeck != target.myDeck);
        Host.Run(3);
        // Three seconds later, the mark, the mob and the player's shout are all cleared.
        Assert.False(target.text.isLynched || mob[0].isLynching);
        Assert.Equal("", player.text.text);
    }

    [Fact]
    public void ShootTripsTheOneInFrontAndTheHudBarFillsAndFlashes()
    {
        AIScript[] npcs = Start(Avatar.AbilityType.Lyncher, false);
        AIScript npc = InFront(npcs, 40);
        Hold("Shoot", 0.05f);
        Assert.False(npc.HasControl);
        Host.Run(0.5f);
        // Half a second after the shot, HUD bar 1 is above 0; by 0.8 s it is back at 0 with the
        // cooldown at 1.
        Assert.True(HUD.Scale[1] > 0);
        Host.Run(0.3f);
        Assert.Equal(0, HUD.Scale[1]);
        Assert.Equal(1, HUD.Cooldowns[1], 1);
    }
}
