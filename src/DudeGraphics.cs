using UnityEngine;
using System;

/// <summary>
/// Builds a 64x64 crew sprite by layering part textures chosen from bit fields of Seed: bit 0 sex,
/// 1-3 body, 4-8 face, 9-14 clothing, 15-20 haircut, 21-25 accessory, 26-30 hat.
/// </summary>
public class DudeGraphics : MonoBehaviour
{
    private static int nextRandomSeed;
    public Texture2D[] Bodies;
    public Texture2D[] Hats_m;
    public Texture2D[] Haircuts_m;
    public Texture2D[] Faces_m;
    public Texture2D[] Clothing_m;
    public Texture2D[] Accessories_m;
    public Texture2D[] Hats_f;
    public Texture2D[] Haircuts_f;
    public Texture2D[] Faces_f;
    public Texture2D[] Clothing_f;
    public Texture2D[] Accessories_f;
    public Texture2D[] Suitcase;

    /// <summary>
    /// -1 means no look chosen yet; Start then draws a random seed.
    /// </summary>
    public int Seed = -1;
    private static System.Random rnd;

    static DudeGraphics()
    {
        rnd = new System.Random();

        //Make sure that the default next random seed is really random.
        System.Random seedGenerator = new System.Random();
        nextRandomSeed = seedGenerator.Next();
    }

    /// <summary>
    /// Gets a value indicating whether this DudeGraphics is male
    /// </summary>
    /// <value><c>true</c> if male; otherwise, <c>false</c>.</value>
    public bool Male { get; private set; }

    /// <summary>
    /// Gets or sets the hat value for this instance.
    /// </summary>
    /// <value>The hat's index in this instance's Hats_m array or Hats_f array.</value>
    public int Hat
    {
        get
        {
            return GetSeedBits(26, 5);
        }
        set
        {
            SetSeedBits(26, 5, value);
        }
    }

    private int GetSeedBits(int offset, int bits)
    {
        // Example: Seed 0x0C000000 with offset 26 and 5 bits gives 3.
        return (Seed >> offset) & ((1 << bits) - 1);
    }

    private void SetSeedBits(int offset, int bits, int val)
    {
        int mask = (1 << bits) - 1;

        // Clears the field first so old bits do not survive the OR below.
        this.Seed &= ~(mask << offset);
        this.Seed |= ((val & mask) << offset);
    }

    // Use this for initialization
    void Start()
    {
        CreateSpriteParts();
    }

    private void CreateSpriteParts()
    {
        if (Seed == -1)
        {
            nextRandomSeed = rnd.Next();
            Seed = rnd.Next();
            ValidateRandomSeed();
        }

        RegenerateTexture();
    }

    /// <summary>
    /// Refreshes the graphics to match this object's Seed variable 
    /// </summary>
    public void RegenerateTexture()
    {
        // Every part texture must also be 64x64, since AddTexture reads 4096 pixels from each.
        const int pixelsInTexture = 4096;
        Color[] colors = new Color[pixelsInTexture];
        for (int i = 0; i < pixelsInTexture; i++)
        {
            colors[i] = new Color(0, 0, 0, 0);
        }

        Male = ((this.Seed & 0x1) == 1);
        // Rebuilt from the parts actually used, so bits of skipped parts and bit 31 end up zero.
        int syncedSeed = Male ? 1 : 0;

        // Spawn the body - because this is the first item of the list, it should always be visible
        syncedSeed = SpawnItem(colors, Bodies, 1, 3) | syncedSeed;

        syncedSeed = SpawnItem(colors, Male ? this.Faces_m : this.Faces_f, 4, 5) | syncedSeed;

        syncedSeed = SpawnItem(colors, Male ? this.Clothing_m : this.Clothing_f, 9, 6) | syncedSeed;

        syncedSeed = SpawnItem(colors, Male ? this.Haircuts_m : this.Haircuts_f, 15, 6) | syncedSeed;

        syncedSeed = SpawnItem(colors, Male ? this.Accessories_m : this.Accessories_f, 21, 5) | syncedSeed;

        syncedSeed = SpawnItem(colors, Male ? this.Hats_m : this.Hats_f, 26, 5) | syncedSeed;

        //Change seed in case a new picture was "selected"
        Seed = syncedSeed;

        // The suitcase comes from UnityEngine.Random, not Seed, so it can differ each time the
        // texture is rebuilt.
        if (this.Suitcase.Length > 0)
        {
            //Random case
            AddTexture(colors, this.Suitcase[UnityEngine.Random.Range(0, this.Suitcase.Length)]);
        }



        Texture2D tex = new Texture2D(64, 64, TextureFormat.ARGB32, false);
        tex.filterMode = FilterMode.Point;
        tex.SetPixels(colors);
        // Second argument true makes the texture unreadable afterwards, which is fine because it
        // is rebuilt from scratch each call.
        tex.Apply(false, true);

        renderer.material.mainTexture = tex;
    }

    /// <summary>
    /// Returns the part index already shifted into place, so callers can OR it into the new seed.
    /// </summary>
    private int SpawnItem(Color[] colors, Texture2D[] textures, int seedOffset, int bits)
    {
        int mask = (1 << bits) - 1;
        int itemNr = (this.Seed >> seedOffset) & mask;
        // An empty array contributes 0, so that field of the seed is reset.
        if (textures.Length == 0)
        {
            //The item's textures are not available, skip this item
            return 0;
        }

        // Wraps the index into range, e.g. field value 13 with 5 textures picks 3, and the seed is
        // rewritten to 3.
        itemNr = (itemNr & mask) % textures.Length;
        int synced = itemNr << seedOffset;
        Texture2D tex = textures[itemNr];
        // A null slot draws nothing but still keeps its index in the seed.
        if (tex == null)
        {
            //No item for this index, return synced seed
            return synced;
        }

        AddTexture(colors, tex);

        return synced;
    }

    private void AddTexture(Color[] colors, Texture2D tex)
    {
        Color[] texColors = tex.GetPixels();
        for (int i = 0; i < 4096; i++)
        {
            float alpha = texColors[i].a;
            // Alpha-blends the part over what is below; result alpha is also lerped toward 1 by
            // the part's alpha.
            colors[i] = (1 - alpha) * colors[i] + alpha * new Color(texColors[i].r, texColors[i].g, texColors[i].b, 1);
        }
    }

    /// <summary>
    /// Rerolls hats 0, 15 and 16 for male seeds only; loops until another hat is drawn.
    /// </summary>
    public void ValidateRandomSeed()
    {
        //Hack always remove male three and four star admiral
        const int threeStarAdmiral = 0xF;
        const int fourStarAdmiral = 0x10;
        const int none = 0;

        while ((Seed & 0x1) != 0 && (Hat == threeStarAdmiral || Hat == fourStarAdmiral || Hat == none))
        {
            Hat = rnd.Next(31);
        }

        var now = DateTime.Now;
        // On this day the hat is forced to none regardless of sex.
        if (now.Month == 09 && now.Day == 19)
        {
            Hat = none;
        }
    }
}
