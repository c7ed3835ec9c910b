using UnityEngine;

public class UnderWater : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update() 
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player != null) 
		{
			// The player is below this object's height, so the underwater sound fades in.
			if(transform.position.y>player.transform.position.y)
			{
				// Steps by 0.02 per frame, so a full fade takes 50 frames and depends on frame
				// rate.
				audio.volume = Mathf.Min(audio.volume + 0.02f,1.0f);
			}
			else
			{
				audio.volume = Mathf.Max(audio.volume - 0.02f,0.0f);
			}
		}
	}
}
