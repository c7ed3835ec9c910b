/*
 * Runs the 3D menu as a state machine of MainMenu, Start, Ready, Credits and Loading, moving the
 * main camera between preset camera objects and cross-fading each panel's GUI alpha with iTween.
 * Every OnGUI pass draws all panels; a button acts only when the state matches its panel. Picking
 * an ability stores it in CharSelect.type, and Play fades the screen and then LoadGame stores the
 * preview character's seed before loading the game scene.
 */
using UnityEngine;

public class NewMenu : MonoBehaviour
{
    /// <summary>
    /// Set by the high score screen before it returns here; when true, Start opens the class screen
    /// with no transition.
    /// </summary>
    public static bool ContinueGame = false;

    private System.Random rnd = new System.Random();

    private State state = State.MainMenu;
    /// <summary>
    /// Each 0 to 1 alpha sets GUI.color for its panel and changes only through the Change*Alpha
    /// callbacks that iTween.ValueTo calls.
    /// </summary>
    private float mainAlpha = 1;
    private float startAlpha = 0.0f;
    private float readyAlpha = 0.0f;

    /// <summary>
    /// Seconds for camera moves and panel fades; several transitions use half or double of it.
    /// </summary>
    public float TransitionTime = 0.5f;

    private GameObject mainMenuButtons;
    private GameObject thirdCamera;
    private GameObject secondCamera;
    private GameObject firstCamera;
    private GameObject creditsCamera;
    private GameObject startClass;
    private GameObject readyClass;
    public GameObject dudeGraphics;
    private Avatar avatar;
    private GameObject credits;
    private GameObject controls;
    /// <summary>
    /// Set by AbilityButton while the mouse is over an ability button, and cleared at each
    /// start-panel pass.
    /// </summary>
    private bool insideStartTex = false;
    private float startTexAlpha = 0;
    public Texture2D[] typeTextures;
    private float creditsShowTime;

    private void Start()
    {
        state = State.MainMenu;
        mainMenuButtons = GameObject.Find("MainMenuButtons");
        firstCamera = GameObject.Find("FirstCamera");
        secondCamera = GameObject.Find("SecondCamera");
        // Each name must match a scene object exactly as written.
        thirdCamera = GameObject.Find("ThirthCamera");
        creditsCamera = GameObject.Find("CreditsCamera");
        startClass = GameObject.Find("Start_Class");
        readyClass = GameObject.Find("ReadyMenuButtons");
        credits = GameObject.Find("Credits");
        controls = GameObject.Find("Controls");
        avatar = dudeGraphics.GetComponent<Avatar>();

        // The preview starts with the last chosen seed, so returning to the menu shows the same
        // character.
        dudeGraphics.GetComponent<DudeGraphics>().Seed = CharSelect.selectedSeed;

        // Adds the iTween fade overlay that StartZEGAME later fades in.
        iTween.CameraFadeAdd();
        iTween.CameraFadeDepth(-20);



        if (ContinueGame)
        {
            // With TransitionTime at zero, GotoStart's tweens finish at once; restoring it keeps
            // later transitions animated.
            float temp = TransitionTime;
            TransitionTime = 0;
            GotoStart(Camera.main.gameObject);
            TransitionTime = temp;
        }

    }

    void Update()
    {
        if (state == State.Credits)
        {
            // Example: the credits rise 0.1 viewport units per second, reaching 3.5 at 35 seconds,
            // when the menu returns to main by itself.
            float realTime = Time.time - creditsShowTime;
            credits.transform.position = new Vector3(0.5f, realTime / 10, 0);
            if (realTime > 35)
            {
                GotoMain(creditsCamera);
            }
        }
    }

    private enum State
    {
        MainMenu,
        Start,
        Ready,
        Credits,
        Loading
    }

    void OnGUI()
    {
        DrawMainMenuGUI();
        DrawStartMenuGUI();
        DrawReadyMenuGUI();
        DrawCreditsMenuGUI();

        RaycastHit hit;
        // While Fire1 is held, clicking any object with a DudeGraphics in its children copies that
        // look to the preview.
        if (Input.GetButton("Fire1") && Physics.Raycast(Camera.mainCamera.ScreenPointToRay(Input.mousePosition), out hit))
        {
            DudeGraphics dg;
            // The assignment works as a test through the Unity object bool conversion, which is
            // false when no component is found.
            if (dg = hit.collider.gameObject.GetComponentInChildren<DudeGraphics>())
            {
                var d = dudeGraphics.GetComponent<DudeGraphics>();
                d.Seed = dg.Seed;
                // The copied seed passes through ValidateRandomSeed before the redraw.
                d.ValidateRandomSeed();
                d.RegenerateTexture();
            }
        }
    }

