/*
 * Avatar whose input is always a constant unit step along positive x.
 */
using UnityEngine;

public class SimpleWalkAvatar : Avatar
{
	protected override void GetInput()
	{
		inputMovement = new Vector3(1.0f,0.0f,0.0f);
	}
}
