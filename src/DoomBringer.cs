/*
 * Drives a play session as a fixed sequence of disaster rounds. Start caches the five decks, the
 * player and the Ocean, resets the static flags and starts two coroutines. DoDoom runs nine
 * disasters, each made of a captain warning, a shock that freezes the player, random dangers and a
 * wait for a running death total, with calm phases and a rising ocean between them. CheckGameOver
 * waits for the player to die. Either one ends in GameOver, which kills the remaining avatars and
 * loads the high score scene.
 */
using UnityEngine;
using System.Collections;

public class DoomBringer : MonoBehaviour
{
	public float DoomCooldown = 10.0f;
	
	
	/// <summary>
	/// This shared static flag is true during calm phases and false while a disaster runs; Update
	/// fades this object's audio by it, and other scripts read it too.
	/// </summary>
	public static bool CivilizedMode = false;
	
	/// <summary>
	/// Start finds these by name; the activation and deactivation helpers use all five, so each
	/// deck object must exist in the scene.
	/// </summary>
	private GameObject deck1, deck2, deck3, deck4, deck5;
	private GameObject player;
	private Ocean ocean;
	/// <summary>
	/// Counts disaster rounds from 1; ActivateRandomDoom uses the easier danger set up to round 4.
	/// </summary>
	public int round;
	
	/// <summary>
	/// Static flags outlive a scene load, so Start resets them for each session; gameOver makes
	/// GameOver run only once.
	/// </summary>
	public static bool gameOver = false;
	public static bool inShock = false;
	public static float routeToPlayerChance;
	
	/// <summary>
	/// The Avatar counters are static too; zeroing them here keeps the WaitForDeadToll thresholds
	/// counting only this session's deaths.
	/// </summary>
	void Awake()
	{
		Avatar.NumDead = 0;
		Avatar.NumAlive = 0;
	}

	// Use this for initialization
	void Start()
	{
		deck1 = GameObject.Find("Deck1");
		deck2 = GameObject.Find("Deck2");
		deck3 = GameObject.Find("Deck3");
		deck4 = GameObject.Find("Deck4");
		deck5 = GameObject.Find("Deck5");
		
		player = GameObject.FindWithTag("Player");
		ocean = GameObject.Find("Ocean").GetComponent<Ocean>();
		
		
		ocean.TargetHeight = -450f;
		
		round = 1;
		CivilizedMode = true;
		gameOver = false;
		inShock = false;
		
		// Both coroutines run side by side, and either may call GameOver first.
		StartCoroutine(DoDoom());
		StartCoroutine(CheckGameOver());
	}
	
	public static float RouteToPlayerChance
	{
		get { return routeToPlayerChance; }
		set
		{
			routeToPlayerChance = value;
		}
	}
	
	/// <summary>
	/// Polls once per frame until the player avatar is dead, then waits out DeathFadeTime plus
	/// DeathTime so the death plays before the scene changes.
	/// </summary>
	IEnumerator CheckGameOver()
	{
		var playerAvatar = player.GetComponent<Avatar>();
		while (!playerAvatar.IsDead)
		{
			yield return null;
		}
		yield return new WaitForSeconds(playerAvatar.DeathFadeTime + playerAvatar.DeathTime);
		GameOver();
	}
	
	/// <summary>
	/// Steps this object's audio by 0.01 per frame, up to a cap of 0.5 during a disaster and down
	/// to 0 when calm, so a full swing takes 50 frames.
	/// </summary>
	void Update()
	{
		if (CivilizedMode)
		{
			audio.volume = Mathf.Max(0.0f, audio.volume - 0.01f);
		}
		else
		{
			audio.volume = Mathf.Min(0.5f, audio.volume + 0.01f);
		}
	}
	
	/// <summary>
	/// Searches the scene on every call and passes the factor to each AIScript; DoDoom raises it
	/// from 0.01 to 1.0 over the rounds.
	/// </summary>
	void SetSurvivabilityFactor(float factor)
	{
		foreach(AIScript script in FindObjectsOfType(typeof(AIScript)))
		{
			script.SurvivabilityFactor = factor;
		}
	}
	
