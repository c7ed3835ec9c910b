/*
 * Raises the object toward TargetHeight at up to MaxVelocity units per second; once within one
 * unit of it, every frame it kills each NPC- or Player-tagged Avatar flagged inOcean.
 */
using UnityEngine;

public class Ocean : MonoBehaviour
{
	public float TargetHeight = 100.0f;
	public float MaxVelocity = 5.0f;
	
	private void Update()
	{
		float distanceToMoveUntilTarget = (TargetHeight - transform.position.y);
		if (distanceToMoveUntilTarget <= 1.0f)
		{
			DrownAvatars();
		}
		float distanceToMoveThisFrame = (MaxVelocity * Time.deltaTime);
		// With MaxVelocity 5 and a 0.02 s frame the step is 0.1, but with only 0.05 left it moves
		// 0.05 and lands on the target.
		float distanceToMove = Mathf.Min(distanceToMoveThisFrame, distanceToMoveUntilTarget);
		transform.position += Vector3.up * distanceToMove;
	}
	
	public void DrownAvatars()
	{
		foreach (GameObject npc in GameObject.FindGameObjectsWithTag("NPC"))
		{
			Avatar avatarRef = npc.GetComponent<Avatar>();
			if (avatarRef.inOcean)
			{
				avatarRef.Kill();
			}
		}
		foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
		{
			Avatar avatarRef = player.GetComponent<Avatar>();
			if (avatarRef.inOcean)
			{
				avatarRef.Kill();
			}
		}
	}
}
