/*
 * Handles dash events from the bus that are high enough and land near this sphere's Position. It
 * raises one event when the dash is on the same side (inside or outside) and another when it is on
 * the opposite side. Registering in Awake and removing in OnDestroy stops a destroyed object from
 * receiving dashes.
 */
using UnityEngine;
using UnityEngine.Events;

public class DashEventBusListener : MonoBehaviour
{
    public SphereMovement Movement;
    
    public float RadiusAllowedInDot = 0.9f;
    
    public float MinDashHeight;

    public UnityEvent OnDashReceived;
    public UnityEvent OnSameSideDashReceived;

    private void Awake()
    {
        EventBus<DashEventType, DashEventData>.AddListener(DashEventType.Dash, OnDash);
    }

    private void OnDestroy()
    {
        EventBus<DashEventType, DashEventData>.RemoveListener(DashEventType.Dash, OnDash);
    }

    public void OnDash(DashEventData data)
    {
        // Dashes below MinDashHeight are dropped; a height equal to it passes.
        if (MinDashHeight > data.Height)
        {
            return;
        }
        
        var pos1 = SphereMovement.PositionToVector(Movement.Position);
        var pos2 = SphereMovement.PositionToVector(data.Position);
            
        // Both positions are compared as directions; a dot below RadiusAllowedInDot means the dash
        // is too far around the sphere to count.
        if (Vector3.Dot(pos1, pos2) < RadiusAllowedInDot)
        {
            return;
        }

        if (data.Inside == Movement.Inside)
        {
            OnSameSideDashReceived?.Invoke();
            return;
        }
        
        OnDashReceived?.Invoke();
    }
}
