/*
 * Checks how DudeGraphics turns a seed into a crew sprite: which bit fields pick parts, how
 * out-of-range fields wrap or clear, how parts blend and which hats are rerolled. It also checks
 * how the seed fields and Randomize on the character selection screen rebuild the look.
 */
using UnityEngine;
using Xunit;

public class LookTests
{
    /// <summary>DudeGraphics forces hat 0 on this day.</summary>
    private static readonly bool hatDay = System.DateTime.Now.Month == 9 && System.DateTime.Now.Day == 19;

    /// <summary>
    /// Fills a 64×64 part with one colour, so any single pixel shows the blend result.
    /// </summary>
    private static Texture2D Part(string name, Color color)
    {
        var t = new Texture2D(64, 64, TextureFormat.ARGB32, false) { name = name };
        var pixels = new Color[4096];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = color;
        t.SetPixels(pixels);
        return t;
    }

    /// <summary>The CharacterSelection level's first crew sprite, given the seed.</summary>
    private static DudeGraphics Dude(int seed)
    {
        Play.Start("CharacterSelection");
        DudeGraphics d = Play.Find<DudeGraphics>("Character1");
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
        d.Clothing_m = new Texture2D[0];
        d.Haircuts_m = new[] { Part("hair", new Color(0, 1, 0, 0.5f)) };
        d.RegenerateTexture();

        Assert.True(d.Male);
        // Only fields without a valid part change: body 5 becomes 1 and clothing 7 becomes 0,
        // while face 3 stays even though its slot is null.
        Assert.Equal(1 | 1 << 1 | 3 << 4, d.Seed);
        Color c = ((Texture2D)d.renderer.material.mainTexture).GetPixels()[0];
        // Half-transparent green hair over the opaque blue body gives 0.5·(0,1,0) + 0.5·(0,0,1) =
        // (0, 0.5, 0.5), with alpha 1.
        Assert.Equal(new[] { 0, 0.5f, 0.5f, 1 }, new[] { c.r, c.g, c.b, c.a });
    }

    [Fact]
    public void ValidateRandomSeedRerollsTheForbiddenMaleHatsOnly()
    {
        DudeGraphics male = Dude(1 | 15 << 26);
        male.ValidateRandomSeed();
        Assert.True(hatDay ? male.Hat == 0 : male.Hat != 0 && male.Hat != 15 && male.Hat != 16);
        // Only the five hat bits from bit 26 may change, so the rest of the seed stays 1.
        Assert.Equal(1, male.Seed & ~(31 << 26));
        DudeGraphics female = Dude(15 << 26);
        female.ValidateRandomSeed();
        Assert.Equal(hatDay ? 0 : 15, female.Hat);
    }

    [Fact]
    public void SeedFieldRebuildsTheLookAndRandomizeRerollsEveryone()
    {
        Play.Start("CharacterSelection");
        DudeGraphics left = Play.Find<DudeGraphics>("Character1"), right = Play.Find<DudeGraphics>("Character3");
        Assert.Equal(3, Host.Gui.FindAll(e => e.Kind == "field").Count);
        Texture look = left.renderer.material.mainTexture;

        Play.Click(left.Seed.ToString());
        // A typed negative number still has to leave a non-negative seed and a rebuilt texture.
        Host.Type("-4242");
        Host.Run(2 / 60f);
        Assert.InRange(left.Seed, 0, int.MaxValue);
        Assert.NotSame(look, left.renderer.material.mainTexture);
        Assert.True(Play.Shows(left.Seed.ToString()));
        look = left.renderer.material.mainTexture;
        int seed = left.Seed;
        // Text that is not a number leaves the seed and texture as they were, while the field
        // still shows it.
        Host.Type("abc");
        Host.Frame(1 / 60f);
        Assert.Equal(seed, left.Seed);
        Assert.Same(look, left.renderer.material.mainTexture);
        Assert.True(Play.Shows("abc"));

        int other = right.Seed;
        Play.Click("Randomize");
        Assert.NotEqual(seed, left.Seed);
        Assert.NotEqual(other, right.Seed);
        Assert.True(Play.Shows(right.Seed.ToString()));
    }
}
