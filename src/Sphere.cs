/*
 * Singleton exposing the play sphere's inspector-set radius and its world position.
 */
using UnityEngine;

public class Sphere : Singleton<Sphere>
{
    [field: SerializeField] public float Radius { get; private set; }
    
    public Vector3 Position => transform.position;

}