	/// <summary>
	/// The int Random.Range excludes its upper bound, so this picks one of two disasters with equal
	/// chance: SteamLeak1 or Fire1 in rounds 1 to 4, and SteamLeak2 or Fire1 in rounds 5 to 10.
	/// </summary>
	void ActivateRandomDoom()
	{
		if(round <= 4)
		{
			int randomNr = Random.Range(0, 2);
			switch(randomNr)
			{
			case 0:
				ActivateSteamLeak1();
				break;

			case 1:
				ActivateFire1();
				break;
			
			case 2:
				ActivateWaterLeak();
				break;
			}
		}
		else if(round <= 10)
		{
			int randomNr = Random.Range(0, 2);
			switch(randomNr)
			{
			case 0:
				ActivateSteamLeak2();
				break;

			case 1:
				ActivateFire1();
				break;
			
			case 2:
				ActivateWaterLeak();
				break;
			}
		}
		
	}
	
	/// <summary>
	/// Freezes the player for shockTime seconds and sets inShock for that time. It rings the fire
	/// bell, and shakes the camera only if shakeTime is above 0.05.
	/// </summary>
	IEnumerator InShock(float shockTime, float shakeTime)
	{
		// The player object must exist, since its Avatar is used right away.
		var player = GameObject.FindWithTag("Player").GetComponent<Avatar>();
		player.HasControl = false;
		player.AllowMovement = false;
		
		if(GameObject.FindWithTag ("Player") != null)
		{
			AudioClip firebell = (AudioClip)Resources.Load("Fire Bell Loud");
			AudioSource.PlayClipAtPoint(firebell, GameObject.FindWithTag("Player").transform.position, 1f);
		}
		
		if (shakeTime > 0.05)
		{
			iTween.ShakePosition(Camera.mainCamera.gameObject, new Vector3(20, 20, 0), shakeTime); 
		}
		
		inShock = true;
		float delay = shockTime;
		
		// Counts down by frame time, so 1.5 s at 60 frames per second takes about 90 frames;
		// control comes back only after the loop ends.
		while (delay > 0)
		{
			yield return null;
			delay -= Time.deltaTime;
		}
		
		inShock = false;
		player.HasControl = true;
		player.AllowMovement = true;
		
	}
	
