/*
 * Draws the BoxCollider's bounds as a wire cube in GizmoColor, in the object's local space.
 */
using UnityEngine;

public class VisualTrigger : MonoBehaviour
{
	public Color GizmoColor = Color.red;
	
	void OnDrawGizmos()
	{
		Gizmos.color = GizmoColor;
		
		Gizmos.matrix = this.transform.localToWorldMatrix;
		BoxCollider box = GetComponent<BoxCollider>();
		Gizmos.DrawWireCube(box.center, box.size);
	}
}
