/// <summary>
/// Chooses whether an integer value is incremented or set outright.
/// </summary>
public enum SetIntMode
{
    Increment,
    Set
}
