/*
 * Destroys the whole game object of any collider that enters this trigger.
 */
using UnityEngine;

public class Destroyer : MonoBehaviour {

	void OnTriggerEnter (Collider collider)
	{
		Destroy(collider.gameObject);
	}
}
