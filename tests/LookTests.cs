using UnityEngine;
using Xunit;

public class LookTests
{
    private static Texture2D Part(string name, Color color)
    {
        var t = new Texture2D(64, 64, TextureFormat.ARGB32, false) { name = name };
        var pixels = new Color[4096];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = color;
        t.SetPixels(pixels);
        return t;
    }

    private static DudeGraphics Dude(int seed)
    {
        Play.Start("Mainmenu");
        var go = new GameObject("Dude");
        go.AddComponent<MeshRenderer>();
        DudeGraphics d = go.AddComponent<DudeGraphics>();
        d.Seed = seed;
        return d;
    }

    [Fact]
    public void SeedFieldsPickPartsWrapAndBlendInOrder()
    {
        // male; body field 5 of 2 bodies wraps to 1; face 3 is a null slot; clothing has no parts
        DudeGraphics d = Dude(1 | 5 << 1 | 3 << 4 | 7 << 9);
        d.Bodies = new[] { Part("b0", Color.red), Part("b1", new Color(0, 0, 1, 1)) };
        d.Faces_m = new Texture2D[] { null, null, null, null };
        d.Haircuts_m = new[] { Part("hair", new Color(0, 1, 0, 0.5f)) };
        d.RegenerateTexture();

        Assert.True(d.Male);
        Assert.Equal(1 | 1 << 1 | 3 << 4, d.Seed);
        Color c = ((Texture2D)d.renderer.material.mainTexture).GetPixels()[0];
        Assert.Equal(new Color(0, 0.5f, 0.5f, 1).ToString(), c.ToString());
    }

    [Fact]
    public void ValidateRandomSeedRerollsTheForbiddenMaleHatsOnly()
    {
        foreach (int hat in new[] { 0, 15, 16 })
        {
            DudeGraphics male = Dude(1 | hat << 26);
            male.ValidateRandomSeed();
            Assert.True(male.Hat != 0 && male.Hat != 15 && male.Hat != 16 || System.DateTime.Now.Month == 9 && System.DateTime.Now.Day == 19);
            Assert.Equal(1, male.Seed & ~(31 << 26));
        }
        DudeGraphics female = Dude(15 << 26);
        female.ValidateRandomSeed();
        Assert.Equal(15, female.Hat);
    }

    [Fact]
    public void SeedFieldRebuildsTheLookAndRandomizeRerollsEveryone()
    {
        Play.Start("Mainmenu");
        var group = new GameObject("Crew");
        group.AddComponent<CharacterRandomizer>();
        MainCamera();
        DudeGraphics left = Character(group, -50), right = Character(group, 50);
        Host.Frame(1 / 60f);

        ClickField(left.Seed.ToString());
        Host.Type("4242");
        Host.Frame(1 / 60f);
        Assert.Equal(4242, left.Seed);
        Host.Type("hello");
        Host.Frame(1 / 60f);
        Assert.Equal(4242, left.Seed);
        Assert.Contains(Host.Gui, e => e.Kind == "field" && e.Text == "hello");

        int other = right.Seed;
        Play.Click("Randomize");
        Assert.NotEqual(4242, left.Seed);
        Assert.NotEqual(other, right.Seed);
        Assert.Contains(Host.Gui, e => e.Kind == "field" && e.Text == right.Seed.ToString());
    }

    private static void MainCamera()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -100);
    }

    private static DudeGraphics Character(GameObject group, float x)
    {
        GameObject go = Levels.Make("Character", x, 0, group.transform);
        DudeGraphics d = Levels.Dude(go);
        go.AddComponent<CharacterSelection>();
        return d;
    }

    private static void ClickField(string text)
    {
        GuiElement field = Host.Gui.Find(e => e.Kind == "field" && e.Text == text);
        Host.Click(field.Rect.x + 1, field.Rect.y + 1);
        Host.Frame(1 / 60f);
    }
}
