/*
 * Picks one of three accordion clips at random, plays it, and keeps its doppler effect off every
 * frame.
 */
using UnityEngine;

public class AccordeonSelection : MonoBehaviour 
{
	void Start () 
	{
		int rnd = Random.Range(0,3);
		switch(rnd)
		{
		case 0:
			audio.clip = (AudioClip)Resources.Load("Accordeon");
			break;
		case 1:
			audio.clip = (AudioClip)Resources.Load("Accordeon 2");
			break;
		case 2:
			audio.clip = (AudioClip)Resources.Load("Accordeon 3");
			break;
		}
		audio.Play();
	}

	// Update is called once per frame
	void Update () 
	{
		audio.dopplerLevel = 0;
	}
}
