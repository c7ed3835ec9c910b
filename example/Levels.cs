// The host's part that the engine's scenes play in the real game: lays out each level's objects,
// with the names, tags, layers and fields that the scripts look up. Art is blank placeholders.
using UnityEngine;

/// <summary>
/// Scene builders handed to Host by name; Host.LoadLevel runs the matching one and wakes what it
/// built only after it returns.
/// </summary>
public static class Levels
{
    /// <summary>
    /// One shared texture; every slot that Parts fills points at this same object.
    /// </summary>
    private static readonly Texture2D part = Blank("part");
    private static readonly Font font = new Font { name = "font" };

    /// <summary>Between decks: each rise of the sea (-280, -80, 120, 320) floods one more deck and
    /// leaves the top deck dry.</summary>
    private const float Gap = 165;

    /// <summary>The height of deck 1..5's floor.</summary>
    public static float Floor(int deck) { return (deck - 3) * Gap; }

    /// <summary>
    /// A later builder for the same name replaces an earlier one, and Host.LoadLevel logs an error
    /// and builds nothing for a name missing here.
    /// </summary>
    public static void Register()
    {
        Host.Register("NewMenu", NewMenuLevel);
        Host.Register("Mainmenu", () => { MainCamera(null, 100); Make("MainMenu", 0, 0).AddComponent<MainMenu>(); });
        Host.Register("CharSelect", CharSelectLevel);
        Host.Register("CreditsScreen", CreditsLevel);
        Host.Register("Ixrelor", IxrelorLevel);
        Host.Register("HighscoreScreen", () => { MainCamera(null, 100); Make("Highscores", 0, 0).AddComponent<Highscores>().myFont = font; });
        Host.Register("CharacterSelection", CharacterSelectionLevel);
    }

    /// <summary>
    /// Textures differ only by name, which is what the GUI record and Program.Look show of them.
    /// </summary>
    private static Texture2D Blank(string name) { return new Texture2D(64, 64, TextureFormat.ARGB32, false) { name = name }; }

