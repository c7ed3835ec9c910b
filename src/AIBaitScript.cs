using UnityEngine;

public class AIBaitScript : MonoBehaviour 
{
	// Use this for initialization
	void Start()
	{
	}
	/// <summary>
	/// Relative chance of this bait being chosen as a wander goal in AIScript.PickGoalPosition.
	/// </summary>
	public float weight;
	/// <summary>
	/// Goals are spread randomly within ±width/2 of the bait's x.
	/// </summary>
	public float width;
	// Update is called once per frame
	void Update () {
	
	}
}
