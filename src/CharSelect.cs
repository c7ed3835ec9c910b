/*
 * Character selection screen: keeps selectedSeed in sync with the player's look, lets Randomize
 * regenerate it, switches ability type and control image from a grid, and loads the game level on
 * Play.
 */
using UnityEngine;
using System;

public class CharSelect : MonoBehaviour 
{
	DudeGraphics avatar;

	public Texture2D[] ControlTextures;

	GameObject controls;

	System.Random rnd = new System.Random();

	static public int selectedSeed = -1;
	void Start () 
	{
		avatar = GameObject.FindWithTag("Player").GetComponent<DudeGraphics>();
		controls = GameObject.Find("Controls");
		selectedSeed = avatar.Seed;
		controls.renderer.material.mainTexture = ControlTextures[(int)type];
	}

	static public Avatar.AbilityType type { get; set; }

	void OnGUI()
	{
		Vector3 posHead = Camera.mainCamera.WorldToScreenPoint(avatar.transform.position - Vector3.up*32);

		selectedSeed =avatar.Seed;

		if(GUI.Button(new Rect(posHead.x -50, 10, 100f, 50f), "Randomize"))
		{
			avatar.Seed = rnd.Next();
			avatar.RegenerateTexture();
		}

		// The grid index is cast straight to AbilityType and used as the ControlTextures index, so
		// the label order must match both.
		int skill = GUI.SelectionGrid(new Rect(0, Screen.height-50, Screen.width, 30f),(int)type, new string[] {"Rager", "Panicker", "Lyncher"}, 3);
		if(skill != (int)type)
		{
			type = (Avatar.AbilityType)skill;
			controls.renderer.material.mainTexture = ControlTextures[(int)type];
		}
		if(GUI.Button(new Rect(Screen.width-80, 0, 80f, 30f), "Play"))
		{
			Application.LoadLevel("Ixrelor");
		}
	}
}
