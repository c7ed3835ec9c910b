/*
 * Draws the ability panel in each GUI pass: a background, cooldown bars fed by the static
 * Cooldowns and Scale arrays, then an overlay chosen by CharSelect.type, or a fixed overlay and a
 * single bar in civilized mode.
 */
using UnityEngine;

public class HUD : MonoBehaviour
{
    /// <summary>
    /// Static so other scripts can write into it; DrawCooldown reads each value as a 0 to 1 fill
    /// fraction, and all start full.
    /// </summary>
    public static float[] Cooldowns = new float[] { 1, 1, 1 };
    public static float[] Scale = new float[3];

    public Texture2D[] Textures;
    public Texture2D Background;
    public Texture2D CooldownTexture;

    private void OnGUI()
    {
        
        GUI.depth = -100;

        Vector2 Origin = new Vector2(-30, 10);

        GUI.DrawTexture(new Rect(Origin.x, Origin.y, 320, 196), Background);
        if (!DoomBringer.CivilizedMode)
        {
            DrawCooldown(Cooldowns[0], new Vector2(48, 41) + Origin, Scale[0]);
            DrawCooldown(Cooldowns[1], new Vector2(48, 91) + Origin, Scale[1]);
            GUI.DrawTexture(new Rect(Origin.x, Origin.y, 320, 196), Textures[(int)CharSelect.type]);
        }
        else
        {
            DrawCooldown(Cooldowns[2], new Vector2(48, 81) + Origin, Scale[0]);
            GUI.DrawTexture(new Rect(Origin.x, Origin.y, 320, 196), Textures[3]);
        }
    }

    private void DrawCooldown(float cooldown, Vector2 bottomLeftCorner, float scale)
    {
        // Example: cooldown 0.5 gives a 40 pixel bar rising from bottomLeftCorner.y, padded by
        // 40*scale on each side; the tex coords keep only the bottom half of the texture, so it is
        // cropped rather than squashed.
        float thickness = cooldown * 80;
        GUI.DrawTextureWithTexCoords(new Rect(bottomLeftCorner.x - 40 * scale, 
            bottomLeftCorner.y - thickness - 40 * scale, 80 + 80 * scale, thickness + 80 * scale), 
            CooldownTexture, new Rect(0, 0, 1, cooldown), true);
    }
}
