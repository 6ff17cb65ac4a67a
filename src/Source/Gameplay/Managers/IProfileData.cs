/// <summary>
/// Profile data saved to and loaded from string lines under a file name.
/// </summary>
public interface IProfileData
{
  string FileName
  {
    get;
  }

  string[] SaveToStrings();

  void LoadFromStrings(string[] strings);
}
