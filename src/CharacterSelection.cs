/*
 * Keeps a seed text field above a character in step with its DudeGraphics and regenerates the
 * texture whenever a new seed is typed in or drawn at random.
 */
using UnityEngine;

public class CharacterSelection : MonoBehaviour {

	private DudeGraphics graphics;
	
	private static System.Random rnd = new System.Random();
	
	private string textBoxValue;
	
	// Use this for initialization
	void Start () {
		graphics = GetComponent<DudeGraphics>();
		graphics.RegenerateTexture();
		textBoxValue = graphics.Seed.ToString();
	}
	
	void OnGUI ()
	{
		Vector3 chatStart = Camera.mainCamera.WorldToScreenPoint(transform.position - Vector3.up * 32);
		textBoxValue = GUI.TextField(new Rect(chatStart.x - 50, 10, 100, 20), textBoxValue);

		int value;
		// Text that is not a whole number, or that equals the current seed, changes nothing;
		// writing the seed back turns input such as 007 into 7.
		if (int.TryParse(textBoxValue, out value) && value != graphics.Seed)
		{
			graphics.Seed = value;
			graphics.RegenerateTexture();
			textBoxValue = graphics.Seed.ToString();
		}
	}
	
	public void Randomize()
	{
		graphics.Seed = rnd.Next();
		graphics.RegenerateTexture();
		textBoxValue = graphics.Seed.ToString();
	}

}
