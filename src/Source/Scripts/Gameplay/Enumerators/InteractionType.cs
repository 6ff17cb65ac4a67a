/// <summary>
/// Seven interaction kinds: four moves, inspect, pick up, and ZemItem.
/// </summary>
public enum InteractionType
{
    MoveUp,
    MoveDown,
    MoveLeft,
    MoveRight,
    Inspect,
    PickUp,
    ZemItem
}
