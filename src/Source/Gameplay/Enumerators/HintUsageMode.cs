/// <summary>
/// Result of IHintUser.OnHintRequest: FREE = 0, CONSUME = 1, FALLTHROUGH = 2.
/// </summary>
public enum HintUsageMode
{
  FREE,     // indicates that it had state on its own and didn't need to consume an external state (e.g. a dialogue balloon)
  CONSUME,  // indicates that it used state from a member variable (e.g. an item usage or interaction)
  FALLTHROUGH // indicates that the current state does not qualify as a hint (e.g. it's already complete)
}
