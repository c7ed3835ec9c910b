/*
 * Raises its triggered flag while an Avatar tagged Player is inside its trigger collider and
 * lowers it on exit; MusicOverseer reads the flag to bring its music in.
 */
using UnityEngine;

public class Music : MonoBehaviour {

    public bool triggered = false;

    GameObject music;
    // Use this for initialization
    void Start () {
        music = GameObject.FindGameObjectWithTag("Music");
    }

    void OnTriggerEnter(Collider collider)
    {
        Avatar avatar = collider.GetComponent<Avatar>();
        if (avatar != null && collider.gameObject.tag == "Player")
        {
            triggered = true;
        }
    }

    void OnTriggerExit(Collider collider)
    {
        Avatar avatar = collider.GetComponent<Avatar>();
        if (avatar != null && collider.gameObject.tag == "Player")
        {
            triggered = false;
        }
    }
}
