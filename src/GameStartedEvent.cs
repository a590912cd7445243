/// <summary>
/// Carries the newly spawned hero to NpcManager when a round starts.
/// </summary>
public class GameStartedEvent
{
    public Hero heroInstance;
}