	IEnumerator DoDoom ()
	{
		// Clears the shared highscore list once, when the session starts.
		HighscoreList.Highscores.Clear();
		yield return new WaitForSeconds(1);
		
		RouteToPlayerChance = 0.01f;
		SetSurvivabilityFactor(0.01f);
		
		Captain.Show("Welcome aboard the Tinytanic! Talk with some of the interesting people on board and make some friends!!!", 8);
		yield return new WaitForSeconds(20);
		
		Captain.Show("OH SHIT!!!!", 1.5f);
		// Yielding on StartCoroutine waits for InShock to finish, so the next line runs only after
		// the shock ends.
		yield return StartCoroutine(InShock(1.5f, 0.5f));
		Captain.Show("A DISASTER, AND THE SHIP IS TOO HEAVY! WE CAN'T GO ON UNLESS SOME ''VOLUNTEERS'' GET OFF THE SHIP!!!!", 3.5f);
		yield return StartCoroutine(InShock(3.5f, 0));
		// Starts the disaster phase; CivilizedMode stays false until the death toll is reached.
		CivilizedMode = false;
		
		ActivateRandomDoom();
		
		// The thresholds are running totals, because NumDead is reset only in Awake. This round
		// ends at 12 deaths and the next at 30, which means 18 more.
		yield return StartCoroutine(WaitForDeadToll(12));
		//deactivate all dangers, and reactive at the next round.
		DeactivateEverything();
		CivilizedMode = true;
		
		// Range(0, 2) gives 0 or 1, so only the first two lines can be chosen here; the later
		// rounds use Range(0, 3) to choose from three.
		int randomCaptainText = Random.Range(0, 2);
		switch(randomCaptainText)
		{
	case 0:
		Captain.Show("Everything is back to normal folks, all clear!!!", 8);
		break;
		
	case 1:
		Captain.Show("LOL JK! The boat isn't sinking at all! Hahaha...", 8);
		break;
		
	case 2:
		Captain.Show("Everything is back to normal folks, all clear!!!", 8);
		break;
		}
		
		// Incrementing before the 20 s pause means the next ActivateRandomDoom sees the new round.
		round += 1;
		yield return new WaitForSeconds(20);
		
		SetSurvivabilityFactor(0.05f);
		Captain.Show("OH SHIT, AGAIN!!!!", 1.5f);
		yield return StartCoroutine(InShock(1.5f, 0.5f));
		CivilizedMode = false;
		
		ActivateRandomDoom();
		// Raising the ocean target matters for later rounds, because ActivateFire1 lights only
		// decks whose position is above the ocean's current position.
		ocean.TargetHeight = -280f;
		ocean.MaxVelocity = 8.5f;
		
		yield return StartCoroutine(WaitForDeadToll(30));
		DeactivateEverything();
		CivilizedMode = true;
		
		randomCaptainText = Random.Range(0, 3);
		switch(randomCaptainText)
		{
		case 0:
			Captain.Show("Oooow, we only lost ONE deck! All clear!!!", 8);
			break;
			
		case 1:
			Captain.Show("You guys must be really exciting, since sinking boats is so 'cool' these days!", 8);
			break;
			
		case 2:
			Captain.Show("Everything is back to normal folks, all clear!!!", 8);
			break;

		default:
			Captain.Show("Everything is back to normal folks, all clear!!!", 8);
			break;
		}
		
		round += 1;
		yield return new WaitForSeconds(20);
		
		// Each later round repeats this pattern with a higher survivability factor and a higher
		// death toll.
		SetSurvivabilityFactor(0.1f);
		Captain.Show("OH SHIT!!!!", 1.5f);
		yield return StartCoroutine(InShock(1.5f, 0.5f));
		CivilizedMode = false;
		
		ActivateRandomDoom();
		
		yield return StartCoroutine(WaitForDeadToll(40));
		DeactivateEverything();
		CivilizedMode = true;
		randomCaptainText = Random.Range(0, 3);
		switch(randomCaptainText)
		{
		case 0:
			Captain.Show("Everyone who is dead, say 'I'm dead'! No one? Sweet, all clear!!!", 8);
			break;
			
		case 1:
			Captain.Show("Aaah, we're light enough again to continue our travels! Where were we heading again?", 8);
			break;
			
		case 2:
			Captain.Show("Everything is back to normal folks, all clear!!!", 8);
			break;

		default:
			Captain.Show("Everything is back to normal folks, all clear!!!", 8);
			break;


		}
		
		round += 1;
		yield return new WaitForSeconds(20);
		
		SetSurvivabilityFactor(0.2f);
		Captain.Show("OH SHIT!!!!", 1.5f);
		yield return StartCoroutine(InShock(1.5f, 0.5f));
		CivilizedMode = false;
		
		ActivateRandomDoom();
		// Over the session the target heights climb through -450, -280, -80, 120 and 320, while
		// MaxVelocity rises from 8.5 to 10.
		ocean.TargetHeight = -80f;
		ocean.MaxVelocity = 9f;
		
		yield return StartCoroutine(WaitForDeadToll(50));
		DeactivateEverything();
		CivilizedMode = true;
		
		randomCaptainText = Random.Range(0, 3);
		switch(randomCaptainText)
		{
		case 0:
			Captain.Show("We remind you that Tinytanic Travel Insurance does not cover water damage. All clear.", 8);
			break;
			
		case 1:
			Captain.Show("Newsflash: Below deck is now below-sea-level deck.", 8);
			break;
			
		case 2:
			Captain.Show("Everything is back to normal folks, all clear!!!", 8);
			break;

		default:
			Captain.Show("Everything is back to normal folks, all clear!!!", 8);
			break;

		}
		
		round += 1;
		yield return new WaitForSeconds(20);
		
		SetSurvivabilityFactor(0.3f);
		Captain.Show("OH SHIT!!!!", 1.5f);
		yield return StartCoroutine(InShock(1.5f, 0.5f));
		CivilizedMode = false;
		
		ActivateRandomDoom();
			
		yield return StartCoroutine(WaitForDeadToll(59));
		DeactivateEverything();
		CivilizedMode = true;
		
		randomCaptainText = Random.Range(0, 3);
		switch(randomCaptainText)
		{
		case 0:
			Captain.Show("If you're out for romantic girl-holding on the bow, I would do that now. All clear!!!", 8);
			break;
			
		case 1:
			Captain.Show("We're like a full oil tanker now. A sinking oil tanker full of water instead of oil.", 8);
			break;
			
		case 2:
			Captain.Show("Everything is back to normal folks, all clear!!!", 8);
			break;

		default:
			Captain.Show("Everything is back to normal folks, all clear!!!", 8);
			break;

		}
		
		round += 1;
		yield return new WaitForSeconds(20);
		
		SetSurvivabilityFactor(0.5f);
		Captain.Show("OH SHIT!!!!", 1.5f);
		yield return StartCoroutine(InShock(1.5f, 0.5f));
		CivilizedMode = false;
		
		ActivateRandomDoom();
		ocean.TargetHeight = 120f;
		ocean.MaxVelocity = 10f;
		
		yield return StartCoroutine(WaitForDeadToll(67));
		DeactivateEverything();
		CivilizedMode = true;
		
		randomCaptainText = Random.Range(0, 3);
		switch(randomCaptainText)
		{
		case 0:
			Captain.Show("Look, we're like a mechanical island! All clear..", 8);
			break;
			
		case 1:
			Captain.Show("Ye, I was also waiting for the dramatical moment the ship would break in half. Disappointment....", 8);
			break;
			
		case 2:
			Captain.Show("Everything is back to normal folks, all clear!!!", 8);
			break;

		default:
			Captain.Show("Everything is back to normal folks, all clear!!!", 8);
			break;

		}
		
		round += 1;
		yield return new WaitForSeconds(20);
		
		SetSurvivabilityFactor(0.6f);
		Captain.Show("OH SHIT!!!!", 1.5f);
		yield return StartCoroutine(InShock(1.5f, 0.5f));
		CivilizedMode = false;
		
		ActivateRandomDoom();
		
		yield return StartCoroutine(WaitForDeadToll(74));
		DeactivateEverything();
		CivilizedMode = true;
		
		randomCaptainText = Random.Range(0, 3);
		switch(randomCaptainText)
		{
		case 0:
			Captain.Show("WHO WANTS TO GO DIVING!!? =D All clear!!!", 8);
			break;
			
		case 1:
			Captain.Show("Still can't believe we didn't break in half....", 8);
			break;
			
		case 2:
			Captain.Show("Everything is back to normal folks, all clear!!!", 8);
			break;

		default:
			Captain.Show("Everything is back to normal folks, all clear!!!", 8);
			break;
		}
		round += 1;
		yield return new WaitForSeconds(20);
		
		SetSurvivabilityFactor(0.8f);
		Captain.Show("OH SHIT!!!!", 1.5f);
		yield return StartCoroutine(InShock(1.5f, 0.5f));
		CivilizedMode = false;
		
		ActivateRandomDoom();
		ocean.TargetHeight = 320f;
		ocean.MaxVelocity = 10f;
		
		yield return StartCoroutine(WaitForDeadToll(81));
		DeactivateEverything();
		CivilizedMode = true;
		
		randomCaptainText = Random.Range(0, 3);
		switch(randomCaptainText)
		{
		case 0:
			Captain.Show("Don't panic, we're just a raft in disguise. All clear..", 8);
			break;
			
		case 1:
			Captain.Show("BZZT. FINAL. ROUND. IN. BZZT. 20 SECONDS. BZZT. hehe captain Robo-Barnaby....", 8);
			break;
			
		case 2:
			Captain.Show("Everything is back to normal folks, all clear!!!", 8);
			break;

		default:
			Captain.Show("Everything is back to normal folks, all clear!!!", 8);
			break;

		}
		round += 1;
		yield return new WaitForSeconds(20);
		
		// In the final round, reaching 84 deaths sends DoDoom straight to GameOver, with no calm
		// phase.
		SetSurvivabilityFactor(1.0f);
		Captain.Show("OH SHIT!!!!", 1.5f);
		yield return StartCoroutine(InShock(1.5f, 0.5f));
		CivilizedMode = false;
		
		ActivateRandomDoom();
		
		yield return StartCoroutine(WaitForDeadToll(84));
		DeactivateEverything();
		GameOver();
	}
	
	
	
