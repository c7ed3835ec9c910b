/*
 * Draws a marker 64 pixels above this object's screen position on each GUI pass, chosen by
 * priority: the lynch texture when isLynched, else non-empty text in a speech box whose background
 * switches to myFriendTex when isFriended, else the happy icon when friended, else the like icon
 * when approving. Each icon branch also needs its texture to be set, and a missing lynch texture
 * falls through to the text case.
 */
using UnityEngine;

public class TextGUIScript : MonoBehaviour
{
	public string text;
	public Font myFont;
	public Texture2D myTex;
	public Texture2D myFriendTex;
	public Texture2D like;
	public Texture2D happy;
	public Texture2D lynch;
	public bool isFriended;
	public bool IsApproving;
	public bool isLynched;
	public float sayTime = 4.0f;
	
	void OnGUI() {
	
		if (isLynched && lynch != null)
		{
			GUI.depth = 1;//place the label above dudes	
			Vector3 screenpos = Camera.mainCamera.WorldToScreenPoint(transform.position);
			// Screen y grows upward but GUI y grows downward, so it is flipped; with pixelHeight
			// 600 and screen y 200 the point lands at GUI y 336.
			Vector3 pos = new Vector3(screenpos.x, Camera.mainCamera.pixelHeight - screenpos.y - 64.0f, 0.0f);
			Rect rect = new Rect(pos.x - lynch.width / 2, pos.y - lynch.height / 2, lynch.width, lynch.height );
			GUI.DrawTexture( rect, lynch );
		}
		else
		{
			if (!text.Equals(string.Empty))
			{
		      	GUI.depth = 10;//place the label above dudes	
		      	GUI.color = Color.white;
				
				GUIStyle labelStyle = new GUIStyle();
				labelStyle.font = myFont;
		        // The 24-pixel padding leaves 12 pixels on each side, matching the 12-pixel border
		        // below.
		        Vector2 boxSize = labelStyle.CalcSize(new GUIContent(text)) + new Vector2(24.0f, 24.0f);
				Vector3 screenPos = Camera.mainCamera.WorldToScreenPoint(transform.position);
				Vector3 pos = new Vector3(screenPos.x, Camera.mainCamera.pixelHeight - screenPos.y - 64.0f, 0.0f);
		        Rect rect = new Rect(pos.x - boxSize.x / 2.0f, pos.y - boxSize.y / 2.0f, boxSize.x, boxSize.y);
		        
		        GUIStyle style = new GUIStyle();
		        style.normal.background = (isFriended) ? myFriendTex : myTex;
		        // The border keeps the 12-pixel edges of the background texture unstretched when
		        // the box resizes.
		        style.border = new RectOffset( 12, 12, 12, 12 );
				style.alignment = TextAnchor.MiddleCenter;
				style.font = myFont;
				GUI.TextArea(rect, text, style);

			}
		     else if (isFriended && (happy != null))
      		{
      		    GUI.depth = 1;//place the label above dudes	
		      	Vector3 screenpos = Camera.mainCamera.WorldToScreenPoint(transform.position);
				Vector3 pos = new Vector3(screenpos.x, Camera.mainCamera.pixelHeight - screenpos.y - 64.0f, 0.0f);
		      	Rect rect = new Rect( pos.x - happy.width/2, pos.y - happy.height/2, happy.width, happy.height );
		        GUI.DrawTexture( rect, happy );
		     }
		     else if (IsApproving && (like != null))
		     {
		    	GUI.depth = 1;//place the label above dudes	
				
		      	Vector3 screenpos = Camera.mainCamera.WorldToScreenPoint(transform.position);
				Vector3 pos = new Vector3(screenpos.x, Camera.mainCamera.pixelHeight - screenpos.y - 64.0f, 0.0f);
		      	Rect rect = new Rect(pos.x - like.width/2, pos.y - like.height/2, like.width, like.height );
		      	GUI.DrawTexture( rect, like );
			 }
		}
	}
}
