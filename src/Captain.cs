/*
 * Shows captain messages in a caption box along the bottom of the screen, with a portrait at its
 * left. The static Show restarts ShowText on the single instance that Awake stores. ShowText plays
 * a voice clip, adds a speaker prefix chosen by captainIsAlive, types the text out one character
 * every 0.015 s, holds it for showTime and then clears it. OnGUI draws whatever text currently
 * holds.
 */
using UnityEngine;
using System.Collections;

public class Captain : MonoBehaviour {
	public Texture2D myTex;
	public Font myFont;
	public static bool captainIsAlive = true;
	private static Captain instance;
	public Texture captainTextureAlive;
	public Texture captainTextureGhost;

	private string text = string.Empty;
	
	public static void Show(string text, float showTime)
	{
		// Stopping first lets a new message cut off one that is still typing or waiting, so the
		// old coroutine's final clear cannot wipe the new text.
		instance.StopAllCoroutines();
		instance.StartCoroutine(instance.ShowText(text, showTime));
	}

	IEnumerator ShowText(string show, float showTime)
	{
		AudioClip pop = (AudioClip) Resources.Load("Captain Speaking");
		AudioSource.PlayClipAtPoint(pop, transform.position, 1f);
		
		if (captainIsAlive)
		{
			show = "CAPTAIN BARNABY: " + show;
		}
		else
		{
			show = "GHOST-CAPTAIN BARNABY: " + show;
		}
		
		for (var i = 0; i <= show.Length; i++)
		{
			text = show.Substring(0, i);
			yield return new WaitForSeconds(0.015f);
		}
		
		
		yield return new WaitForSeconds(showTime);
		text = string.Empty;
		
	}
	
	public void Awake()
	{
		instance = this;
		captainIsAlive = true;
	}
	
	void OnGUI()
	{
		var previousDepth = GUI.depth;
		GUI.depth = 0;
		
		if (!text.Equals(string.Empty))
		{
			Rect rect = new Rect(10, Screen.height - 100, Screen.width - 20, 90);
			GUI.color = Color.white;
			
			GUIStyle s = new GUIStyle();
			s.normal.background = myTex;
			s.padding = new RectOffset(100, 0, 0, 0);
			s.border = new RectOffset(12, 12, 12, 12);
			s.alignment = TextAnchor.MiddleLeft;
			s.font = myFont;
			
			GUI.TextArea(rect, text, s);
			
			if (captainIsAlive)
			{
				GUI.DrawTexture(new Rect(-6, Screen.height - 106, 128, 128), captainTextureAlive);
			}
			else
			{
				GUI.DrawTexture(new Rect(-6, Screen.height - 106, 128, 128), captainTextureGhost);
			}
		}
		
		GUI.depth = previousDepth;
	}
}
