/*
 * While SteamActive, each frame aims and plays the particle system, then hits every NPC- and
 * Player-tagged object within steamRange whose Avatar still has control. It takes that control
 * away, cancels the velocity, pushes the avatar away from the steam along x with an upward tilt,
 * and calls Kill. Avatars already without control are skipped, so each one is hit only once while
 * it stays without control.
 */
using UnityEngine;

public class Steam : MonoBehaviour 
{
	public bool SteamActive= false;
	public float steamRange = 60f;
	public bool roof = true;


	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{

			GameObject[] avatars = GameObject.FindGameObjectsWithTag("NPC");
			GameObject player = GameObject.FindGameObjectWithTag("Player");
		Debug.Log("avatars: " + avatars.Length);
			if(SteamActive)
			{
			ParticleSystem ss = GetComponent<ParticleSystem>();
			// roof chooses between two opposite pitch angles, plus or minus 90 degrees about x.
			if(roof)
			{
				transform.eulerAngles = new Vector3(90.0f,90.0f,0.0f);
			}
			else
			{
				transform.eulerAngles = new Vector3(-90.0f,90.0f,0.0f);
			}
			
			ss.Play();

			//find everybody close to it

				foreach (GameObject avatar in avatars)
				{
					// A distance exactly equal to steamRange counts as out of range.
					if (Vector3.Distance (avatar.transform.position, transform.position) >= steamRange) {
					} 
					else {

						if(avatar.GetComponent<Avatar>().HasControl == false)
						{
							
						}
						else
						{
							//add force from steam
							avatar.GetComponent<Avatar>().HasControl = false;
							// Cancelling the current velocity first makes the impulse alone set
							// the launch speed.
							avatar.rigidbody.AddForce(-avatar.rigidbody.velocity,ForceMode.VelocityChange);
							if(transform.position.x > avatar.transform.position.x)
							{
								// (-1, 0.5) normalised is about (-0.894, 0.447), a push roughly 27
								// degrees above horizontal, scaled by PushImpulse.
								avatar.rigidbody.AddForce((new Vector3(-1.0f,0.0f,0.0f)+new Vector3(0.0f,0.5f,0.0f)).normalized * avatar.GetComponent<Avatar>().PushImpulse,ForceMode.Impulse);
							}
							else
							{
								avatar.rigidbody.AddForce((new Vector3(1.0f,0.0f,0.0f)+new Vector3(0.0f,0.5f,0.0f)).normalized * avatar.GetComponent<Avatar>().PushImpulse,ForceMode.Impulse);
							}
							avatar.GetComponent<Avatar>().Kill();
						}
						
					}
				}
			
			//find player
			if (player != null) {
					// Same check and push as for NPCs; the strict < leaves the boundary out in the
					// same way.
					if (Vector3.Distance (player.transform.position, transform.position) < steamRange) {
						if(player.GetComponent<Avatar>().HasControl == false)
						{
							
						}
						else
						{					
							//add force from steam
							player.GetComponent<Avatar>().HasControl = false;
							player.rigidbody.AddForce(-player.rigidbody.velocity,ForceMode.VelocityChange);
							if(transform.position.x > player.transform.position.x)
							{
								player.rigidbody.AddForce((new Vector3(-1.0f,0.0f,0.0f)+new Vector3(0.0f,0.5f,0.0f)).normalized * player.GetComponent<Avatar>().PushImpulse,ForceMode.Impulse);
							}
							else
							{
								player.rigidbody.AddForce((new Vector3(1.0f,0.0f,0.0f)+new Vector3(0.0f,0.5f,0.0f)).normalized * player.GetComponent<Avatar>().PushImpulse,ForceMode.Impulse);
							}
							
							player.GetComponent<Avatar>().Kill ();
					}
				}
			}
		}
	}
}
