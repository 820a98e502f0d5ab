/*
 * Moves this object to the midpoint of the two players, clamped to at most MaxShiftFromCenter from
 * the world origin. For example, a midpoint of (6,0,0) with a limit of 4 gives (4,0,0).
 */
using UnityEngine;

public class CameraTarget : MonoBehaviour
{
    public Transform Player1;
    public Transform Player2;
    
    public float MaxShiftFromCenter;

    private void Update()
    {
        var middle = (Player1.position + Player2.position) * 0.5f;

        var magnitude = Mathf.Min(middle.magnitude, MaxShiftFromCenter);
        transform.position = middle.normalized * magnitude;
    }
}
