/*
 * Spawns a RandomDude copy at this position at start, then again after each random wait of
 * MinDuration to MaxDuration seconds, without end.
 */
using UnityEngine;
using System.Collections;

public class RandomDudeSpawner : MonoBehaviour
{
	public GameObject RandomDude;
	public float MinDuration;
	public float MaxDuration;
	private void Start()
	{
		StartCoroutine(Spawn());
	}
	
	private IEnumerator Spawn()
	{
		while(true)
		{
			Instantiate(RandomDude, transform.position, Quaternion.identity);
			yield return new WaitForSeconds(Random.Range(MinDuration,MaxDuration));
		}
	}
}
