/*
 * Shows up to ten of the latest score entries, newest ranked first, then a line on where the
 * player died and a button back to the menu.
 */
using UnityEngine;

public class Highscores : MonoBehaviour
{
    public Font myFont;
    int LineHeight = 30;

    void OnGUI()
    {
        GUIStyle style = new GUIStyle();
        style.alignment = TextAnchor.MiddleCenter;
        style.font = myFont;
        style.fontSize = 32;
        style.font.material.color = Color.white;

        int y = 10;

        // Walks backward from the last entry to Count-10 or 0; with 14 entries it shows indices 13
        // down to 4, ranked 1 to 10.
        for (int min = System.Math.Max(HighscoreList.Highscores.Count - 10, 0), i = HighscoreList.Highscores.Count - 1; i >= min; i--)
        {
            int rank = HighscoreList.Highscores.Count - i;
            string text = rank.ToString() + ". " + HighscoreList.Highscores[i];
            Rect rect = new Rect(0, y, Screen.width, LineHeight);
            GUI.Label(rect, text, style);
            y += LineHeight;
        }

        y +=  LineHeight * 3;
        Rect high = new Rect(0, y, Screen.width, LineHeight);
        int playerPosition = HighscoreList.PlayerDiePosition;
        string EndTheText = EndText(playerPosition);


        GUI.Label(high, EndTheText, style);

        if (GUI.Button(new Rect(Screen.width / 2 - 80, Screen.height - 50, 160, 30), "Back To Mainmenu"))
        {
            // With this flag set, the menu's Start jumps straight to the class screen.
            NewMenu.ContinueGame = true;
            Application.LoadLevel("NewMenu");
        }

    }

    string EndText(int pos)
    {
        // A death index equal to the last index means the player was the final entry.
        if (pos == HighscoreList.Highscores.Count - 1)
        {
            return "You were the last survivor!!";
        }
        else
        {
            // Example: index 1 of 5 entries gives "you died 2nd".
            return "Of the " + HighscoreList.Highscores.Count + " people on board you died " + (pos + 1) + GetRank(pos + 1);
        }
    }

    string GetRank(int v)
    {
        // Numbers ending in 11, 12 or 13 take "th"; so 112 gives "th" and 121 gives "st".
        int lastTwo = v % 100;
        if (lastTwo >= 11 && lastTwo <= 13)
        {
            return "th";
        }

        switch (v % 10)
        {
            case 1:
                return "st";
            case 2:
                return "nd";
            case 3:
                return "rd";
            default:
                return "th";
        }

    }
}
