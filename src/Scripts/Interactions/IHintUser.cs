/// <summary>
/// Pairs a hint-mode query with a handler reporting how a hint request was used.
/// </summary>
public interface IHintUser
{
  HintMode GetHintMode();

  HintUsageMode OnHintRequest();
}
