/// <summary>
/// MetaState indices that scripts test for. A MetaState's first state is its default, which holds
/// until the conditions of a later state are met; the states after it are entered in order.
/// </summary>
public static class MetaStateIndex
{
	// the default state: none of the conditions met yet
	public const int None = 0;

	// the first state entered through its conditions
	public const int Start = 1;
}
