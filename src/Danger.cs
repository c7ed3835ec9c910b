/*
 * Makes a trigger zone deadly while it is active. Activate and Deactivate are reached by name
 * through SendMessage and BroadcastMessage, and they switch Activated, particle emission and
 * activationTime. Each frame Update plays the first-activation sounds, fades the looping audio in
 * or out, and checks each tracked avatar's entry time against activationTime and KillTime, killing
 * at most one avatar per frame.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

public class Danger : MonoBehaviour
{
	public bool Activated = false;
	public List<KeyValuePair<Avatar, float>> avatarsInTrigger = new List<KeyValuePair<Avatar, float>>();
	
	public float KillTime = 1.0f;
	public float InitialTime = 1.0f;
	
	/// <summary>
	/// This is the time from which the zone counts as deadly; float.MaxValue while inactive keeps
	/// the kill test in Update from ever passing.
	/// </summary>
	private float activationTime = float.MaxValue;
	private bool firstTimeActivated = true;
	private bool firstTimeActivatedContinu = true;
	public bool gasDanger = false;
	public bool fireDanger = true;
	
	
	// Update is called once per frame
	void Update () 
	{
		
		
		
		if (Activated)
		{	//only played once
			if (firstTimeActivated)
			{	
				if(gasDanger)
				{
					AudioClip gas = (AudioClip) Resources.Load("Gaslek eerst");
					AudioSource.PlayClipAtPoint(gas, transform.position);
				}
				if(fireDanger)
				{
					AudioClip fire = (AudioClip)Resources.Load("Fire explosie");
					AudioSource.PlayClipAtPoint(fire, transform.position, .6f);
				}
				
				firstTimeActivated = false;
				
			}
			else
			{
				audio.volume = Mathf.Min(audio.volume + 0.02f, 1.0f);
			}
			
			//just to prevent people from complaining that the fire is going out of the ladder
			if(fireDanger) 
			{
				if(GameObject.FindWithTag ("Ocean").transform.position.y > transform.position.y)
				{
					Deactivate ();
				}
			}
		}
		
		if (!Activated)
		{
			audio.volume = Mathf.Max(audio.volume - 0.02f, 0.0f);	
		}
		
		
		foreach (var pair in avatarsInTrigger)
		{
			// Time inside counts only from activationTime on. Example: entry at 5 and Activate at
			// 10 with InitialTime 1 give activationTime 11, so the test is t - 5 - 6 > 1 and the
			// kill comes after t = 12; an avatar entering at 20 dies after 21.
			if (Time.time - pair.Value - Math.Max(0, activationTime - pair.Value) > KillTime)
			{
				pair.Key.Kill();
				avatarsInTrigger.Remove(pair);
				// Returning right after Remove ends the foreach before it steps over the changed
				// list; other avatars are checked on the next frame.
				return;
			}
		}
	}
	
	void OnTriggerEnter(Collider collider)
	{
		var avatar = collider.GetComponent<Avatar>();
		
		if (avatar != null)
		{
			avatarsInTrigger.Add(new KeyValuePair<Avatar, float>(avatar, Time.time));
		}
	}
	
	void OnTriggerExit(Collider collider)
	{
		var avatar = collider.GetComponent<Avatar>();
		if (avatar == null) return;
		
		foreach (var pair in avatarsInTrigger)
		{
			if (pair.Key == avatar)
			{
				avatarsInTrigger.Remove(pair);
				return;
			}
		}
	}
	
    protected virtual void Activate()
	{
		Activated = true;
		activationTime = Time.time + InitialTime;
		
		if (particleSystem != null)
		{
			particleSystem.enableEmission = true;
		}
		
	}
	
    protected virtual void Deactivate()
	{
		Activated = false;
		activationTime = float.MaxValue;
		
		if (particleSystem != null)
		{
			particleSystem.enableEmission = false;
		}
	}
}
