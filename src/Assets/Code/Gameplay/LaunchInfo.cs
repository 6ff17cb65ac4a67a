using System;

/// <summary>
/// Links a meta state info id to the action queue launched in that state.
/// </summary>
[Serializable]
public class LaunchInfo
{
	/// <summary>
	/// msiID matches a MetaStateInfo.id, not an array position. A null actionQueue means nothing
	/// launches in that state.
	/// </summary>
	public int msiID;
	public ActionQueue actionQueue;
}
