/*
 * Kills each Avatar that enters this trigger, skipping ones already dead so Kill runs once.
 */
using UnityEngine;

public class KillTrigger : MonoBehaviour
{
    void OnTriggerEnter(Collider collider)
    {
        Avatar avatar = collider.GetComponent<Avatar>();
        if (avatar != null && !avatar.IsDead)
        {
            avatar.Kill();
        }
    }
}