	/// <summary>
	/// Both DoDoom and CheckGameOver call this; the gameOver flag makes the second call return at
	/// once.
	/// </summary>
	void GameOver()
	{
		if (gameOver) {
			return;
		}
		
		gameOver = true;
		
		// Kills every avatar still found, the player included, in random order. Each pass draws
		// one random index and removes it, until the list is empty.
		var avatars = new System.Collections.Generic.List<Avatar>((Avatar[])FindObjectsOfType(typeof(Avatar)));
		while (avatars.Count != 0)
		{
			var index = Random.Range(0, avatars.Count);
			avatars[index].Kill();
			avatars.RemoveAt(index);
		}
		
		// Loads the high score scene after all kills have been issued.
		Application.LoadLevel("HighscoreScreen");
	}
	
	
	/// <summary>
	/// For each deck whose position is above the ocean, activates one Fire child and one FireRoof
	/// child, with two FireRoof on deck 5; submerged decks get none.
	/// </summary>
	public void ActivateFire1()
	{
		
		
		if(ocean.transform.position.y < deck1.transform.position.y)
		{
			ActivateDangersPerDeck(deck1, "Fire", 1);
			ActivateDangersPerDeck(deck1, "FireRoof", 1);
		}
		
		if(ocean.transform.position.y < deck2.transform.position.y)
		{
			ActivateDangersPerDeck(deck2, "Fire", 1);
			ActivateDangersPerDeck(deck2, "FireRoof", 1);
		}
		
		if(ocean.transform.position.y < deck3.transform.position.y)
		{		
			ActivateDangersPerDeck(deck3, "Fire", 1);
			ActivateDangersPerDeck(deck3, "FireRoof", 1);
		}
		
		if(ocean.transform.position.y < deck4.transform.position.y)
		{
			ActivateDangersPerDeck(deck4, "Fire", 1);
			ActivateDangersPerDeck(deck4, "FireRoof", 1);
		}
		
		if(ocean.transform.position.y < deck5.transform.position.y)
		{	
			ActivateDangersPerDeck(deck5, "Fire", 1);
			ActivateDangersPerDeck(deck5, "FireRoof", 2);
		}
	}
	
