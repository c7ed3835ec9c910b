/*
 * Draws a Randomize button that gives every CharacterSelection among this object's children a new
 * random seed; the children are gathered once in Start.
 */
using UnityEngine;

public class CharacterRandomizer : MonoBehaviour {

	private CharacterSelection[] characters;
	
	// Use this for initialization
	void Start () {
		characters = GetComponentsInChildren<CharacterSelection>();
	}

	void OnGUI ()
	{
		if (GUI.Button(new Rect(Screen.width / 2 - 80, Screen.height - 50, 160, 30), "Randomize"))
		{
			foreach (CharacterSelection selection in characters)
			{
				selection.Randomize();
			}
		}
	}
}
