/*
 * Destroys its GameObject Seconds after the component starts.
 */
using UnityEngine;

public class TimeDestroyComponent : MonoBehaviour
{
	public float Seconds = 1.0f;
	
	void Start()
	{
		Destroy(gameObject, Seconds);
	}
}
