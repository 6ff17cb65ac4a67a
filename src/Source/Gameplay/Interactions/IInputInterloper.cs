/// <summary>
/// Hooks for up, down and drag input, each taking a position and the hit object.
/// </summary>
public interface IInputInterloper
{
  // returns false if the event passes through to the next level
  bool InputUp(UnityEngine.Vector2 inputPosition, UnityEngine.GameObject hitObject);

  bool InputDown(UnityEngine.Vector2 inputPosition, UnityEngine.GameObject hitObject);

  bool InputDrag(UnityEngine.Vector2 inputPosition, UnityEngine.GameObject hitObject);
}
