/// <summary>
/// Outcome of using an item: wrong state, wrong item, or accepted.
/// </summary>
public enum ItemUsage
{
  WrongState,
  WrongItem,
  Accepted
}
