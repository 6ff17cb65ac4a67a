using System;
using UnityEngine;

/// <summary>
/// MetaStateInfo: A way to encapsulate a dependent set of
/// objects.
/// </summary>
[Serializable]
public class MetaStateInfo
{
	/// <summary>
	/// My unique identifying int, this child's connection
	/// to the other children of its MetaState's object.
	/// </summary>
	public int id;
	
	/// <summary>
	/// The variable dependency list. ALL must be satisfied
	/// for this meta state to be selected.
	/// </summary>
	public StateBool[] bools;
	
	/// <summary>
	/// I defy you to handle this case as armoniously as its
	/// brother.
	/// </summary>
	public StateInt[] ints;
	
	/// <summary>
	/// A human-readable name for this state, to help in debugging.
	/// </summary>
	public string name = String.Empty;
	
	/// <summary>
	/// Creates an empty info set, but propagates the shorthand
	/// default values for making life easier later.
	/// </summary>
	public MetaStateInfo()
	{
		// The arrays start empty rather than null, so MetaState can iterate them directly and an
		// empty set counts as satisfied.
		name = String.Empty;
		bools = new StateBool[0];
		ints = new StateInt[0];
	}
};