    /// <summary>
    /// The position is local, so walls and hazards are placed relative to their deck; z is always
    /// 0.
    /// </summary>
    private static GameObject Make(string name, float x, float y, Transform parent = null, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    private static BoxCollider Box(GameObject go, float width, float height, bool trigger, float centerY = 0)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(width, height, 20);
        box.center = new Vector3(0, centerY, 0);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// z -100 keeps the camera off the z 0 plane that Make puts objects on; size is the
    /// orthographic half-height.
    /// </summary>
    private static Camera Camera(string name, float x, float y, float size, Transform parent = null, string tag = "Untagged")
    {
        GameObject go = Make(name, x, y, parent, tag);
        go.transform.localPosition = new Vector3(x, y, -100);
        Camera camera = go.AddComponent<Camera>();
        camera.orthographicSize = size;
        return camera;
    }

    /// <summary>
    /// Tagged MainCamera, the tag that Unity's Camera.main looks up and that Program.Look uses.
    /// </summary>
    private static Camera MainCamera(Transform parent, float size) { return Camera("Main Camera", 0, 0, size, parent, "MainCamera"); }

    private static Texture2D[] Parts(int count)
    {
        var parts = new Texture2D[count];
        for (int i = 0; i < count; i++) parts[i] = part;
        return parts;
    }

    /// <summary>A crew sprite with a part for every index a seed can name, so seeds stay as they are.</summary>
    private static DudeGraphics Dude(GameObject go)
    {
        // Without a renderer, Program.Look would not list the sprite as a drawn object.
        go.AddComponent<MeshRenderer>();
        DudeGraphics d = go.AddComponent<DudeGraphics>();
        d.Bodies = Parts(8);
        d.Faces_m = Parts(32); d.Faces_f = Parts(32);
        d.Clothing_m = Parts(64); d.Clothing_f = Parts(64);
        d.Haircuts_m = Parts(64); d.Haircuts_f = Parts(64);
        d.Accessories_m = Parts(32); d.Accessories_f = Parts(32);
        d.Hats_m = Parts(32); d.Hats_f = Parts(32);
        d.Suitcase = Parts(1);
        return d;
    }

    /// <summary>
    /// The feedback object is one shared template, not a copy per person; the crosshair is a new
    /// texture each time.
    /// </summary>
    private static T Person<T>(string name, float x, float y, string tag, GameObject feedback) where T : Avatar
    {
        GameObject go = Make(name, x, y, null, tag);
        go.layer = 8;
        CharacterController controller = go.AddComponent<CharacterController>();
        controller.height = 40;
        controller.radius = 10;
        go.AddComponent<AudioSource>();
        // The controller alone makes the person a mover in Host's trigger checks; the Rigidbody
        // lets Host.Frame move it by its velocity.
        go.AddComponent<Rigidbody>();
        T avatar = go.AddComponent<T>();
        avatar.ThrowFeedbackParticle = feedback;
        avatar.crosshairTex = Blank("crosshair");
        Dude(Make("DudeGraphics", 0, 0, go.transform));
        return avatar;
    }

    /// <summary>
    /// Each call makes five new textures; only the font is shared.
    /// </summary>
    private static void Speech(TextGUIScript text)
    {
        text.myFont = font;
        text.myTex = Blank("bubble");
        text.myFriendTex = Blank("friend bubble");
        text.like = Blank("like");
        text.happy = Blank("happy");
        text.lynch = Blank("lynch");
    }

    private static void NewMenuLevel()
    {
        // The four named cameras mark spots at x 0, 600 and 1200 and at (0, 700); the main camera
        // carries the menu script.
        Camera main = MainCamera(null, 200);
        main.gameObject.AddComponent<AudioSource>();
        NewMenu menu = main.gameObject.AddComponent<NewMenu>();
        Camera("FirstCamera", 0, 0, 200);
        Camera("SecondCamera", 600, 0, 150);
        Camera("ThirthCamera", 1200, 0, 150);
        Camera("CreditsCamera", 0, 700, 300);
        Make("MainMenuButtons", 0, 60);
        Make("Start_Class", 680, 40);
        Make("ReadyMenuButtons", 1280, 0);
        // Both pictures start at alpha 0, below the 0.01 that Program.Look needs before it prints
        // one.
        GUITexture credits = Make("Credits", 0.5f, 0).AddComponent<GUITexture>();
        credits.texture = Blank("credits");
        credits.color = new Color(1, 1, 1, 0);
        GUITexture controls = Make("Controls", 0.5f, 0.5f).AddComponent<GUITexture>();
        controls.color = new Color(1, 1, 1, 0);
        menu.typeTextures = new[] { Blank("controls Thrower"), Blank("controls Charger"), Blank("controls Lyncher") };
        menu.dudeGraphics = Dude(Make("Dude", 540, 0)).gameObject;
        Make("HighscoreList", 0, 0).AddComponent<HighscoreList>();
        Box(Make("Deck", 0, -150, null, "Deck"), 1400, 10, false, -5);
        Make("Sea", 0, -300, null, "Ocean");

        // Built like Person, but without a Rigidbody and with a 20 by 40 trigger box of its own.
        GameObject walker = Make("Walker", 0, 0);
        walker.layer = 8;
        CharacterController controller = walker.AddComponent<CharacterController>();
        controller.height = 40;
        controller.radius = 10;
        Box(walker, 20, 40, true).size = new Vector3(20, 40, 40);
        walker.AddComponent<AudioSource>();
        walker.AddComponent<SimpleWalkAvatar>();
        Dude(Make("DudeGraphics", 0, 0, walker.transform));
        // Spawner and destroyer face each other at x -600 and 600, at y -130: 20 above the deck
        // top at -150, which is half the 40 controller height.
        RandomDudeSpawner spawner = Make("RandomDudeSpawner", -600, -130).AddComponent<RandomDudeSpawner>();
        // Prefab takes the walker and its child out of Host's list and marks them templates, so
        // they get no Awake, Start, Update or OnGUI, not even from LoadLevel's deferred Awake
        // pass.
        spawner.RandomDude = Host.Prefab(walker);
        spawner.MinDuration = 2;
        spawner.MaxDuration = 4;
        GameObject destroyer = Make("Destroyer", 600, -130);
        Box(destroyer, 40, 100, true);
        destroyer.AddComponent<Destroyer>();
    }

    private static void CharSelectLevel()
    {
        MainCamera(null, 100);
        Dude(Make("Dude", 0, 0, null, "Player"));
        Make("Controls", 0, -60).AddComponent<MeshRenderer>();
        Make("CharSelect", 0, 0).AddComponent<CharSelect>().ControlTextures = new[] { Blank("controls Rager"), Blank("controls Panicker"), Blank("controls Lyncher") };
    }

    private static void CreditsLevel()
    {
        MainCamera(null, 200);
        Make("Credits", 0, 0).AddComponent<Credits>();
        // With the camera at 0 and size 200, y -300 starts the roll 100 below the bottom of the
        // view.
        GameObject roll = Make("credits1", 0, -300);
        roll.AddComponent<MeshRenderer>();
        roll.AddComponent<credits1>();
    }

    /// <summary>A row of three crew sprites, each under its seed field, and one Randomize for all.</summary>
    private static void CharacterSelectionLevel()
    {
        MainCamera(null, 100);
        GameObject crew = Make("CharacterRandomizer", 0, 0);
        crew.AddComponent<CharacterRandomizer>();
        // Character1 to Character3 sit at x -100, 0 and 100 under CharacterRandomizer.
        for (int i = 0; i < 3; i++) Dude(Make("Character" + (i + 1), -100 + i * 100, 0, crew.transform)).gameObject.AddComponent<CharacterSelection>();
    }

    /// <summary>Five decks (the top one open at both ends), stairs between neighbours and a
    /// second pair between decks 4 and 5, hazards on each deck, a steam vent, ninety passengers.</summary>
    private static void IxrelorLevel()
    {
        // Made a template before any person exists, so all 91 people share this one object, which
        // stays outside the world.
        GameObject feedback = Make("ThrowFeedbackParticle", 0, 0);
        feedback.AddComponent<ParticleSystem>();
        feedback.AddComponent<TimeDestroyComponent>().Seconds = 1;
        Host.Prefab(feedback);

        for (int i = 0; i < 5; i++)
        {
            // Deck 1's floor is at -330, deck 3's at 0, deck 5's at 330.
            float y = Floor(i + 1);
            GameObject deck = Make("Deck" + (i + 1), 0, y, null, "Deck");
            // Centred 5 below the object, the 10-high box spans y - 10 to y, so its top face is
            // the floor.
            Box(deck, 1000, 10, false, -5);
            if (i < 4)
            {
                // Walls span x ±500 to ±520, just past the deck's ends, and rise from the floor to
                // 155, the underside of the next deck's box at 165 - 10.
                Box(Make("Wall", -510, (Gap - 10) / 2, deck.transform), 20, Gap - 10, false);
                Box(Make("Wall", 510, (Gap - 10) / 2, deck.transform), 20, Gap - 10, false);
            }
            // Ground hazards are centred 40 up with 80-high boxes (0 to 80), roof ones 80 up with
            // 120-high boxes (20 to 140).
            Danger(deck, "Fire", -250, false);
            Danger(deck, "FireRoof", 250, true);
            Danger(deck, "SteamValveGround", -100, false);
            Danger(deck, "SteamValveRoof", 100, true);
            Danger(deck, "SteamValveGround2", 0, false);
            AIBaitScript bait = Make("Bait" + (i + 1), 0, y + 20).AddComponent<AIBaitScript>();
            bait.weight = 1;
            bait.width = 800;
            // Deck 1 has nothing below it, so pairs start at i = 1; x alternates 420, -420, e.g. i
            // = 1 puts Stairs1up at (420, -310) and Stairs2down at (420, -145).
            if (i == 0) continue;
            StairPair("Stairs" + i + "up", "Stairs" + (i + 1) + "down", i % 2 == 1 ? 420 : -420, y);
        }
        // Decks 4 and 5 already have a pair at -420; this one stands at 460.
        StairPair("Stairs4upRight", "Stairs5downRight", 460, Floor(5));
        GameObject vent = Make("Steam", -470, Floor(1) + 20);
        vent.AddComponent<ParticleSystem>();
        vent.AddComponent<Steam>().SteamActive = true;
        GameObject door = Make("HidingPlace_Door", -350, 20);
        Box(door, 30, 40, true);
        door.AddComponent<HidingPlace_Door>();

        // The ocean lies 120 below deck 1's floor; the kill trigger, 3000 wide, lies further down
        // at -700.
        GameObject ocean = Make("Ocean", 0, -450, null, "Ocean");
        ocean.AddComponent<Ocean>();
        Sound(Make("UnderWater", 0, 0, ocean.transform)).gameObject.AddComponent<UnderWater>();

        Avatar player = Person<Avatar>("Player", -175, 20, "Player", feedback);
        Speech(player.gameObject.AddComponent<TextGUIScript>());
        for (int i = 0; i < 90; i++)
        {
            // Eighteen a deck; deck 3's row leaves its left end (the player, the door) clear.
            float x = i / 18 == 2 ? -100 + i % 18 * 28 : -373 + i % 18 * 44;
            // e.g. i = 40: deck 40 / 18 + 1 = 3, slot 40 % 18 = 4, x = -100 + 4 × 28 = 12, y = 0 +
            // 20; the other rows run from -373 to 375 in steps of 44.
            AIScript npc = Person<AIScript>("Passenger", x, Floor(i / 18 + 1) + 20, "NPC", feedback);
            npc.gameObject.AddComponent<AIText>();
            Speech(npc.GetComponent<TextGUIScript>());
        }

        Sound(Make("DoomBringer", 0, 0)).gameObject.AddComponent<DoomBringer>();
        Captain captain = Make("Captain", 0, 0).AddComponent<Captain>();
        captain.myTex = Blank("captain bubble");
        captain.myFont = font;
        captain.captainTextureAlive = Blank("captain");
        captain.captainTextureGhost = Blank("ghost captain");
        HUD hud = Make("HUD", 0, 0).AddComponent<HUD>();
        hud.Textures = new[] { Blank("HUD Thrower"), Blank("HUD Charger"), Blank("HUD Lyncher"), Blank("HUD Ally") };
        hud.Background = Blank("HUD background");
        hud.CooldownTexture = Blank("cooldown");
        Make("NavigationMap", 0, 0).AddComponent<NavigationMap>();
        MainCamera(Make("CameraRig", 0, 0).transform, 200);

        Sound(Make("BirdSong", 0, 0, null, "Bird")).gameObject.AddComponent<MusicOverseer>();
        // The box spans 320 to 380 around deck 5's floor at 330; the music zone below spans 155 to
        // 215 around deck 4's floor at 165.
        GameObject birds = Make("Birds", 0, Floor(5) + 20);
        Box(birds, 1000, 60, true);
        birds.AddComponent<Birds>();
        GameObject music = Make("Music", 0, 0, null, "Music");
        Sound(music).gameObject.AddComponent<MusicOverseer>();
        GameObject zone = Make("MusicZone", 0, Floor(4) + 20, music.transform);
        Box(zone, 600, 60, true);
        zone.AddComponent<Music>();
        Sound(Make("Chatter", 0, 0)).gameObject.AddComponent<Chatter>();
        Sound(Make("HorizontalMusic", 0, Floor(2) + 20)).gameObject.AddComponent<HorizontalMusic>();
        // Of the looping sources that Sound makes in this level, only this one is audible at build
        // time.
        AudioSource accordion = Sound(Make("Accordeon", 300, Floor(5) + 20));
        accordion.volume = 1;
        accordion.gameObject.AddComponent<AccordeonSelection>();
        GameObject kill = Make("KillTrigger", 0, -700);
        Box(kill, 3000, 100, true);
        kill.AddComponent<KillTrigger>();
    }

    /// <summary>
    /// Program.Look lists a source only above volume 0.01, and only if it loops or plays, so these
    /// count as sounding yet stay unlisted while their volume is 0.
    /// </summary>
    private static AudioSource Sound(GameObject go)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.volume = 0;
        source.loop = true;
        return source;
    }