    private void DrawCreditsMenuGUI()
    {
        // The Back button takes the credits texture color, so it fades with the credits.
        GUI.color = credits.guiTexture.color;
        if (GUI.Button(new Rect(20, Screen.height - 50, 100, 30),
                    "Back") == true)
        {
            if (state == State.Credits)
            {
                GotoMain(creditsCamera);
            }
        }
    }

    private void DrawMainMenuGUI()
    {
        Vector3 screenPoint = Camera.mainCamera.WorldToScreenPoint(mainMenuButtons.transform.position);
        // Screen y grows upward and GUI y downward, so y is flipped against pixelHeight and moved
        // 64 pixels higher.
        Vector3 pos = new Vector3(screenPoint.x, Camera.mainCamera.pixelHeight - screenPoint.y - 64, 0);
        GUI.color = new Color(1, 1, 1, mainAlpha);
        if (GUI.Button(new Rect(pos.x - 100, pos.y - 60, 200, 30),
            "Start") == true)
        {
            if (state == State.MainMenu)
            {
                GotoStart(firstCamera);
            }
        }
        if (GUI.Button(new Rect(pos.x - 100, pos.y - 20, 200, 30),
            "Credits") == true)
        {
            if (state == State.MainMenu)
            {
                GotoCredits();
            }
        }
        // With the short-circuit, the Quit button is drawn only in the Windows player.
        if (Application.platform == RuntimePlatform.WindowsPlayer
        && GUI.Button(new Rect(pos.x - 100, pos.y + 50, 200, 30),
                    "Quit") == true)
        {
            Application.Quit();
        }
    }

    private void DrawStartMenuGUI()
    {
        Vector3 screenPoint = Camera.mainCamera.WorldToScreenPoint(startClass.transform.position);
        Vector3 pos = new Vector3(screenPoint.x, Camera.mainCamera.pixelHeight - screenPoint.y - 64, 0);
        GUI.color = new Color(1, 1, 1, startAlpha);
        insideStartTex = false;
        if (AbilityButton(new Rect(pos.x - 100, pos.y - 45, 200, 30), Avatar.AbilityType.Thrower))
        {
            if (state == State.Start)
            {
                GotoReady(Avatar.AbilityType.Thrower);
            }
        }

        if (AbilityButton(new Rect(pos.x - 100, pos.y - 5, 200, 30), Avatar.AbilityType.Charger))
        {
            if (state == State.Start)
            {
                GotoReady(Avatar.AbilityType.Charger);
            }
        }

        if (AbilityButton(new Rect(pos.x - 100, pos.y + 35, 200, 30), Avatar.AbilityType.Lyncher))
        {
            if (state == State.Start)
            {
                GotoReady(Avatar.AbilityType.Lyncher);
            }
        }
        // Without hover this pass, the controls image eases back toward 0.
        if (!insideStartTex)
        {
            startTexAlpha = iTween.FloatUpdate(startTexAlpha, 0, 10);
        }
        // Multiplying by startAlpha keeps the controls image hidden whenever the start panel is
        // faded out.
        controls.guiTexture.color = new Color(1, 1, 1, startTexAlpha * startAlpha);



        if (GUI.Button(new Rect(pos.x - 100, pos.y + 125, 200, 30),
            "Back") == true)
        {
            if (state == State.Start)
            {
                GotoMain(secondCamera);
            }
        }

        // The Randomize button sits 54 world units below the preview character.
        screenPoint = Camera.mainCamera.WorldToScreenPoint(dudeGraphics.transform.position + Vector3.down * 54);
        pos = new Vector3(screenPoint.x, Camera.mainCamera.pixelHeight - screenPoint.y - 64, 0);
        if (GUI.Button(new Rect(pos.x - 100, pos.y - 15, 200, 30), "Randomize"))
        {
            RandomizeDudeGraphics();
        }
    }

