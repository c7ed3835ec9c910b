using UnityEngine;

/// <summary>
/// Fades its audio up to 0.8 or down to 0 by 0.02 per frame, depending on volumeUp.
/// </summary>
public class MusicOverseer : MonoBehaviour {

    public bool volumeUp = false;
	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {
        // Only an object tagged Music recomputes volumeUp from its child zones; on other objects
        // the public field is left as set from outside.
        if (this.gameObject.tag == "Music")
        {
            volumeUp = false;
            Music[] music = this.gameObject.GetComponentsInChildren<Music> ();
            foreach(Music item in music)
            {
                // Any one triggered child zone is enough to raise the music.
                volumeUp |= item.GetComponent<Music>().triggered;
            }
        }
        if (volumeUp)
        {
          audio.volume = Mathf.Min(audio.volume + 0.02f, 0.8f);
        }
        else
        {
            audio.volume = Mathf.Max(audio.volume - 0.02f, 0);
        }
	}
}
