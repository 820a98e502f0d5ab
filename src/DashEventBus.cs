/// <summary>
/// Concrete event bus keyed by DashEventType that carries DashEventData; it adds no members of its
/// own.
/// </summary>
public class DashEventBus : EventBus<DashEventType, DashEventData>
{
		
}