    private static void Danger(GameObject deck, string tag, float x, bool roof)
    {
        GameObject go = Make(tag, x, roof ? 80 : 40, deck.transform, tag);
        go.layer = (int)LayerList.TRIGGER;
        Box(go, 60, roof ? 120 : 80, true);
        Sound(go);
        go.AddComponent<ParticleSystem>().enableEmission = false;
        Danger danger = go.AddComponent<Danger>();
        // Only the tag prefix picks the kind: the three SteamValve tags give gas, and Fire and
        // FireRoof give fire.
        danger.gasDanger = tag.StartsWith("Steam");
        danger.fireDanger = !danger.gasDanger;
    }

    /// <summary>Stairs at x from the deck below to the deck at y, each the other's end point.</summary>
    private static void StairPair(string downName, string upName, float x, float y)
    {
        // The lower stair stands 20 above the floor below (y - 165 + 20) and the upper one 20
        // above y; e.g. y = 330 gives 185 and 350.
        Stairs down = Stair(downName, x, y - Gap + 20), up = Stair(upName, x, y + 20);
        down.EndPoint = up;
        up.EndPoint = down;
    }

    private static Stairs Stair(string name, float x, float y)
    {
        GameObject go = Make(name, x, y, null, "Stairs");
        Box(go, 30, 40, true);
        go.AddComponent<AudioSource>();
        return go.AddComponent<Stairs>();
    }
}
