/*
 * While the avatar tagged Player is inside this trigger, sets volumeUp on the MusicOverseer of the
 * object tagged Bird to true, and sets it back to false when that avatar leaves.
 */
using UnityEngine;

public class Birds : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}

	void OnTriggerEnter (Collider collider)
	{
		Avatar avatar = collider.GetComponent<Avatar>();
		if (avatar != null && avatar.gameObject.tag == "Player")
		{
			GameObject.FindGameObjectWithTag("Bird").GetComponent<MusicOverseer>().volumeUp = true;
		}
	}

	void OnTriggerExit(Collider collider)
	{
		Avatar avatar = collider.GetComponent<Avatar>();
		if (avatar != null && avatar.gameObject.tag == "Player")
		{
			GameObject.FindGameObjectWithTag("Bird").GetComponent<MusicOverseer>().volumeUp = false;
		}
	}
}
