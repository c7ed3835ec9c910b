/*
 * Draws three buttons, 160 pixels wide and centered by the 80 pixel offset, that load the
 * character select scene, load the credits scene, or quit.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{

    void OnGUI()
    {
        if (GUI.Button(new Rect(Screen.width / 2 - 80, 200, 160, 50), "Start Awesomeness!") == true)
        {
            Application.LoadLevel("CharSelect");
        }

        if (GUI.Button(new Rect(Screen.width / 2 - 80, 260, 160, 50), "Credits") == true)
        {
            Application.LoadLevel("CreditsScreen");
        }

        if (GUI.Button(new Rect(Screen.width / 2 - 80, Screen.height - 100, 160, 50), "Quit") == true)
        {
            Application.Quit();
        }
    }
}
