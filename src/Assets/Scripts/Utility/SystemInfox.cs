/// <summary>
/// Facts about the graphics system.
/// </summary>
public static class SystemInfox
{
	/// <summary>
	/// True when rendering through Direct3D, whose pixel centres sit half a pixel off
	/// (Zoomup shifts by half a pixel to match). The game does not render through Direct3D here.
	/// </summary>
	public static bool IsD3D
	{
		get { return false; }
	}
}
