/*
 * Fades this object's audio in by 0.02 per frame up to 1 while the Player is within range
 * horizontally and 50 units vertically, and fades it out to 0 otherwise.
 */
using UnityEngine;

public class HorizontalMusic : MonoBehaviour {

    GameObject player;
    public float range = 700;

	// Use this for initialization
	void Start () {
        // The audible distance matches the horizontal fade range.
        audio.maxDistance = range;
        player = GameObject.FindGameObjectWithTag("Player");
	}
	
	// Update is called once per frame
	void Update () {
        audio.dopplerLevel = 0;
        // If no Player-tagged object was found at Start, the volume is never changed.
        if (player != null)
        {
            if (Mathf.Abs(transform.position.x - player.transform.position.x) < range)
            {
                if (Mathf.Abs(transform.position.y - player.transform.position.y) < 50)
                {
                    audio.volume = Mathf.Min(audio.volume + 0.02f, 1);
                }
                else
                {
                    audio.volume = Mathf.Max(audio.volume - 0.02f, 0);
                }
            }
            else
            {
                audio.volume = Mathf.Max(audio.volume - 0.02f, 0);
            }
        }
	}
}
