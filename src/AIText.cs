/*
 * Gives each AI avatar a character from the "Names" text resource and shows its lines through the
 * attached TextGUIScript. DialogGenerator parses the resource once, then hands out records by seed
 * or by random draw without repeats; Start copies the record's name, seed, survivability and
 * ability type onto the avatar's components. In civilized mode Update occasionally starts a
 * callout, limited through a static list of current speakers; otherwise it clears any text but the
 * death sentence, lynch text or "Get him!".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

[RequireComponent (typeof (TextGUIScript))]
public class AIText : MonoBehaviour 
{
	
	public TextGUIScript text;
	
	public Dialog character;
	
	public float endTime;
	
	public const float sayTime = 4f;
	
	private	static int noTexts = 0;
	
	private static List<AIText> textPositions = new List<AIText>();
	
	public struct Dialog
	{
		public int seed;
		public int type;
		public string name;
		public float survivability;
		public string deathSentence;
		public List<string> callouts;
	}
	
	public static class DialogGenerator
	{
		static StreamReader reader = null;
		public static FileInfo nameFile = null;
		static Dialog standardDialog;

		static List<Dialog> dialogs = new List<Dialog>();
		
		static List<Dialog> dialogPool = new List<Dialog>();
		
		static int dialogIndex;
		
		static DialogGenerator()
		{
			ReadAllNames ();
		}
		
		
		
		
		/// <summary>
		/// A matching seed returns that record without touching the pool; otherwise one is drawn at
		/// random and removed, and the pool refills from all records once empty, so draws repeat
		/// only after every record has been given out.
		/// </summary>
		public static Dialog RetrieveDialog(int seed)
		{
			if (dialogPool.Count==0)
			{
				dialogPool.AddRange(dialogs);
			}
			if(seed!=-1)
			{
				foreach(Dialog d in dialogs)
				{
					if(d.seed == seed)
					{
						return d;
					}
				}
			}
			int dialogIndex = Random.Range(0, dialogPool.Count);
			Dialog dialog = dialogPool[dialogIndex];
			dialogPool.Remove(dialog);
			return dialog;
		}
		
		
		public static void ReadAllNames()
		{
			standardDialog.seed = -1;
			standardDialog.name = "Seed not found";
			standardDialog.type = 0;
			standardDialog.survivability = 0.5f;
			standardDialog.deathSentence = "I had no identity anyway";
			standardDialog.callouts = new List<string>();
			TextAsset dialogsFile = Resources.Load ("Names") as TextAsset;
			using(StringReader r = new StringReader(dialogsFile.text))
			{
				// Each record is a seed line, a type line, a name, a survivability number, a death
				// sentence, then callout lines up to a blank line; any exception, including
				// reading past the end, stops parsing and drops the record in progress.
				while(true)
				{
					try{
				Dialog newDialog = new Dialog();
					newDialog.seed = int.Parse(r.ReadLine());
					newDialog.type = int.Parse(r.ReadLine());
					newDialog.name = r.ReadLine();
					Debug.Log(newDialog.name);
					newDialog.survivability = float.Parse(r.ReadLine());
					newDialog.deathSentence = r.ReadLine();
					newDialog.callouts = new List<string>();
					while(true)
					{
						string s = r.ReadLine();
						if (s.Trim()==string.Empty)
							break;
						newDialog.callouts.Add(s);
					}
					dialogs.Add(newDialog);
					}
					catch(System.Exception)
					{
						break;
					}
				}
			}
		}
	}
	// Use this for initialization
	void Start () 
	{
		text = GetComponent<TextGUIScript>();
		// The record's seed is written back to the graphics so the looks match the character even
		// when it was drawn at random.
		character = DialogGenerator.RetrieveDialog(GetComponentInChildren<DudeGraphics>().Seed);
		name = character.name;
		DudeGraphics avatar = GetComponentInChildren<DudeGraphics>();
		avatar.Seed = this.character.seed;

		var scr = gameObject.GetComponent<AIScript>();
		scr.trueSurvivability = Mathf.Clamp(character.survivability, 0f ,1f);
		switch(character.type)
		{
		case 0:
			scr.myType = Avatar.AbilityType.Thrower;
			break;
		case 1:
			scr.myType = Avatar.AbilityType.Charger;
			break;
		case 2:
			scr.myType = Avatar.AbilityType.Lyncher;
			break;
		default:
			int rndInt = Random.Range(0,System.Enum.GetValues(typeof(Avatar.AbilityType)).Length);
			gameObject.GetComponent<AIScript>().myType = (Avatar.AbilityType)System.Enum.GetValues(typeof(Avatar.AbilityType)).GetValue(rndInt);
			break;
		}
		GetComponent<Avatar>().characterName = name;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(DoomBringer.CivilizedMode && !DoomBringer.inShock)
		{
			if(text.text.Equals(string.Empty) && Random.value < 0.001)
			{
				StartCoroutine(SaySomething());
			}
		}
		else
		{
			if(text.text != (name + ": \n" + character.deathSentence) && !text.isLynched && text.text != ("Get him!"))
				text.text = string.Empty;
		}
	}
	
	public IEnumerator SayDeathSentence()
	{
		if(!DoomBringer.gameOver && text != null)
		{
			string textToSay = character.deathSentence;
			text.text = name + ": \n" + textToSay;
			yield return new WaitForSeconds(sayTime);
			text.text = string.Empty;
		}
	}
	
	
	IEnumerator SaySomething()
	{
		endTime = Time.time + sayTime;
		textPositions.RemoveAll(a => a == null);
		noTexts = textPositions.Count;
		// Speaks only when fewer than six avatars are talking and every current speaker is over
		// 250 units away; textPositions is static, so this spans all instances, and destroyed ones
		// are pruned first.
		if(character.callouts.Count > 0 &&  noTexts < 6&& textPositions.TrueForAll(
			guy => Vector3.Distance(guy.transform.position, transform.position)>250))
		{
			string textToSay = character.callouts[Random.Range(0, character.callouts.Count)];
			textPositions.Add(this);
			noTexts++;
			text.text = name + ": \n" + textToSay;
			while(Time.time < endTime)
			{
				yield return null;
			}
			noTexts--;
			textPositions.Remove(this);
			text.text = string.Empty;
		}
	}
}