	/// <summary>
	/// Works like ActivateFire1 but only on decks 3 to 5, with more fires: two FireRoof on decks 3
	/// and 4, and two of each on deck 5.
	/// </summary>
	public void ActivateFire2()
	{
		
		if(ocean.transform.position.y < deck3.transform.position.y)
		{		
			ActivateDangersPerDeck(deck3, "Fire", 1);
			ActivateDangersPerDeck(deck3, "FireRoof", 2);
		}
		
		if(ocean.transform.position.y < deck4.transform.position.y)
		{
			ActivateDangersPerDeck(deck4, "Fire", 1);
			ActivateDangersPerDeck(deck4, "FireRoof", 2);
		}
		
		if(ocean.transform.position.y < deck5.transform.position.y)
		{	
			ActivateDangersPerDeck(deck5, "Fire", 2);
			ActivateDangersPerDeck(deck5, "FireRoof", 2);
		}
	}

	public void ActivateWaterLeak()
	{
	}

	/// <summary>
	/// Ignores ocean height. Decks 1 and 2 each get one valve, ground or roof at even odds; decks 3
	/// and 4 get a roof valve; deck 5 gets one of each.
	/// </summary>
	public void ActivateSteamLeak1()
	{	
		int randomNr = Random.Range(0, 2);
		if(randomNr == 0)
		{
			ActivateDangersPerDeck(deck1, "SteamValveGround", 1);
		}
		else
		{
			ActivateDangersPerDeck(deck1, "SteamValveRoof", 1);
		}
		
		randomNr = Random.Range(0, 2);
		if(randomNr == 0)
		{
			ActivateDangersPerDeck(deck2, "SteamValveGround", 1);
		}
		else
		{
			ActivateDangersPerDeck(deck2, "SteamValveRoof", 1);	
		}
		
		ActivateDangersPerDeck(deck3, "SteamValveRoof", 1);
		ActivateDangersPerDeck(deck4, "SteamValveRoof", 1);
		ActivateDangersPerDeck(deck5, "SteamValveGround", 1);
		ActivateDangersPerDeck(deck5, "SteamValveRoof", 1);
	}
	
