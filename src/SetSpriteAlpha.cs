/*
 * Sets a sprite's alpha and keeps its RGB; input is clamped to 0..1, so 1.4 becomes 1.
 */
using UnityEngine;

public class SetSpriteAlpha : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public void SetAlpha(float value)
    {
        value = Mathf.Clamp01(value);
        var color = spriteRenderer.color;
        color.a = value;
        spriteRenderer.color = color;
    }
}
