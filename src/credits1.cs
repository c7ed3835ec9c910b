/*
 * Plays the Accordeon clip once at this position, waits three seconds, then moves the object
 * upward at moveSpeed units per second every frame without end.
 */
using UnityEngine;
using System.Collections;

public class credits1 : MonoBehaviour
{

	public float moveSpeed = 100f;
	// Use this for initialization
	void Start () 
	{
	   AudioClip myClip = (AudioClip)Resources.Load ("Accordeon");
		AudioSource.PlayClipAtPoint(myClip,transform.position,1f);
		StartCoroutine (credits(3f));
	}
	
	IEnumerator credits(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		while(true)
		{
			yield return null;
			transform.position += new Vector3(0f,moveSpeed*Time.deltaTime,0f);
		}
	}
}
