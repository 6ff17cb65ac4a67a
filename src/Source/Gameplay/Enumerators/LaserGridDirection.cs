/// <summary>
/// Four compass directions, given explicit values 0 to 3.
/// </summary>
public enum LaserGridDirection
{
  North = 0,
  South = 1,
  East = 2,
  West = 3
}
