/*
 * Drives the new and old menus as a player would: ability choice, hover help, look preview,
 * walkers and credits. Each click or mouse move is followed by enough simulated time for fades and
 * camera moves to finish. The level-loading tests then check which level, ability and look the
 * player ends up with.
 */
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
        // Read after the ability is chosen, the preview's seed is the look the player should carry
        // into the ship.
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

public class NewMenuTests
{
    private static float CreditsAlpha { get { return GameObject.Find("Credits").guiTexture.color.a; } }

    [Fact]
    public void HoverShowsControlsAndBackStepsReturnToTheMainMenu()
    {
        Play.Start("NewMenu");
        Play.Click("Start");
        Host.Run(1);
        GuiElement lyncher = Host.Gui.Find(g => g.Text == "Lyncher");
        // A point five pixels inside the button's rectangle counts as hovering it.
        Host.SetMouse(lyncher.Rect.x + 5, lyncher.Rect.y + 5);
        Host.Run(0.5f);
        GUITexture controls = GameObject.Find("Controls").guiTexture;
        Assert.Equal("controls Lyncher", controls.texture.name);
        Assert.True(controls.color.a > 0.9f);
        Host.SetMouse(0, 0);
        Host.Run(0.5f);
        Assert.True(controls.color.a < 0.1f);

        Play.Click("Lyncher");
        Host.Run(1);
        Assert.Equal(Avatar.AbilityType.Lyncher, CharSelect.type);
        Play.Click("Back");
        Host.Run(1);
        Assert.True(Play.Shows("Charger") && !Play.Shows("Play"));
        Play.Click("Back");
        Host.Run(1);
        Assert.True(Play.Shows("Start") && !Play.Shows("Charger"));
        // After both Back steps, the camera's orthographic size is expected to be back at 200.
        Assert.Equal(200, Camera.main.orthographicSize, 1);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RandomizeAndFire1OnAWalkerChangeThePreviewLook()
    {
        Play.Start("NewMenu");
        DudeGraphics preview = Play.Find<DudeGraphics>("Dude");
        Play.Click("Start");
        Host.Run(1);
        int before = preview.Seed;
        Texture texture = preview.renderer.material.mainTexture;
        Play.Click("Randomize");
        Assert.NotEqual(before, preview.Seed);
        Assert.NotSame(texture, preview.renderer.material.mainTexture);

        Play.Click("Back");
        // Three seconds lets walkers spawn and walk in. The loop keeps the last one found within
        // 200 units of x = 0.
        Host.Run(3);
        GameObject walker = null;
        foreach (GameObject go in Host.LiveObjects())
        {
            if (go.name == "Walker(Clone)" && Mathf.Abs(go.transform.position.x) < 200) walker = go;
        }
        Vector3 at = Camera.main.WorldToScreenPoint(walker.transform.position + Vector3.right * 2);
        // WorldToScreenPoint counts y from the bottom, so y is flipped for the top-down mouse
        // position. At size 200, one unit is 768 / 400 = 1.92 pixels.
        Host.SetMouse(at.x, Screen.height - at.y);
        Host.SetButton("Fire1", true);
        Host.Frame(1 / 60f);
        DudeGraphics look = walker.GetComponentInChildren<DudeGraphics>();
        const int hatBits = 31 << 26;
        // Fire1 on a walker copies its seed to the preview. The hat field, five bits from bit 26,
        // is masked out of the comparison.
        Assert.Equal(look.Seed & ~hatBits, preview.Seed & ~hatBits);
    }

    [Fact]
    public void CreditsFadeInScrollAndReturnOnBackOrAfter35Seconds()
    {
        Play.Start("NewMenu");
        Play.Click("Credits");
        Host.Run(3);
        Assert.True(CreditsAlpha > 0.9f);
        // GUITexture positions are in viewport units, so 0.3 is three tenths of the screen height.
        Assert.Equal(0.3f, GameObject.Find("Credits").transform.position.y, 1);
        Play.Click("Back");
        Host.Run(1);
        Assert.True(CreditsAlpha < 0.01f && Play.Shows("Start"));

        Play.Click("Credits");
        // Leaving 0.3 s into the fade-in checks that an interrupted fade still ends transparent
        // and that the camera returns to FirstCamera.
        Host.Run(0.3f);
        Play.Click("Back");
        Host.Run(2);
        Assert.True(CreditsAlpha < 0.01f);
        Assert.Equal(GameObject.Find("FirstCamera").transform.position, Camera.main.transform.position);

        Play.Click("Credits");
        // The credits must leave on their own between 34 and 36 seconds.
        Host.Run(34);
        Assert.False(Play.Shows("Start"));
        Host.Run(2);
        Assert.True(Play.Shows("Start"));
        Assert.Empty(Host.Errors);
    }
}

public class OldMenuTests
{
    [Fact]
    public void MainMenuButtonsLoadTheirScreensAndQuit()
    {
        Play.Start("Mainmenu");
        Play.Click("Credits");
        // The old menu loads levels straight on click, so the level is checked without running a
        // frame. Play.Start reloads the menu before each button.
        Assert.Equal("CreditsScreen", Host.Level);
        Play.Start("Mainmenu");
        Play.Click("Start Awesomeness!");
        Assert.Equal("CharSelect", Host.Level);
        Play.Start("Mainmenu");
        Play.Click("Quit");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void CharSelectRandomizesPicksAnAbilityAndPlays()
    {
        Play.Start("CharSelect");
        DudeGraphics dude = Play.Find<DudeGraphics>("Dude");
        int seed = dude.Seed;
        Play.Click("Randomize");
        Assert.NotEqual(seed, dude.Seed);
        Play.Click("Lyncher");
        Assert.Equal(Avatar.AbilityType.Lyncher, CharSelect.type);
        Assert.Equal("controls Lyncher", GameObject.Find("Controls").renderer.material.mainTexture.name);
        Play.Click("Play");
        Host.Run(0.1f);
        Avatar player = Play.Find<Avatar>("Player");
        Assert.True(player.LynchPossible && player.ShootPossible && !player.ThrowPossible);
        // The ship gets the seed that CharSelect published in selectedSeed, which Play.Start had
        // reset to -1.
        Assert.Equal(CharSelect.selectedSeed, player.GetComponentInChildren<DudeGraphics>().Seed);
    }

    [Fact]
    public void CreditsScreenPlaysAtOnceAndScrollsAfterThreeSeconds()
    {
        Play.Start("CreditsScreen");
        Assert.Equal(new[] { "Accordeon" }, Host.Sounds);
        Transform roll = GameObject.Find("credits1").transform;
        Host.Run(2.9f);
        Assert.Equal(-300, roll.position.y);
        Host.Run(1.1f);
        // The roll holds at -300 for three seconds, then rises about 100 units in the next second,
        // allowing 10% either way.
        Assert.InRange(roll.position.y, -300 + 100 * 0.9f, -300 + 100 * 1.1f);
        Play.Click("Back");
        Assert.Equal("Mainmenu", Host.Level);
    }
}
