/*
 * Shows a Back button that loads the Mainmenu scene when clicked.
 */
using UnityEngine;

public class Credits : MonoBehaviour {

	public float moveSpeed = 10;

	void OnGUI() 
	{
		if (GUI.Button(new Rect(Screen.width / 2 - 60, Screen.height - 50, 120, 30), "Back"))
		{
			Application.LoadLevel("Mainmenu");
		}
	}
}