    /// <summary>
    /// Draws an ability button labelled with the enum name and returns whether it was clicked;
    /// hovering eases the controls image in and shows typeTextures at the enum's index, so that
    /// array must follow AbilityType order.
    /// </summary>
    private bool AbilityButton(Rect rect, Avatar.AbilityType type)
    {
        Vector3 mouse = Input.mousePosition;
        // Mouse y counts from the bottom and GUI rects from the top, so it is flipped with
        // Screen.height.
        if (mouse.x > rect.xMin
            && mouse.x < rect.xMax
            && Screen.height - mouse.y > rect.yMin
            && Screen.height - mouse.y < rect.yMax)
        {
            startTexAlpha = iTween.FloatUpdate(startTexAlpha, 1, 10);
            insideStartTex = true;
            controls.guiTexture.texture = typeTextures[(int)type];
        }


        return GUI.Button(rect, type.ToString());
    }

    private void DrawReadyMenuGUI()
    {
        Vector3 screenPoint = Camera.mainCamera.WorldToScreenPoint(readyClass.transform.position);
        Vector3 pos = new Vector3(screenPoint.x, Camera.mainCamera.pixelHeight - screenPoint.y - 64, 0);
        GUI.color = new Color(1, 1, 1, readyAlpha);
        if (GUI.Button(new Rect(pos.x - 100, pos.y - 25, 200, 50),
                    "Play") == true)
        {
            if (state == State.Ready)
            {
                StartZEGAME();
            }
        }

        if (GUI.Button(new Rect(pos.x - 75, pos.y + 35, 150, 30),
                    "Back") == true)
        {
            if (state == State.Ready)
            {
                GotoStart(thirdCamera);
            }
        }
    }

    private void StartZEGAME()
    {
        // No menu button acts while the game loads.
        state = State.Loading;
        // Fades this object's audio volume to 0 over 0.4 seconds, pitch kept at 1.
        iTween.AudioTo(this.gameObject, 0, 1, 0.4f);
        // The level loads only when the one-second fade to full cover completes, through the
        // oncomplete call to LoadGame on this object.
        iTween.CameraFadeTo(iTween.Hash("amount", 1.0f, "time", 1, "oncomplete", "LoadGame",
            "oncompletetarget", this.gameObject));
        if (readyAlpha > 0)
        {
            iTween.ValueTo(Camera.main.gameObject, iTween.Hash("from", readyAlpha, "to", 0f,
                "time", TransitionTime / 2, "onupdate", "ChangeReadyMenuAlpha", "easetype", iTween.EaseType.easeOutQuad));
        }
    }

    private void RandomizeDudeGraphics()
    {
        DudeGraphics graph = dudeGraphics.GetComponent<DudeGraphics>();
        // RegenerateTexture folds each part index into its array's range and writes the folded
        // seed back.
        graph.Seed = rnd.Next();
        graph.RegenerateTexture();
    }

    /// <summary>
    /// Moves to the class screen, fading the start panel in and the other panels out only where
    /// they are visible.
    /// </summary>
    private void GotoStart(GameObject from)
    {
        state = State.Start;
        MoveCamera(from, secondCamera);
        iTween.ValueTo(Camera.main.gameObject, iTween.Hash("from", 0, "to", 1.0f,
            "time", TransitionTime, "onupdate", "ChangeMenuAlpha", "easetype", iTween.EaseType.easeOutQuad));
        if (readyAlpha > 0)
        {
            iTween.ValueTo(Camera.main.gameObject, iTween.Hash("from", readyAlpha, "to", 0f,
                "time", TransitionTime, "onupdate", "ChangeReadyMenuAlpha", "easetype", iTween.EaseType.easeOutQuad));
        }
        if (mainAlpha > 0)
        {
            iTween.ValueTo(Camera.main.gameObject, iTween.Hash("from", mainAlpha, "to", 0f,
                "time", TransitionTime, "onupdate", "ChangeMainMenuAlpha", "easetype", iTween.EaseType.easeOutQuad));
        }
    }

    void MoveCamera(GameObject from, GameObject to)
    {
        MoveCamera(from, to, TransitionTime);
    }

    void MoveCamera(GameObject from, GameObject to, float transition)
    {
        iTween.MoveTo(Camera.main.gameObject, to.transform.position, transition);
        // The size tween starts from the from camera's size, not the main camera's current one, so
        // from must be the view now shown or the size jumps.
        iTween.ValueTo(Camera.main.gameObject, iTween.Hash("from", from.camera.orthographicSize,
            "to", to.camera.orthographicSize, "time", transition, "onupdate", "ChangeOrthographicSize",
            "easetype", iTween.EaseType.easeOutQuad));
    }

