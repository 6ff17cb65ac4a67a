using UnityEngine;

/// <summary>
/// A single AppearanceInfo - how to look when MetaStateInfo X is selected?
/// </summary>
[System.Serializable]
public class AppearanceInfo
{
	/// <summary>
	/// A MetaState state id, not an index. SyncToMetaState matches entries by it.
	/// </summary>
	public int msiID;
	public SpriteUV newSprite;
	public ParticleAppearance particleState;
	public bool visible = true;
}
