/// <summary>
/// Single-method contract that exposes ProfileReset to its implementers.
/// </summary>
public interface IProfileDependent
{
  void ProfileReset();
}
