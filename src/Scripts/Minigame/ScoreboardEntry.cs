/// <summary>
/// Name and score pair, stored by ZemFinale as one tab-separated line.
/// </summary>
public struct ScoreboardEntry
{
  public string name;
  public int score;
}
