/*
 * Makes this player jump with JumpForce when a dash from the opposite side (inside versus outside)
 * lands close enough to it. It listens on the dash bus from Awake until OnDestroy. A same-side
 * dash, or one whose direction dot with this player's position is below RadiusAllowedInDot, is
 * ignored; dash height is not checked.
 */
using UnityEngine;

public class PlayerHighJump : MonoBehaviour
{
    public SphereMovement Movement;
    
    public float RadiusAllowedInDot = 0.9f;
    
    public float JumpForce;

    private void Awake()
    {
        EventBus<DashEventType, DashEventData>.AddListener(DashEventType.Dash, OnDashReceived);
    }

    private void OnDestroy()
    {
        EventBus<DashEventType, DashEventData>.RemoveListener(DashEventType.Dash, OnDashReceived);
    }
    
    public void OnDashReceived(DashEventData data)
    {
        if (data.Inside == Movement.Inside)
        {
            return;
        }

        var pos1 = SphereMovement.PositionToVector(Movement.Position);
        var pos2 = SphereMovement.PositionToVector(data.Position);
                    
        if (Vector3.Dot(pos1, pos2) < RadiusAllowedInDot)
        {
            return;
        }
        
        Movement.Jump(JumpForce);
    }
}
