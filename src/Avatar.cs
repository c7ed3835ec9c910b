/*
 * Drives one character in a side-on 2D scene, which can be the player or a non-player, on top of
 * Unity's CharacterController. Each frame, Update refreshes the deck under the avatar and reads
 * input or wanders. It then turns ability requests into coroutines and moves the controller with
 * gravity. Throw, push, shoot, charge and lynch change a target avatar's HasControl, Tripped and
 * speed fields directly. Its own coroutines hand control back once it lands. Allies share one
 * friends list object whose element 0 is the group's leader. Cooldowns toggle the matching
 * *Possible flag through an EnableDisable callback and also feed the player's HUD.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Avatar : MonoBehaviour
{
	/// <summary>
	/// The player's value is taken from CharSelect in Start and decides which two abilities are
	/// enabled.
	/// </summary>
	public enum AbilityType
	{
		Thrower, Charger, Lyncher,
	}

	/// <summary>
	/// Callback used by Cooldown and TrulyStartAbilityCooldown: it is called with false when the
	/// timer starts and with true when it ends.
	/// </summary>
	public delegate void EnableDisable(bool enable);

	/// <summary>
	/// Z rotation in degrees applied while tripped, thrown or charged, which lays the sprite nearly
	/// flat.
	/// </summary>
	private const float TripAngle = 89;
	/// <summary>
	/// Downward acceleration added to verticalSpeed every frame in ProcessMovement, in units per
	/// second squared.
	/// </summary>
	private const float Gravity = -800.0f;
	
	public string characterName; //for highscore purposes
	/// <summary>
	/// Incremented in each avatar's Start.
	/// </summary>
	public static int NumAlive {get; set;}
	
	public bool isGrounded {get{return controller.isGrounded;}}
	
	/// <summary>
	/// Unit x vector, +1 or -1, taken from the sign of localScale.x, which ProcessMovement sets to
	/// ±1 whenever the avatar moves.
	/// </summary>
	public Vector3 FacingDirection
	{
		get { return new Vector3(transform.localScale.x / Math.Abs(transform.localScale.x), 0, 0); }
	}
	
	private bool isPlayer;
	private GameObject camera;
	private GameObject player;
	protected GameObject ocean;

	/// <summary>
	/// Deck-tagged object under the avatar, refreshed by Update only while grounded; null lets
	/// non-player avatars fall back to random wandering.
	/// </summary>
	public GameObject myDeck = null;

	/// <summary>
	/// When false, ProcessMovement ignores input and keeps the last measured horizontalSpeed, so an
	/// avatar that was pushed or thrown slides on its own momentum.
	/// </summary>
	public bool HasControl = true;
	/// <summary>
	/// When false, horizontal movement is zeroed and the avatar cannot turn or jump, even if it
	/// still has control.
	/// </summary>
	[HideInInspector]
	public bool AllowMovement = true;
	/// <summary>
	/// Forces the walking bob in Update even when the avatar is not moving.
	/// </summary>
	public bool WalkOverride = false;
	
	public float MovementSpeedHorizontal = 128;
	public float MovementSpeedVertical = 256;
	public float MovementMaxVelocityChange = 128;
	
	/// <summary>
	/// Only the x part is used; it is scaled by MovementSpeedHorizontal in ProcessMovement.
	/// </summary>
	protected Vector3 inputMovement;

	public bool JumpPossible = true;
	public float JumpImpulse = 120;
	public float JumpCooldown = 0.1f;
    protected bool isJumping = false;
	private bool isInJump = false;
	public float TripRestoreTime = 3;

	private Vector3 sphereCastPosition;
	private float distanceToGround;

	/// <summary>
	/// Set after a step or while holding a grabbed avatar, so a held Step button fires only once
	/// until it is released.
	/// </summary>
	protected bool justStepped = false;
    /// <summary>
    /// While true, ProcessMovement returns right after CheckOcean, so the thrower can place the
    /// avatar by hand.
    /// </summary>
    public bool IsKinematic = false;
    /// <summary>
    /// The VisualTrigger object last entered; Step sends TakeStep to it.
    /// </summary>
    [HideInInspector]
    public GameObject activeTrigger = null;
	
	public GameObject graphics;

	[HideInInspector]
	public bool inOcean = false;

	/// <summary>
	/// The avatar currently being held by ThrowAvatar; while it is set, no other ability can start.
	/// </summary>
	private GameObject controllingAvatar = null;

	//Charging stuff
	
	public bool ChargePossible = true;
	public float ChargeImpulse = 500;
	public float ChargeAngle = 30;
	public float ChargeRange = 16;
	public float ChargeSpeedMultiplier = 4;
	public float ChargeCooldown = 0.5f;
	public float ChargeTime = 2;
	public float ChargeBumpImpulse = 300;
	public float ChargeBumpAngle = 20;
	public GameObject ChargeEffect;
	/// <summary>
	/// True only between the start and the end of ChargeAvatar; ProcessMovement forces input along
	/// the facing direction while it holds.
	/// </summary>
	private bool Charging = false;

	//Push stuff

	public bool PushPossible = true;
	public float PushRange = 50;
	public float PushImpulse = 300;
	public float PushAngle = 30;
	public float PushCooldown = 0.5f;
	public GameObject PushParticle;

	//Shoot stuff

	public bool ShootPossible = true;
	public float ShootRange = 50;
	public float ShootImpulse = 300;
	public float ShootAngle = 30;
	public float ShootCooldown = 0.5f;
	public GameObject ShootParticle;

    /// <summary>
    /// Set while lying down after a trip, throw, charge or death; tripped avatars are skipped by
    /// charge and throw feedback.
    /// </summary>
    private bool Tripped = false;
    
    //Throw stuff
    
    public bool ThrowPossible = true;
    public float ThrowImpulse = 400f;
    public float ThrowRange = 50;
    public float ThrowGrabDistance = 10;
    public float ThrowMaxAngle = 30;
    public float ThrowMinAngle = 10;
    public float ThrowCooldown = 0.5f;
    public float ThrowFeedbackRange = 64;
    public float ThrowFeedbackImpulse = 500;
    public float ThrowFeedbackMinAngle = 10;
    public float OceanSpeedFactor = 0.5f;
    public GameObject ThrowFeedbackParticle;
    
    //Lynch stuff
    public bool LynchPossible = true;
    public float LynchRange = 50;
	public float LynchCrosshairRange = 100;
	public float LynchCallDistance = 100;
	public float LynchCooldown = 2;
	public float LynchDuration = 3;
	public float LynchChance = 0.5f;
	public int LynchMaximum = 3;

	public bool IsInvulnerable = false;
	public bool IsDead = false;
    public float DeathFadeTime = 1;
	public float DeathTime = 1;
    
    public bool HidePossible = true;
	public float HideCooldown = 1;
	
	/// <summary>
	/// Set on every airborne frame so the next grounded frame queries the deck again.
	/// </summary>
	protected bool myDeckInvalid = true;

	/// <summary>
	/// Per-frame requests set by GetInput and consumed, then cleared, by ProcessInput; goingToAlly
	/// is cleared only there.
	/// </summary>
	protected bool goingToPush;
	protected bool goingToThrow;
	protected bool goingToCharge;
	protected bool goingToLynch;
	protected bool goingToShoot;
	protected bool goingToAlly;
    
    public AbilityType myType;
	/// <summary>
	/// Shared list object: AddToFriendList hands the same list to every member, and element 0 is
	/// the avatar that created it in Start.
	/// </summary>
	public List<Avatar> friends;
	public int MaximumFriends = 3;
	public float AllyDistance = 20;
	
	public ParticleSystem CooldownParticleType;
	/// <summary>
	/// Per-avatar instance of CooldownParticleType, played whenever an ability cooldown finishes.
	/// </summary>
	private ParticleSystem cooldownParticles;

	/// <summary>
	/// Set once the avatar first touches the ocean and never cleared here, so the splash sound
	/// plays once per avatar.
	/// </summary>
	private bool splash;
	protected CharacterController controller;
	private float horizontalSpeed;
	private float verticalSpeed;
	protected CollisionFlags collisionFlags;
	private float animationTime;
	public TextGUIScript text;
	public Avatar Friend;
	private GameObject chargeEffect;
	/// <summary>
	/// Seconds spent without a deck; after 0.5 the avatar starts wandering at random.
	/// </summary>
	private float noPossibleMoveTime;
	public Texture crosshairTex;
	private bool toggle;
	private float stepHeight = 0.1f;
	private float deltaStep = 0.3f;

	/// <summary>
	/// Creates the cooldown particle as a child placed 0.001 units toward the camera, which sits at
	/// z = -100, so it draws in front of the sprite.
	/// </summary>
	private void Awake()
	{
		if(CooldownParticleType != null)
		{
			cooldownParticles = Instantiate(CooldownParticleType) as ParticleSystem;
			cooldownParticles.transform.parent = transform;
			cooldownParticles.transform.localPosition = new Vector3(0,0,-0.001f);
		}
	}
	
	/// <summary>
	/// Draws the lynch crosshair for a player Lyncher at the same point LynchAvatar searches
	/// around.
	/// </summary>
	private void OnGUI()
	{
		if(isPlayer && !DoomBringer.CivilizedMode && myType == AbilityType.Lyncher)
		{
		    Vector3 crosshairPosition = Camera.mainCamera.WorldToScreenPoint(transform.position + new Vector3(FacingDirection.x * LynchCrosshairRange, 0, 0));
		    // GUI coordinates put the origin at the top left while WorldToScreenPoint puts it at
		    // the bottom left, so y is flipped; the 40×40 texture is centred with the ±20 offsets.
		    GUI.DrawTexture(new Rect(crosshairPosition.x - 20, Screen.height - (crosshairPosition.y + 20), 40, 40), crosshairTex);
		}
	}
	/// <summary>
	/// Virtual, so subclasses run their own setup; NPCs keep their inspector ability flags, while
	/// the player's flags are rebuilt from CharSelect.
	/// </summary>
	protected virtual void Start()
	{
		NumAlive++;
		text = GetComponent<TextGUIScript>();
        friends = new List<Avatar>();
        // The avatar starts as the sole member and leader of its own group; checks such as
        // friends[0] == npc rely on this.
        friends.Add(this);
		controller = GetComponent<CharacterController>();
		
		int numTypes = Enum.GetValues(typeof(AbilityType)).Length;
		int randomType = UnityEngine.Random.Range(0, numTypes);

		player = GameObject.FindWithTag("Player");
		camera = GameObject.FindWithTag("MainCamera");
		ocean = GameObject.FindWithTag("Ocean");
		
		// Only the tag decides player status; isPlayer gates input for the player, the camera, HUD
		// updates and highscore naming.
		if(gameObject.tag == "Player")
		{
			isPlayer = true;
		}
		graphics = transform.FindChild("DudeGraphics").gameObject;
		
		DudeGraphics Dgraphics = GetComponentInChildren<DudeGraphics>();
		// Every ability is first switched off, then each type turns on exactly two of them:
		// Thrower gets throw and push, Charger gets charge and push, Lyncher gets lynch and shoot.
		if(isPlayer)
		{
		    Dgraphics.Seed = CharSelect.selectedSeed;

			ThrowPossible = false;
			PushPossible = false;
			ShootPossible = false;
			ChargePossible = false;
			LynchPossible = false;
			
			myType = CharSelect.type;
			
			switch(CharSelect.type)
			{
			    case AbilityType.Thrower:    ThrowPossible = true;  PushPossible = true;                 break;
			    case AbilityType.Charger: ChargePossible = true;  PushPossible = true;                 break;
			    case AbilityType.Lyncher:  LynchPossible = true; ShootPossible = true;                 break;
			}
		}
	}

	private void OnDestroy()
	{
		
	}

	/// <summary>
	/// Frame order matters: the flags are cleared, GetInput sets them, ProcessInput starts
	/// abilities, and ProcessMovement then moves using the inputMovement just set.
	/// </summary>
	protected virtual void Update()
	{	
		if(inOcean && !splash)
		{
			splash = true;
			// Random.Range with ints excludes the upper bound, so the values 0 to 2 pick one of
			// the three splash clips.
			int soundNumber = UnityEngine.Random.Range(0,3);
			switch(soundNumber)
			{
				case 0: audio.clip = (AudioClip)Resources.Load("Splash 1");break;
				case 1: audio.clip = (AudioClip)Resources.Load("Splash 2");break;
				case 2: audio.clip = (AudioClip)Resources.Load("Splash 3");break;
			}
			audio.dopplerLevel = 0;
			audio.rolloffMode = AudioRolloffMode.Logarithmic;
			audio.maxDistance = 1500;
			audio.PlayOneShot(audio.clip);
			// Avatars tagged soundscape are killed on their first splash.
			if(gameObject.tag == "soundscape")
			{
				Kill ();
			}
		}
		// The deck is looked up only on grounded frames, because FindDeck casts downward and could
		// miss while the avatar is in the air.
		if(myDeck == null || myDeckInvalid)
		{
			if(controller.isGrounded){
			myDeck = FindDeck(transform.position);
			myDeckInvalid = false;}
		}

		if(!controller.isGrounded)
		{
			myDeckInvalid = true;
		}
		
		// Set flags to false
		isJumping = false;
		goingToThrow = false;
		goingToCharge = false;
		goingToPush = false;
		goingToLynch = false;
		goingToShoot = false;
        
        // Players always read input; non-players read it only while standing on a deck.
        if(isPlayer || myDeck != null)
        {
			GetInput();
			noPossibleMoveTime = 0;
        }
        else
        {
			// Random.value lies in [0,1], so the x input lies in [-0.5, 0.5]; once the timer
			// passes 0.5 a new direction is drawn every frame.
			if(noPossibleMoveTime > .5)
			{
				inputMovement = Vector3.right * (.5f - UnityEngine.Random.value);
			}
			else
			{
				noPossibleMoveTime += Time.deltaTime;
			}
        }
		
        
        ProcessInput();
		ProcessMovement();

		// Only the player moves the main camera.
		if(isPlayer)
		{
			HandleCamera();
		}
		// Walking bob: y = (1 - cos(t·speed/6))·1.5 swings between 0 and 3. At speed 128 one bob
		// lasts 2π·6/128 ≈ 0.29 s.
		if((HasControl && AllowMovement && isGrounded && Math.Abs(horizontalSpeed) > 0.1) || WalkOverride){
			graphics.transform.localPosition = new Vector3(0,(float)(-Math.Cos(animationTime*horizontalSpeed/6)+1)*1.5f, 0);
			animationTime += Time.deltaTime;
		}
		else if(Tripped){
			graphics.transform.localPosition = new Vector3(-10*FacingDirection.x, 0, 0);
		}
		else{
			animationTime = 0;
			graphics.transform.localPosition = new Vector3(0,0,0);
		}
	}
	
	/// <summary>
	/// Keeps the camera on the avatar at z = -100 and rolls its parent by up to ±3 degrees, with a
	/// period of 2π/0.3 ≈ 21 seconds.
	/// </summary>
	private void HandleCamera()
	{
		camera.transform.position = new Vector3(transform.position.x, transform.position.y, -100);
		camera.transform.parent.eulerAngles = new Vector3(0,0,3 * (float)Math.Sin(0.3 * Time.time));
	}
	/// <summary>
	/// Clears both stored speeds; with HasControl false the avatar then stops instead of coasting.
	/// </summary>
	public void Stop()
	{
		horizontalSpeed = 0;
		verticalSpeed = 0;
	}
	
	/// <summary>
	/// Casts 90 units straight down and returns the first Deck-tagged collider in the hit array, or
	/// null when none is hit.
	/// </summary>
	protected GameObject FindDeck(Vector3 fromPos)
	{
		RaycastHit[] hits = Physics.RaycastAll(fromPos, Vector3.down, 90f);

		for (int i = 0; i < hits.Length; i++)
		{
			GameObject other = hits[i].collider.gameObject;
			
			if(other.CompareTag("Deck"))	
			{
				return other;
			}
		}
		
		return null;
	}
	
	private void ProcessMovement()
	{		
		// Runs before the kinematic check so inOcean stays current even while the avatar is being
		// carried.
		CheckOcean();
		
		if(IsKinematic)
		{
			return;
		}
		
		
		// A charge overrides player or AI input with full speed along the facing direction.
		if(Charging)
		{
			inputMovement = new Vector3(FacingDirection.x, 0, 0);
		}
		float oceanFactor = inOcean ? OceanSpeedFactor : 1f;
		float horizontal;
		// Without control, the horizontal speed measured last frame carries over, which is how
		// push, throw and charge impulses play out.
		if(HasControl)
		{
			horizontal = inputMovement.x * MovementSpeedHorizontal * oceanFactor;
		}
		else
		{
			horizontal = horizontalSpeed;
		}
		// Turning is done by flipping localScale.x, which FacingDirection reads back; the 0.01
		// threshold keeps the last facing when standing still.
		if(AllowMovement && Math.Abs(horizontal) > 0.01f)
		{
			transform.localScale = new Vector3(horizontal / Math.Abs(horizontal), 1, 1);
		}
		// Dead bodies slide until they land; living avatars with movement disallowed stand still
		// horizontally but still fall.
		if(IsDead && controller.isGrounded || !IsDead && !AllowMovement)
		{
			horizontal = 0;
		}

        // Gravity accumulates every frame even when grounded; the controller's Move clamps it and
        // the velocity read back below is the clamped one, which keeps isGrounded true.
        verticalSpeed += Avatar.Gravity * Time.deltaTime;
		
		// JumpCooldown flips JumpPossible off and back on, so a held Jump button relaunches only
		// after the cooldown and a landing.
		if(HasControl && AllowMovement && isJumping && JumpPossible && controller.isGrounded)
        {
			verticalSpeed = JumpImpulse;
			StartCoroutine(Cooldown((bool v) => {JumpPossible = v;}, JumpCooldown));
        }
		
		Vector3 Velocity = new Vector3(horizontal, 0, 0) + new Vector3(0, verticalSpeed, 0);
		Vector3 prevPosition = transform.position;
		collisionFlags = controller.Move(Velocity * Time.deltaTime);
		// The speeds are re-derived from the actual displacement, so walls and floors cut the
		// stored momentum. Example: pushed at x = 260 into a wall, it moves 0 and horizontalSpeed
		// becomes 0.
		Vector3 Movement = (transform.position - prevPosition) / Time.deltaTime;
		horizontalSpeed = Movement.x;
		verticalSpeed = Movement.y;

		// Pins z to 0 so the controller never drifts out of the 2D plane.
		transform.position = new Vector3(transform.position.x, transform.position.y, 0);
	}
	
	protected void CheckOcean()
	{
		float height = ocean.transform.position.y;
		// Compares the ocean's y with the controller's bottom. Example: centre y 10 and height 8
		// give a bottom at 6, so an ocean at y 7 counts as inOcean.
		inOcean = height > (transform.position - (Vector3.up * controller.height / 2)).y;
	}

	/// <summary>
	/// Virtual so AI subclasses can supply their own movement and requests; this version reads
	/// Unity input axes and buttons.
	/// </summary>
	protected virtual void GetInput()
	{
		bool possible = true;
		inputMovement = Vector3.zero;

		if(HasControl)
		{
			inputMovement = new Vector3(Input.GetAxis("Horizontal"), 0, 0);
			// The requests are OR-ed so that a true stays set until ProcessInput or Update clears
			// it.
			isJumping |= Input.GetButton("Jump");

			// Step
			if(Input.GetButton("Step"))
			{
				// Fires Step on the first frame of a press; releasing Step clears justStepped to
				// allow the next step.
				if(!justStepped)
				{
					Step();
				}
			}
			else
			{
				justStepped = false;
			}
			
			//goingToThrow
			if(Input.GetButton("Throw"))
			{
				goingToThrow |= possible;
			}
			if(Input.GetButton("Push"))
			{
				goingToPush |= possible;
			}
			
			//goingToCharge
			if(Input.GetButton("Charge"))
			{
				goingToCharge |= possible;
			}
			if(Input.GetButton("Lynch"))
			{
				goingToLynch |= possible;
			}
			if(Input.GetButton("Shoot"))
			{
				goingToShoot |= possible;
			}
			if(Input.GetButton("Ally"))
			{
				goingToAlly |= possible;
			}
		}
	}
	
	/// <summary>
	/// Turns requests into actions: allying works only in civilized mode, while every attack needs
	/// non-civilized mode, control and no held avatar.
	/// </summary>
	protected void ProcessInput()
	{
		if(goingToAlly && DoomBringer.CivilizedMode)
		{
			// Destroyed members compare equal to null in Unity and are purged before the list is
			// counted.
			friends.RemoveAll(a => {return a == null;});
			UnityEngine.Object[] npcs = FindObjectsOfType(typeof(AIScript));
			foreach(AIScript npc in npcs)
			{
				// A recruit must be talking, within AllyDistance, leading its own group, alive,
				// not lynched and not calling a lynch. friends.Count - 1 excludes the leader, so
				// with MaximumFriends 3 a fourth ally is refused.
				if(npc.text != null && npc.text.text != string.Empty
                 && Vector3.Distance(transform.position, npc.transform.position) < AllyDistance
                 && friends.Count - 1 < MaximumFriends
                 && npc.friends[0] == npc
                 && !npc.IsDead
                 && !npc.text.isLynched
                 && npc.text.text != "Get him!")
				{
					// Spaces followers 20 units apart by recruit order; the first recruit gets 20
					// because Count is still 1 before it is added.
					npc.followDist = 20 * friends.Count;
					npc.GetComponent<AIText>().endTime = Time.time;
					AddToFriendList(npc);
					// Uses HUD slot 2 for one second, with IsApproving true while the cooldown
					// runs.
					StartAbilityCooldown(2,(bool v) => {GetComponent<TextGUIScript>().IsApproving = !v;},1);
					npc.LikedJump();
					npc.idle = false;
					// At most one ally is recruited per press.
					break;
				}
			}
		}
		goingToAlly = false;
		
		if(ThrowPossible && goingToThrow && controllingAvatar == null && HasControl && !DoomBringer.CivilizedMode)
		{
			StartCoroutine(ThrowAvatar());
		}
		goingToThrow = false;

		if(PushPossible && goingToPush && controllingAvatar == null && HasControl && !DoomBringer.CivilizedMode)
		{
			StartCoroutine(PushAvatar());
		}
		goingToPush = false;
		
		if(ShootPossible && goingToShoot && controllingAvatar == null && HasControl && !DoomBringer.CivilizedMode)
		{
			StartCoroutine(ShootAvatar());
		}
		goingToShoot = false;
		
		// !Charging guards against a second charge, because ChargeAvatar throws if it is entered
		// while Charging is set.
		if(ChargePossible && goingToCharge && !Charging && controllingAvatar == null && HasControl && !DoomBringer.CivilizedMode)
		{
			StartCoroutine(ChargeAvatar());
		}
		goingToCharge = false;

		if(LynchPossible && goingToLynch && controllingAvatar == null && HasControl && !DoomBringer.CivilizedMode)
		{
			StartCoroutine(LynchAvatar());
		}
		goingToLynch = false;	
	}
	
	/// <summary>
	/// Does nothing without an active trigger or while charging; justStepped is set only when a
	/// message was actually sent.
	/// </summary>
	protected void Step()
	{
		if(activeTrigger != null && HasControl && AllowMovement && !Charging)
		{
			activeTrigger.SendMessage("TakeStep", this, SendMessageOptions.DontRequireReceiver);
			justStepped = true;
		}
	}
	
	/// <summary>
	/// Only colliders carrying a VisualTrigger become the step target; entering another one
	/// replaces it.
	/// </summary>
	private void OnTriggerEnter(Collider collider)
	{
		if(collider.GetComponent<VisualTrigger>() != null)
		{
			activeTrigger = collider.gameObject;
		}
	}
	/// <summary>
	/// Clears the target only when leaving the same object, so leaving an older overlapping trigger
	/// keeps the current one.
	/// </summary>
	private void OnTriggerExit(Collider collider)
	{
		if(activeTrigger == collider.gameObject)
		{
			activeTrigger = null;
		}
	}

    /// <summary>
    /// Grabs the nearest avatar in range, holds it while the player keeps Throw pressed, then
    /// launches it and waits for its landing sequence.
    /// </summary>
    private IEnumerator ThrowAvatar()
    {
        Avatar otherAvatar = GetAvatarInAbilityRange(ThrowRange);
		
        if(otherAvatar != null)
        {
            // HUD slot 0 is shared with charge and lynch.
            StartAbilityCooldown(0,(bool v) => {ThrowPossible = v;},ThrowCooldown);

            // Disable this Avatar
            otherAvatar.IsKinematic = true;
            // The target stops simulating and ignores input while the loop below positions it by
            // hand.
            otherAvatar.HasControl = false;
            
            controllingAvatar = otherAvatar.gameObject;
            
            AllowMovement = false;
            
            float angleInRadians = Mathf.PI/180.0f * ThrowMinAngle;
            // Default launch direction is ThrowMinAngle above horizontal toward the facing side.
            // Non-players skip the hold loop below and throw at this direction at once.
            Vector3 throwDirection = new Vector3((float)Math.Cos(angleInRadians) * FacingDirection.x, (float)Math.Sin(angleInRadians), 0);
            
            // Turn our avatar progressively
            while(isPlayer && (Input.GetButton("Throw")) && !Tripped)
            {  
	            justStepped = true;
                float horizontal = Input.GetAxis("Horizontal");
                float vertical = Math.Max(Input.GetAxis("Vertical"), 0.0f);
                
                // Up plus sideways input aims at ThrowMaxAngle and sideways alone aims at
                // ThrowMinAngle, with x scaled by the raw axis value. Up alone gives the
                // normalized axis vector, and no input keeps the previous direction.
                if(Math.Abs(vertical) > 0.1 && Math.Abs(horizontal) > 0.1)
                {
                    angleInRadians = Mathf.PI/180.0f * ThrowMaxAngle;
                    throwDirection = new Vector3((float)Math.Cos(angleInRadians) * horizontal, (float)Math.Sin(angleInRadians), 0);
                }
                else if(Math.Abs(vertical) < 0.1 && Math.Abs(horizontal) > 0.1)
                {
                    angleInRadians = Mathf.PI/180.0f * ThrowMinAngle;
                    throwDirection = new Vector3((float)Math.Cos(angleInRadians) * horizontal, (float)Math.Sin(angleInRadians), 0);
                }
                else if(Math.Abs(vertical) > 0.1)
                {
                    throwDirection = new Vector3(horizontal, vertical, 0).normalized;
                }

                // The held avatar floats ThrowGrabDistance along the aim, plus 10 units up.
                otherAvatar.transform.position = this.transform.position + throwDirection * ThrowGrabDistance + new Vector3(0, 10, 0);
                yield return null;
            }
            
            //re-take control of the player
            controllingAvatar.transform.position = transform.position + Vector3.up * controller.height;
            // It is first moved above the thrower's head by one controller height, then physics
            // resumes.
            otherAvatar.IsKinematic = false;

            // Adds 0.1 of lift before scaling. Example: a 10° aim (0.985, 0.174) becomes (0.985,
            // 0.274), which normalizes to about (0.964, 0.268) and gives (385, 107) with
            // ThrowImpulse 400.
            throwDirection = (new Vector3(0, 0.1f, 0) + throwDirection.normalized).normalized * ThrowImpulse;

            // These stored speeds are used because the target still has HasControl false.
            otherAvatar.horizontalSpeed = throwDirection.x;
            otherAvatar.verticalSpeed = throwDirection.y;
			
			if(this.gameObject.tag == "Player")
			{
				AudioClip gooi = (AudioClip)Resources.Load("Swoosh3");
				AudioSource.PlayClipAtPoint(gooi, transform.position, 1f);
			}
			
            // A thrower that died during the hold does not get movement back.
            AllowMovement = !IsDead;
            controllingAvatar = null;

            // The landing sequence runs as the target's own coroutine; this one finishes only
            // after it does.
            yield return otherAvatar.StartCoroutine(otherAvatar.BeingThrown(this));
        }
    }

    /// <summary>
    /// Runs on the thrown avatar: it lies tripped until landing, knocks away bystanders around the
    /// landing point, then gets up after TripRestoreTime if still alive.
    /// </summary>
    private IEnumerator BeingThrown(Avatar thrower)
    {
        Tripped = true;
        HasControl = false;
        
        // allowControl false keeps HasControl off after landing; control comes back only in the
        // restore step below.
        transform.eulerAngles = new Vector3(0,0,TripAngle);
		
        //wait a frame, then until throw child grounded
        yield return StartCoroutine(GiveControlWhenGrounded(1, false));
		AudioClip gooi = (AudioClip)Resources.Load("Trip");
		audio.dopplerLevel = .1f;
		audio.maxDistance = 500;
		audio.PlayOneShot(gooi);
        // Blocks walking during the TripRestoreTime wait even though the avatar is grounded.
        AllowMovement = false;
        
        // The sphere cast starts ThrowFeedbackRange + radius/2 to the right and sweeps left twice
        // that far, covering the same reach on each side. Example: range 64 and radius 4 give a
        // start 66 right and a sweep of 132.
        if(!IsDead)
        {
            if(thrower.ThrowFeedbackParticle != null)
            {
                Instantiate(thrower.ThrowFeedbackParticle, controller.transform.position + Vector3.down * controller.height / 2, Quaternion.identity);
            }
            //If we are close enough, throw bystanders
            RaycastHit[] hits = Physics.SphereCastAll(transform.position - Vector3.left * (ThrowFeedbackRange + controller.radius/2), controller.radius, Vector3.left, (ThrowFeedbackRange + controller.radius/2) * 2, 256);

            //if there was at least one hit
            foreach(RaycastHit hit in hits)
            {
                Avatar avatar = hit.collider.GetComponent<Avatar>();
                // Excludes non-avatars, invulnerable or already tripped avatars, the landed avatar
                // itself and members of its own group.
                if(avatar == null || avatar.IsInvulnerable || friends.Contains(avatar) || avatar.Tripped || avatar == this)
                {
                    continue;
                }
                else
                {
                    Vector3 distance = avatar.transform.position - transform.position;
                    // Sign of the x offset, so bystanders fly away from the landing point; an
                    // exactly equal x gives 0, which is a straight-up launch.
                    float direction = distance.x == 0 ? 0 : distance.x / Math.Abs(distance.x);
                    
                    float radians = Mathf.PI/180.0f * thrower.ThrowFeedbackMinAngle;
                    // Angle and impulse come from the thrower's settings, not from the landed
                    // avatar.
                    Vector3 feedbackDirection = new Vector3(direction * (float)Math.Cos(radians), (float)Math.Sin(radians), 0) * thrower.ThrowFeedbackImpulse;
                
                    avatar.HasControl = false;
                    avatar.horizontalSpeed = feedbackDirection.x;
                    avatar.verticalSpeed = feedbackDirection.y;
                    // Bystanders regain control after landing; they are not marked Tripped.
                    avatar.StartCoroutine(avatar.GiveControlWhenGrounded(1, true));    
                }
            }
            
            // Control is restored only if the avatar is still alive after the wait; otherwise it
            // stays tripped.
            yield return new WaitForSeconds(TripRestoreTime);
            
            // Restore control if we are alive
            if(!IsDead)
            {
                transform.eulerAngles = new Vector3(0,0,0);
                
                Tripped = false;
                HasControl = true;
                AllowMovement = true;
            }
        }
    }
    
    /// <summary>
    /// Returns the avatar with the smallest centre distance among those found, or null if none are
    /// found.
    /// </summary>
    private Avatar GetAvatarInAbilityRange(float range)
    {
        Avatar closestAvatar = null;
        float min = float.MaxValue;
        
        foreach (Avatar collider in GetAvatarsInAbilityRange(range))
        {
            float distance = Vector3.Distance(collider.transform.position, transform.position);
                
            if(distance < min)
            {
                min = distance;
                closestAvatar = collider;
            }
        }
        
        return closestAvatar;
    }
    
    /// <summary>
    /// Lazily yields candidates in two parts: at most one avatar overlapping the controller radius
    /// in front, then every avatar hit by a ray along the facing up to range. An avatar can be
    /// yielded by both parts.
    /// </summary>
    private IEnumerable<Avatar> GetAvatarsInAbilityRange(float range)
    {
        // Both queries use the same layer mask.
        int collisionMask = 256;
        
        // Check if we are near an avatar
        Collider[] colliders = Physics.OverlapSphere(transform.position, controller.radius, collisionMask);
        
        // The touching check catches avatars too close for the ray, which starts at this avatar's
        // centre.
        if(colliders.Length > 0)
        {
            Collider closestCollider = null;
            float minDistance = float.MaxValue;
            
            // Find the closest avatar
            foreach(Collider otherCollider in colliders)
            {
                // Signing by the other's side times FacingDirection makes avatars behind negative so
                // they are skipped; the distance is between centres, not along x alone.
                float distance = Vector3.Distance(transform.position, otherCollider.gameObject.transform.position) * FacingDirection.x * Mathf.Sign(otherCollider.gameObject.transform.position.x - transform.position.x);
                
                Avatar otherAvatar = otherCollider.GetComponent<Avatar>();
                // otherCollider != collider excludes this avatar's own collider; distance >= 0
                // keeps only the facing side, as the signed distance above explains.
                if(otherCollider != collider && distance >= 0 && distance < minDistance && !otherAvatar.IsInvulnerable && !friends.Contains(otherAvatar))
                {
                    minDistance = distance;
                    closestCollider = otherCollider;
                }
            }

            if(closestCollider != null)
            {
                yield return closestCollider.gameObject.GetComponent<Avatar>();
            }
        }
        
        // Ray hits are not sorted here; callers that want one target pick the nearest themselves.
        RaycastHit[] hitInfos = Physics.RaycastAll(new Ray(transform.position, FacingDirection), range, collisionMask);
        
        foreach(RaycastHit hit in hitInfos)
        {
            Avatar otherAvatar = hit.collider.GetComponent<Avatar>();
            
            if(!otherAvatar.IsInvulnerable && !friends.Contains(otherAvatar))
            {
                yield return otherAvatar;
            }
        }
    }
    
    /// <summary>
    /// True when a ray along the facing direction hits anything on layer mask 1 within range.
    /// </summary>
    private bool WallInFront(float range)
    {
        int collisionMask = 1;
        
        RaycastHit hitInfo;
        return Physics.Raycast(new Ray(transform.position, FacingDirection), out hitInfo, range, collisionMask);
    }

	/// <summary>
	/// Called on a newly recruited ally from ProcessInput.
	/// </summary>
	void LikedJump()
	{
		StartCoroutine(DoLikedJump());
	}

	IEnumerator DoLikedJump()
	{
		HasControl = false;
		AllowMovement = false;
		// A hop of 300 upward; with control off the avatar keeps its current horizontal speed
		// until it lands.
		verticalSpeed = 300;
		yield return StartCoroutine(GiveControlWhenGrounded(1));
		AllowMovement = true;
		HasControl = true;
	}

    /// <summary>
    /// Picks the avatar nearest the crosshair, then rallies nearby group leaders from the target's
    /// deck to chase it for LynchDuration.
    /// </summary>
    private IEnumerator LynchAvatar()
    {
        // The search sphere has radius LynchRange and is centred LynchCrosshairRange ahead along
        // the facing, the point OnGUI draws.
        int collisionMask = 256;
        
        // Check if we are near an avatar
        Collider[] colliders = Physics.OverlapSphere(transform.position + new Vector3(FacingDirection.x * LynchCrosshairRange, 0, 0), LynchRange, collisionMask);
        
        Avatar lynchedAvatar = null;
        float minDistance = float.MaxValue;
        
        if(colliders.Length > 0)
        {
            // Find the closest avatar
            foreach(Collider otherCollider in colliders)
            {
                float distance = Vector3.Distance(transform.position + new Vector3(FacingDirection.x * LynchCrosshairRange, 0, 0), otherCollider.gameObject.transform.position);
                
                Avatar otherAvatar = otherCollider.GetComponent<Avatar>();
                
                // Skips colliders without an Avatar, this avatar's own collider, invulnerable
                // avatars and members of this group.
                if(otherAvatar != null && otherCollider != collider && distance < minDistance && 
                   !otherAvatar.IsInvulnerable && !friends.Contains(otherAvatar))
                {
                    minDistance = distance;
                    lynchedAvatar = otherAvatar;
                }
            }
        }
        
        // minDistance is measured from the crosshair's point, the centre of the search sphere.
        if(lynchedAvatar != null && minDistance <= LynchRange)
        {
            // Also HUD slot 0, so a Lyncher's cooldown shows in the same slot as throw and charge.
            StartAbilityCooldown(0,(bool v) => {LynchPossible = v;},LynchCooldown);
			TextGUIScript guiScript = lynchedAvatar.GetComponent<TextGUIScript>();
			if(guiScript != null)
			{
            	guiScript.isLynched = true;
			}
			
			if(this.gameObject.tag == "Player")
			{
				AudioClip lynch = (AudioClip)Resources.Load("Reload");
				AudioSource.PlayClipAtPoint(lynch, transform.position, 1f);
			}

			// While this text shows, ProcessInput refuses to recruit NPCs whose text is the same
			// phrase.
			GetComponent<TextGUIScript>().text = "Get him!";

			List<AIScript> lynchingAvatars = new List<AIScript>();
			UnityEngine.Object[] npcs = FindObjectsOfType(typeof(AIScript));
			foreach(AIScript npc in npcs)
			{
				// Each NPC draws a number; with LynchChance 0.5 about half pass, and no more than
				// LynchMaximum NPCs are recruited.
				float i = UnityEngine.Random.Range(0f,1f);
				if(i < LynchChance && lynchingAvatars.Count < LynchMaximum)
				{

					// An NPC joins only if it leads its own group, is not the target, stands on
					// the target's deck and is within LynchCallDistance of it.
					if(npc.friends[0] == npc && npc != lynchedAvatar && 
					   npc.myDeck == lynchedAvatar.myDeck && Vector3.Distance(npc.transform.position, lynchedAvatar.transform.position) < LynchCallDistance)
					{
						AddToFriendList(npc);
						lynchingAvatars.Add(npc);
						npc.toFollow = lynchedAvatar;
						npc.isLynching = true;
					}
					
					// Every passing draw, even for an NPC that did not qualify, points all current
					// non-player group members at the target.
					foreach(Avatar avatar in friends.FindAll(f => {return f != this;}))
					{
						if(!avatar.isPlayer)
						{
							((AIScript)avatar).toFollow = lynchedAvatar;
							((AIScript)avatar).isLynching = true;
						}
					}
				}
			}

            // Waits up to LynchDuration seconds, ending early if the target dies or civilized mode
            // turns on.
            float delay = LynchDuration;
            // Wait until the lynch delay runs out, or the avatar dies
			while(delay > 0 && (!lynchedAvatar.IsDead && !DoomBringer.CivilizedMode))
			{
				yield return null;
				delay -= Time.deltaTime;
			}
			
			// Clearing the text lets the recruiting rules in ProcessInput accept NPCs again.
			GetComponent<TextGUIScript>().text = string.Empty;
			
			if(guiScript != null)
			{
				guiScript.isLynched = false;
			}
			// Recruits are removed from the group, which also gives each of them a fresh list of
			// its own.
			foreach(AIScript npc in lynchingAvatars)
			{
				RemoveFromFriendList(npc);
				npc.toFollow = null;
				npc.isLynching = false;
			}
			lynchingAvatars.Clear();
			foreach(Avatar avatar in friends.FindAll(f => {return f != this && !f.isPlayer;}))
			{
				AIScript npc = (AIScript)avatar;
				// After AddToFriendList, friends[0] is this avatar, so the remaining members go
				// back to following their leader.
				npc.toFollow = npc.friends[0];
				npc.isLynching = false;
			}

        }
    }
    
    /// <summary>
    /// Removes the avatar from this shared list, which every member sees, and gives it a new list
    /// with itself as leader.
    /// </summary>
    public void RemoveFromFriendList(Avatar avatar)
    {
		friends.Remove(avatar);
		// If the player leaves, every remaining member loses its friended marker.
		if(avatar.isPlayer)
		{
			foreach(Avatar a in friends)
			{
				a.text.isFriended = false;
			}
		}
		// Replacing the list rather than clearing it leaves the shared list intact for the others.
		avatar.friends = new List<Avatar>();
		avatar.friends.Add(avatar);
		if(avatar.text != null)
		{
			avatar.text.isFriended = false;
		}
    }       
    
    /// <summary>
    /// Appends the avatar and makes it share this list object, so later additions or removals by
    /// any member are seen by all of them.
    /// </summary>
    public void AddToFriendList(Avatar avatar)
    {
        friends.Add(avatar);
		if(this.gameObject.tag == "Player")
		{
			AudioClip lynch = (AudioClip)Resources.Load("Ping");
			AudioSource.PlayClipAtPoint(lynch, transform.position, 1f);
		}

		// The added avatar's old list is dropped, and it stops leading its own group because
		// friends[0] is now this group's leader.
		avatar.friends = friends;
		if(isPlayer)
		{
			avatar.text.isFriended = true;
		}
    }

    /// <summary>
    /// Knocks the nearest avatar in range away at PushAngle, trips it, and waits for it to land.
    /// </summary>
    private IEnumerator PushAvatar()
    {
        Avatar pushedAvatar = GetAvatarInAbilityRange(PushRange);
        
        if(pushedAvatar != null)
        {
			// Spawns ThrowFeedbackParticle 10 units ahead, rotated to face the push.
			Instantiate(ThrowFeedbackParticle, transform.position + Vector3.right * FacingDirection.x * 10, Quaternion.AngleAxis(-90, new Vector3(0,0,FacingDirection.x)));
            // HUD slot 1 is shared by push and shoot.
            StartAbilityCooldown(1,(bool v) => {PushPossible = v;},PushCooldown);
            pushedAvatar.HasControl = false;
            
            // Example: PushAngle 30 and PushImpulse 300 give (±260, 150).
            Vector3 dir = GetAngleDirection(PushAngle) * PushImpulse;
            
            pushedAvatar.horizontalSpeed = dir.x;
            pushedAvatar.verticalSpeed = dir.y;
            
            pushedAvatar.Trip(PushParticle);
            
            // Starts a second grounded wait for the target, needing 5 consecutive grounded frames.
            // It runs as this avatar's coroutine but reads and sets the target's fields.
            yield return StartCoroutine(pushedAvatar.GiveControlWhenGrounded(5));
        }
    }
    
    /// <summary>
    /// Same sequence as PushAvatar, using the shoot range, angle, impulse, cooldown and particle.
    /// </summary>
    private IEnumerator ShootAvatar()
    {
        Avatar pushedAvatar = GetAvatarInAbilityRange(ShootRange);
        
        if(pushedAvatar != null)
        {
			Instantiate(ThrowFeedbackParticle, transform.position + Vector3.right * FacingDirection.x * 10, Quaternion.AngleAxis(-90, new Vector3(0,0,FacingDirection.x)));
            StartAbilityCooldown(1,(bool v) => {ShootPossible = v;},ShootCooldown);
            pushedAvatar.HasControl = false;
            
            Vector3 dir = GetAngleDirection(ShootAngle) * ShootImpulse;
            
            pushedAvatar.horizontalSpeed = dir.x;
            pushedAvatar.verticalSpeed = dir.y;
            
            pushedAvatar.Trip(ShootParticle);
            
            yield return StartCoroutine(pushedAvatar.GiveControlWhenGrounded(5));
        }
    }

    /// <summary>
    /// Unit vector at the given angle above horizontal toward the facing side. Example: 30 degrees
    /// facing left gives (-0.866, 0.5).
    /// </summary>
    private Vector3 GetAngleDirection(float angleInDegrees)
    {
        float angleInRadians = Mathf.PI/180.0f * angleInDegrees;
        return new Vector3(FacingDirection.x * (float)Math.Cos(angleInRadians), (float)Math.Sin(angleInRadians), 0);
    }
    
    /// <summary>
    /// Runs the charge frame by frame for up to ChargeTime, ending early on death or on a side
    /// collision. The avatar runs at boosted speed and launches every untripped avatar it reaches.
    /// </summary>
    private IEnumerator ChargeAvatar()
    {
        // ChargePossible is back on after ChargeCooldown (0.5) while a charge lasts ChargeTime (2),
        // so ProcessInput only starts a charge when none runs.
        if(Charging)
        {
            throw new Exception("Cant charge multiple times at once");
        }
        
        // Cooldown starts at the beginning, so with the default values charge is available again
        // after 0.5 s while the charge itself still has up to 1.5 s left.
        StartAbilityCooldown(0,(bool v) => {ChargePossible = v;},ChargeCooldown);
        
        Charging = true;
        
        // The speed multiplier is undone after the loop; every exit path must reach that undo or
        // the boost stays.
        MovementSpeedHorizontal *= ChargeSpeedMultiplier;

        // The effect object is created once, attached at the feet, and reused by later charges.
        if(ChargeEffect != null && chargeEffect == null)
        {
            chargeEffect = Instantiate(ChargeEffect) as GameObject;
            chargeEffect.transform.parent = transform;
            chargeEffect.transform.localPosition = Vector3.down * controller.height / 2;
        }
        
        if(chargeEffect)
        {
            chargeEffect.GetComponentInChildren<ParticleSystem>().Play();
        }

		if(this.gameObject.tag == "Player")
		{
			AudioClip charge = (AudioClip)Resources.Load("charge 1");
			AudioSource.PlayClipAtPoint(charge, transform.position, 1f);
		}
        float duration = ChargeTime;
        
        // Example: ChargeTime 2 at 60 fps runs about 120 frames.
        while(Charging && duration > 0 && !IsDead)
        {
            // Hitting something on the sides ends the charge with a bounce backward at
            // ChargeBumpAngle; control returns after one grounded frame.
            if((collisionFlags & CollisionFlags.Sides) != 0)
            {
                Vector3 dir = GetAngleDirection(ChargeBumpAngle) * ChargeBumpImpulse;
                
                HasControl = false;
                // The x is negated so the bounce goes against the facing direction.
                horizontalSpeed = -dir.x;
                verticalSpeed = dir.y;
                
                StartCoroutine(GiveControlWhenGrounded(1));
                
                Charging = false;
                break;
            }
        
            // Re-queried every frame, so avatars entering range mid-charge are hit too.
            IEnumerable<Avatar> pushedAvatars = GetAvatarsInAbilityRange(ChargeRange);
            
			foreach(Avatar pushedAvatar in pushedAvatars)
            {
                // Charged sets Tripped, so an avatar already launched is not launched again on the
                // next frame.
                if(pushedAvatar.Tripped)
                {
                    continue;
                }
				
				if(this.gameObject.tag == "Player")
				{
					AudioClip charge = (AudioClip)Resources.Load("Trip");
					AudioSource.PlayClipAtPoint(charge, gameObject.transform.position, 1f);
				}
                pushedAvatar.HasControl = false;

                Vector3 dir = GetAngleDirection(ChargeAngle) * ChargeImpulse;

                pushedAvatar.horizontalSpeed = dir.x;
                pushedAvatar.verticalSpeed = dir.y;
                
                // Started on this avatar, so the victim's recovery is tied to the charger's
                // lifetime.
                StartCoroutine(pushedAvatar.Charged());
            }
            
            duration -= Time.deltaTime;
            
            yield return null;
        }
        
        if(chargeEffect != null)
        {
            chargeEffect.GetComponentInChildren<ParticleSystem>().Stop();
        }
        
        // Undoes the multiplication done at the start. Example: 128 × 4 = 512 while charging, then
        // back to 128.
        MovementSpeedHorizontal /= ChargeSpeedMultiplier;
        Charging = false;
    }
    
    /// <summary>
    /// Lies the avatar down until it lands, keeping control off, then stands it up if it is alive.
    /// </summary>
    private IEnumerator Charged()
    {
        Tripped = true;
        HasControl = false;
        transform.eulerAngles = new Vector3(0,0,TripAngle);

        yield return StartCoroutine(GiveControlWhenGrounded(1, false));
        if(!IsDead)
        {
            // Lifted 7 units before being set upright.
            transform.position += Vector3.up * 7;
            transform.eulerAngles = new Vector3(0,0,0);
            Tripped = false;
            HasControl = true;
        }
    }
    
    /// <summary>
    /// Shorthand that restores control once the frames are counted.
    /// </summary>
    public IEnumerator GiveControlWhenGrounded(int numFrames)
    {
        return GiveControlWhenGrounded(numFrames, true);
    }
    
    /// <summary>
    /// Waits for numFrames consecutive grounded frames, or until death; then sets HasControl to
    /// allowControl unless the avatar is dead.
    /// </summary>
    public IEnumerator GiveControlWhenGrounded(int numFrames, bool allowControl)
    {
        int framesGrounded = 0;
        
        // The yield comes before the check, so at least one frame always passes even when the
        // avatar is already grounded.
        while(framesGrounded < numFrames && !IsDead)
        {
            yield return null;
            
            // Any airborne frame resets the count. Example: with numFrames 5,
            // grounded-grounded-airborne-5×grounded takes 8 frames.
            framesGrounded = isGrounded ? framesGrounded + 1 : 0;
        }
        HasControl = allowControl && !IsDead;
    }
    
    /// <summary>
    /// Starts the trip on this avatar, whoever calls it.
    /// </summary>
    public void Trip(GameObject particle)
    {
        StartCoroutine(DoTrip(particle));
    }
    
    /// <summary>
    /// Lies the avatar down until it lands, spawns the given particle at its feet, and keeps
    /// movement blocked for TripRestoreTime. It gets up only if it is still alive.
    /// </summary>
    private IEnumerator DoTrip(GameObject particle)
    {
        Tripped = true;
        HasControl = false;

        transform.eulerAngles = new Vector3(0,0,TripAngle);

		AudioClip charge = (AudioClip)Resources.Load("Trip");
		AudioSource.PlayClipAtPoint(charge, transform.position, .8f);

        // Control comes back on landing, but AllowMovement stays false below, so input cannot move
        // the avatar until it recovers.
        yield return StartCoroutine(GiveControlWhenGrounded(1));
        
        if(!IsDead)
        {
        
            if(particle != null)
            {
                Instantiate(particle, controller.transform.position + Vector3.down * controller.height / 2, Quaternion.identity);
            }

            AllowMovement = false;
            yield return new WaitForSeconds(TripRestoreTime);
            
            // Restore control if we are alive
            if(!IsDead)
            {
                AllowMovement = true;
                transform.eulerAngles = new Vector3(0,0,0);
                HasControl = true;
                Tripped = false;
            }
        }
    }

    /// <summary>
    /// Incremented once per death in Kill.
    /// </summary>
    public static int NumDead = 0;

    /// <summary>
    /// Records a death once: it leaves the group, counts the death, starts the dying sequence and
    /// adds a highscore entry.
    /// </summary>
    public void Kill()
    {
        // DoKill sets IsDead before its first yield, and StartCoroutine runs up to that yield at
        // once, so a second Kill call finds IsDead already true.
        if(!IsDead)
        {
			RemoveFromFriendList(this);
			NumDead++;

            StartCoroutine(DoKill());

            // The player is listed under a fixed label; other avatars use characterName.
            string highscoreName = isPlayer ? "YOU!!" : characterName;

            if(GetComponent<TextGUIScript>() != null)
            {
                HighscoreList.Highscores.Add(highscoreName);
            }

            if(isPlayer)
            {    
                // Index of the last entry in the highscore list.
                HighscoreList.PlayerDiePosition = HighscoreList.Highscores.Count - 1;
            }

            // Matching one specific characterName clears Captain.captainIsAlive.
            if(characterName == "Skipper Dorn")
            {
                Captain.captainIsAlive = false;
            }
        }
    }
    
    /// <summary>
    /// Marks the avatar dead, lays it down, plays a scream chosen by gender, and fades it out after
    /// DeathTime. Non-player objects are then destroyed.
    /// </summary>
    private IEnumerator DoKill()
    {
        if(!isPlayer)
        {
            AIText textComponent = GetComponent<AIText>();
            StartCoroutine(textComponent.SayDeathSentence());
        }
            
        // Turn off controls
        IsDead = true;
        // Being invulnerable removes the body from every ability's target search.
        IsInvulnerable = true;
        Tripped = true;
        HasControl = false;
        
        // Make our sprite lie down
        transform.eulerAngles = new Vector3(0,0,90);
        
        // play kill sound, based on gender
        if(GetComponentInChildren<DudeGraphics>().Male)
        {
            // The integer range 0 to 3 selects one of four male clips.
            int rnd = UnityEngine.Random.Range(0,4);
            switch (rnd)
            {
                case 0: audio.clip = (AudioClip)Resources.Load("Man Scream 1"); break;
                case 1: audio.clip = (AudioClip)Resources.Load("Man Scream 2"); break;
                case 2: audio.clip = (AudioClip)Resources.Load("Man Scream 4"); break;
                case 3: audio.clip = (AudioClip)Resources.Load("Man Scream 5"); break;
                default: audio.clip = (AudioClip)Resources.Load("Man Scream 1"); break;
            }
        }
        else
        {
            int rnd = UnityEngine.Random.Range(0,2);
            Debug.Log("random: " + rnd);    
            switch (rnd)
            {
                case 0: audio.clip = (AudioClip)Resources.Load("Woman Scream"); break;
                case 1: audio.clip = (AudioClip)Resources.Load("Woman Scream 2"); break;
                default: audio.clip = (AudioClip)Resources.Load("Woman Scream 2"); break;
            }
        }
        audio.dopplerLevel = 0;
        audio.maxDistance = 1000;
        audio.Play();

        // Runs alongside the death wait so the body keeps sliding until it lands.
        StartCoroutine(DisableWhenGrounded());
        
        // Wait, then remove object
        yield return new WaitForSeconds(DeathTime);
        
        // Fade our Sprites
        yield return StartCoroutine(Fade(false, DeathFadeTime));
        
        // The player's object stays in the scene, faded out.
        if(!isPlayer)
        {
            Destroy(gameObject);
        }
    }
    
    /// <summary>
    /// A falling body keeps AllowMovement true so ProcessMovement keeps its momentum; once
    /// grounded, movement is blocked for good.
    /// </summary>
    private IEnumerator DisableWhenGrounded()
    {
        while(!controller.isGrounded)
        {
            AllowMovement = true;
            yield return null;
        }
        AllowMovement = false;
    }
    
    /// <summary>
    /// Calls func(false), waits delay seconds, then calls func(true), with no HUD or particle
    /// feedback.
    /// </summary>
    public IEnumerator Cooldown(EnableDisable func, float delay)
    {
        func(false);
        yield return new WaitForSeconds(delay);
        func(true);
    }
    
    /// <summary>
    /// Sets every child MeshRenderer's _Color to white scaled by a transparency that moves by
    /// deltaTime/time each frame. With time 1 at 60 fps that is about 60 frames.
    /// </summary>
    public IEnumerator Fade(bool fadeIn, float time)
    {
        if(!fadeIn)
        {
            float transparency = 1.0f;
            
            while(transparency > 0)
            {
                yield return null;
                
                // A time of 0 makes the step infinite, so the value is clamped and the fade
                // completes in one frame.
                transparency -= Time.deltaTime / time;
                
                if(transparency < 0)
                {
                    transparency = 0;
                }
                
                //all visible elements in the child can fadeout
                MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
                // Renderers are fetched again each frame, so children added during the fade are
                // included.
                foreach(MeshRenderer renderer in renderers)
                {
                    // Multiplying Color.white scales alpha as well as RGB, reaching black with
                    // alpha 0 at the end.
                    renderer.material.SetColor("_Color", Color.white * transparency);
                }
            }
        }
        else
        {
            float transparency = 0.0f;
            
            while(transparency < 1.0f)
            {
                yield return null;
                
                transparency += Time.deltaTime / time;
                
                if(transparency > 1.0f)
                {
                    transparency = 1.0f;
                }
                
                MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
                foreach(MeshRenderer renderer in renderers)
                {
                    renderer.material.SetColor("_Color", Color.white * transparency);
                }
            }
        }
    }
    
    /// <summary>
    /// idx picks the HUD slot: 0 for throw, charge and lynch, 1 for push and shoot, 2 for ally
    /// approval.
    /// </summary>
    public void StartAbilityCooldown(int idx, EnableDisable func, float delay)
    {
        StartCoroutine(TrulyStartAbilityCooldown(idx, func, delay));
    }
    
    /// <summary>
    /// Disables the ability through func and, for the player, reports progress to the HUD. Then it
    /// re-enables the ability, plays the cooldown particles and pulses the HUD slot.
    /// </summary>
    public IEnumerator TrulyStartAbilityCooldown(int idx, EnableDisable func, float delay)
    {
	    if(isPlayer)
	    {
		    // Resets any pulse left over from an earlier cooldown in the same slot.
		    HUD.Scale[idx] = 0;
	    }
        func(false);
        
        float t = delay;
        while(t > 0)
        {
            // Progress from 0 to 1. Example: delay 0.5 with 0.25 s remaining gives 0.5. A delay of
            // 0 skips the loop entirely.
            float percentage = 1 - (t / delay);
            
            if(isPlayer)
            {
                HUD.Cooldowns[idx] = percentage;
            }
            
            yield return null;
            t -= Time.deltaTime;
        }
        
        func(true);
        
        // Plays for any avatar that has cooldown particles, not only the player.
        if(cooldownParticles != null)
        {
			cooldownParticles.Play();
        }
        
        if(isPlayer)
        {
	        // Grows the slot's scale to 2 and back to 0 at 20 per second, about 0.1 s each way.
	        while(HUD.Scale[idx] < 2.0f)
	        {
		        yield return null;
		        HUD.Scale[idx] += Time.deltaTime * 20;
	        }
	        
	        while(HUD.Scale[idx] > 0.0f)
	        {
		        yield return null;
		        HUD.Scale[idx] -= Time.deltaTime * 20;
	        }
	        
	        // Sets exactly 0, because the last decrement usually overshoots below zero.
	        HUD.Scale[idx] = 0;
        }
    }
}
