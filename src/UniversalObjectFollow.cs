/*
 * Copies the followed transform's position to this object each frame; with none set, the object
 * stays put.
 */
using UnityEngine;

public class UniversalObjectFollow : MonoBehaviour
{
    [SerializeField] private Transform _followedObject;

    public void SetFollowedObject(Transform followedObject)
    {
        _followedObject = followedObject;
    }

    private void Update()
    {
        if (_followedObject != null)
        {
            transform.position = _followedObject.position;
        }
    }
}
