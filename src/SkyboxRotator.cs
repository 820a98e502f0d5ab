/*
 * Advances a material's _Rotation by Speed per second and subtracts 360 once it passes 360, so the
 * value stays small.
 */
using UnityEngine;

public class SkyboxRotator : MonoBehaviour
{
    public float Speed;
    public Material Material;

    private float _rotation;

    private void Update()
    {
        _rotation += Time.deltaTime * Speed;
        if (_rotation > 360)
        {
            _rotation -= 360;
        }
        
        Material.SetFloat("_Rotation", _rotation);
    }
}
