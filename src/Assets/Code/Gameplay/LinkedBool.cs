/*
 * Holds one per-state on/off flag, keyed by meta state id.
 */
using System;

[Serializable]
public class LinkedBool
{
	/// <summary>
	/// Sync methods match this id, so flags follow reordered states.
	/// </summary>
	public int msiID;
	public bool val;
}
