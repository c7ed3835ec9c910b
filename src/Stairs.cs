using UnityEngine;
using System.Collections;

public class Stairs : VisualTrigger
{
	public Stairs EndPoint;
	public GameObject myDeck;
	public AudioClip SoundClip;
	public float FadeTime = 0.3f;
	
	private void Start()
	{
		// Looks up to 64 units below for the nearest collider tagged Deck; if none is hit, myDeck
		// keeps its inspector value.
		RaycastHit[] hits = Physics.SphereCastAll(transform.position, 6.4f, Vector3.down, 64.0f);
		System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
		for (int i = 0; i < hits.Length; i++)
		{
			GameObject obj = hits[i].collider.gameObject;
			if (obj.CompareTag("Deck"))
			{
				myDeck = obj;
				break;
			}
		}
	}
	
	void TakeStep(Avatar avatar)
	{
		StartCoroutine(TakeStairs(avatar));
	}
	
	
	IEnumerator TakeStairs(Avatar avatar)
	{
		// Control and damage stay off for both fades, so the avatar cannot move or die
		// mid-transfer.
		avatar.Stop();
		avatar.HasControl = false;
		avatar.IsInvulnerable = true;
		
		yield return StartCoroutine(avatar.Fade(false, FadeTime));
		
		// move avatar to new location
		avatar.transform.position = EndPoint.transform.position;
		avatar.myDeck = EndPoint.myDeck;

		// The arrival sound plays only for the player and never restarts a sound already playing.
		audio.clip = (AudioClip)Resources.Load("elevator arrive");
		if (!audio.isPlaying) {
		//play a sound
		if(avatar.tag == "Player")
		{
			audio.Play();
		}

		}

		yield return StartCoroutine(avatar.Fade(true, FadeTime));
		avatar.HasControl = true;
		avatar.IsInvulnerable = false;
		// Marks the far end as the current trigger once the move is done.
		avatar.activeTrigger = EndPoint.gameObject;
	}
}
