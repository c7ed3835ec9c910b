using UnityEngine;

/// <summary>
/// Passenger chatter fades in during calm phases and out during disasters.
/// </summary>
public class Chatter : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (DoomBringer.CivilizedMode)
		{
			// At 0.02 per frame, a full fade takes 50 frames.
			audio.volume = Mathf.Min(audio.volume + 0.02f, 1.0f);
		}
		else
		{
			audio.volume = Mathf.Max(audio.volume - 0.02f, 0.0f);
		}
	}
}