	/// <summary>
	/// A harder steam set for the later rounds, on decks 3 to 5 only, using SteamValveGround2
	/// children and up to two roof valves per deck.
	/// </summary>
	public void ActivateSteamLeak2()
	{	
		ActivateDangersPerDeck(deck3, "SteamValveGround2", 1);
		ActivateDangersPerDeck(deck3, "SteamValveRoof", 2);
		ActivateDangersPerDeck(deck4, "SteamValveGround2", 1);
		ActivateDangersPerDeck(deck4, "SteamValveRoof", 2);
		
		ActivateDangersPerDeck(deck5, "SteamValveGround2", 2);
		ActivateDangersPerDeck(deck5, "SteamValveRoof", 2);
	}
	
	public void DeactivateEverything()
	{
		DeactivateAllDangers(deck1);
		DeactivateAllDangers(deck2);
		DeactivateAllDangers(deck3);
		DeactivateAllDangers(deck4);
		DeactivateAllDangers(deck5);
	}
	
	/// <summary>
	/// Polls NumDead once per frame and ends as soon as it reaches numDeads; if the toll is already
	/// met, it ends without waiting a frame.
	/// </summary>
	IEnumerator WaitForDeadToll(int numDeads)
	{
		while (Avatar.NumDead < numDeads)
		{
			yield return null;
		}
	}
		
	
	/// <summary>
	/// Activates up to count distinct children of the deck that carry the given tag, chosen at
	/// random. Only direct children are searched, and if there are fewer matches than count, all of
	/// them are activated.
	/// </summary>
	public void ActivateDangersPerDeck (GameObject deck, string tag, int count)
	{
		var dangers = new System.Collections.Generic.List<GameObject>();
		
		for (int i = 0; i < deck.transform.childCount; i++)
		{
			var child = deck.transform.GetChild(i).gameObject;
			if (child.tag == tag)
			{
				dangers.Add(child);
			}
		}
		
		while (count > 0 && dangers.Count > 0)
		{
			// Removing each pick keeps it from being chosen twice; for example, three Fire
			// children and count 2 give two different ones.
			var index = Random.Range(0, dangers.Count);
			var danger = dangers[index];
			
			// SendMessage also reaches Danger's protected Activate; with the default option, a
			// tagged child that has no Activate receiver is reported as an error.
			danger.SendMessage("Activate");
			dangers.RemoveAt(index);
			count--;
		}
	}

	/// <summary>
	/// Passes straight to DrownAvatars on the cached Ocean.
	/// </summary>
	public void Drown()
	{
		ocean.DrownAvatars();
	}
	
	public void DeactivateAllDangers (GameObject deck)
	{
		// BroadcastMessage reaches the deck and all its descendants; DontRequireReceiver lets
		// objects without Deactivate be skipped silently.
		deck.BroadcastMessage("Deactivate", SendMessageOptions.DontRequireReceiver);
	}
}
