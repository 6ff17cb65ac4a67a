/// <summary>
/// Type tag for a state variable: bool, int, string, or unknown.
/// </summary>
public enum StateVarType
{
    Bool,
    Int,
    String,
    Unknown
}