    private void GotoMain(GameObject from)
    {
        state = State.MainMenu;
        MoveCamera(from, firstCamera);
        iTween.ValueTo(Camera.main.gameObject, iTween.Hash("from", mainAlpha, "to", 1f,
            "time", TransitionTime / 2, "onupdate", "ChangeMainMenuAlpha", "easetype", iTween.EaseType.easeOutQuad));
        if (startAlpha > 0)
        {
            iTween.ValueTo(Camera.main.gameObject, iTween.Hash("from", startAlpha, "to", 0f,
                "time", TransitionTime / 2, "onupdate", "ChangeMenuAlpha", "easetype", iTween.EaseType.easeOutQuad));
        }
        if (readyAlpha > 0)
        {
            iTween.ValueTo(Camera.main.gameObject, iTween.Hash("from", readyAlpha, "to", 0f,
                "time", TransitionTime / 2, "onupdate", "ChangeReadyMenuAlpha", "easetype", iTween.EaseType.easeOutQuad));
        }
        // The credits fade out on every return to main, shown or not.
        iTween.FadeTo(credits, iTween.Hash("alpha", 0f, "time", TransitionTime / 2, "easetype", iTween.EaseType.easeInQuad));
    }

    private void GotoReady(Avatar.AbilityType type)
    {
        state = State.Ready;
        // The static type survives the scene load; HUD uses it to pick the overlay.
        CharSelect.type = type;
        // Ready is reached only from the start panel, so the move always begins at secondCamera.
        MoveCamera(secondCamera, thirdCamera);
        iTween.ValueTo(Camera.main.gameObject, iTween.Hash("from", 0f, "to", 1.0f,
            "time", TransitionTime, "onupdate", "ChangeReadyMenuAlpha", "easetype", iTween.EaseType.easeOutQuad));
        if (startAlpha > 0)
        {
            iTween.ValueTo(Camera.main.gameObject, iTween.Hash("from", startAlpha, "to", 0f,
                "time", TransitionTime / 2, "onupdate", "ChangeMenuAlpha", "easetype", iTween.EaseType.easeOutQuad));
        }
        if (mainAlpha > 0)
        {
            iTween.ValueTo(Camera.main.gameObject, iTween.Hash("from", mainAlpha, "to", 0f,
                "time", TransitionTime / 2, "onupdate", "ChangeMainMenuAlpha", "easetype", iTween.EaseType.easeOutQuad));
        }
    }

    private void GotoCredits()
    {
        state = State.Credits;
        // Credits open from the main menu, so the size tweens from firstCamera's value.
        MoveCamera(firstCamera, creditsCamera, TransitionTime * 2);
        if (startAlpha > 0)
        {
            iTween.ValueTo(Camera.main.gameObject, iTween.Hash("from", startAlpha, "to", 0f,
                "time", TransitionTime / 2, "onupdate", "ChangeMenuAlpha", "easetype", iTween.EaseType.easeOutQuad));
        }
        if (mainAlpha > 0)
        {
            iTween.ValueTo(Camera.main.gameObject, iTween.Hash("from", mainAlpha, "to", 0f,
                "time", TransitionTime / 2, "onupdate", "ChangeMainMenuAlpha", "easetype", iTween.EaseType.easeOutQuad));
        }
        if (readyAlpha > 0)
        {
            iTween.ValueTo(Camera.main.gameObject, iTween.Hash("from", readyAlpha, "to", 0f,
                "time", TransitionTime / 2, "onupdate", "ChangeReadyMenuAlpha", "easetype", iTween.EaseType.easeOutQuad));
        }
        // With the default TransitionTime the credits fade in over 2 seconds.
        iTween.FadeTo(credits, iTween.Hash("alpha", 1f, "time", TransitionTime * 4, "easetype", iTween.EaseType.easeInQuad));
        // Starts the scroll clock that Update reads.
        creditsShowTime = Time.time;
    }

    /// <summary>
    /// These callbacks are found by the names given as onupdate in the iTween hashes, so renaming
    /// one breaks its tween.
    /// </summary>
    void ChangeOrthographicSize(float val)
    {
        Camera.mainCamera.orthographicSize = val;
    }

    void ChangeMenuAlpha(float val)
    {
        startAlpha = val;
    }

    void ChangeReadyMenuAlpha(float val)
    {
        readyAlpha = val;
    }

    void ChangeMainMenuAlpha(float val)
    {
        mainAlpha = val;
    }

    void LoadGame()
    {
        // Start reads this seed back when the menu scene loads again.
        CharSelect.selectedSeed = dudeGraphics.GetComponent<DudeGraphics>().Seed;
        Application.LoadLevel("Ixrelor");
    }
}
