/// <summary>
/// Bit flags combinable with OR: None is 0, Badge 1, Sound 2, Alert 4.
/// </summary>
public enum RemoteNotificationType
{
	None		= 0,
	Badge		= (1 << 0),
	Sound		= (1 << 1),
	Alert		= (1 << 2)
}
