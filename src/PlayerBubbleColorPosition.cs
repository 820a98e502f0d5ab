using UnityEngine;

public class PlayerBubbleColorPosition : MonoBehaviour
{
    public SphereMovement spheremovement;
    public Material material;
    public string property;

    // Update is called once per frame
    void Update()
    {
        // Feeds the angular position into the shader every frame so the bubble colour follows the
        // player.
        material.SetFloat(property, spheremovement.Position);
    }
}
