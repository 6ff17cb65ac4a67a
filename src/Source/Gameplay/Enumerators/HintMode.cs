/// <summary>
/// SKIP = 0, CANTSKIP = 1, HINT = 2. Each trailing comment describes its own member.
/// </summary>
public enum HintMode
{
  SKIP,       // indicates that the current state should be skipped (e.g. cutscene)
  CANTSKIP,   // indicates that the current state can't be skipped (e.g. a tutorial message that must be displayed)
  HINT        // indicates that the state may need a hint (so you probably want to implement HintUsageMode)
}
