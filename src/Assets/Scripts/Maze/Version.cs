/// <summary>
/// What build this is; VersionDisplay shows it on the options screen.
/// </summary>
public static class Version
{
	/// <summary>
	/// These are static fields, not const, so they can be assigned at run time.
	/// </summary>
	public static string ProductName = "Empress of the Deep 2: Song of the Blue Whale";

	// the source revision the build was made from
	public static int Revision = 0;

	public static string Branch = "trunk";
}
