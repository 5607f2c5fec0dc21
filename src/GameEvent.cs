/// <summary>
/// Base of every event sent through EventManager; GetEventType returns the concrete event class.
/// </summary>
public interface GameEvent
{
    System.Type GetEventType();
}
