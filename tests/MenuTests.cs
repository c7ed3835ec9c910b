using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartThrowerPlayLoadsTheShipWithThatAbilityAndLook()
    {
        Play.Start("NewMenu");
        Play.Click("Start");
        Host.Run(1);
        Play.Click("Thrower");
        Host.Run(1);
        int seed = Play.Find<DudeGraphics>("Dude").Seed;
        Play.Click("Play");
        Host.Run(1.5f);

        Assert.Equal("Ixrelor", Host.Level);
        Host.Run(0.1f);
        Avatar player = Play.Find<Avatar>("Player");
        Assert.Equal(Avatar.AbilityType.Thrower, player.myType);
        Assert.True(player.ThrowPossible && player.PushPossible);
        Assert.False(player.ChargePossible || player.LynchPossible || player.ShootPossible);
        Assert.Equal(seed, player.GetComponentInChildren<DudeGraphics>().Seed);
        Assert.Empty(Host.Errors);
    }
}
