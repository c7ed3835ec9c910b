/*
 * Hides an avatar that steps on this door: door sounds play, the avatar fades out, waits and fades
 * back in, with control off and invulnerability on meanwhile.
 */
using UnityEngine;
using System.Collections;

public class HidingPlace_Door : VisualTrigger
{
    public float WaitTime = 1;
    public float FadeTime = 0.3f;

    void TakeStep(Avatar avatar)
    {
        StartCoroutine(Hide(avatar));
    }

    IEnumerator Hide(Avatar avatar)
    {
        if (avatar.HidePossible)
        {
            // The hide cooldown runs on the avatar and gets a setter for HidePossible.
            avatar.StartCoroutine(avatar.Cooldown((v) => avatar.HidePossible = v, avatar.HideCooldown));
            avatar.Stop();
            avatar.HasControl = false;
            avatar.IsInvulnerable = true;
            AudioClip dooropen = (AudioClip)Resources.Load("Door open");
            AudioSource.PlayClipAtPoint(dooropen, this.transform.position);
            // Yielding on the nested fade means WaitForSeconds starts only after it ends, so with
            // the defaults the avatar is out of play for about 1.6 seconds.
            yield return StartCoroutine(avatar.Fade(false, FadeTime));
            yield return new WaitForSeconds(WaitTime);
            AudioClip doorclose = (AudioClip)Resources.Load("Door Close");
            AudioSource.PlayClipAtPoint(doorclose, this.transform.position);
            yield return StartCoroutine(avatar.Fade(true, FadeTime));
            avatar.HasControl = true;
            avatar.IsInvulnerable = false;
        }
    }
}
