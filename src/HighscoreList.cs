/*
 * Holds the shared score list and the player's death index in statics, on an object kept alive
 * across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class HighscoreList : MonoBehaviour
{

    public static List <string> Highscores = new List<string>();
    public static int PlayerDiePosition;

    void Awake()
    {
        //Keep object alive!
        DontDestroyOnLoad(this);
    }
}
