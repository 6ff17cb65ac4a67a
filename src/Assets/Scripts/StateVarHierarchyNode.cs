using System.Collections.Generic;

public class StateVarHierarchyNode
{
	public string name;

	public string fullName;

	public List<StateVarHierarchyNode> children;

	/// <summary>
	/// Set only by Invalidate; nothing clears it.
	/// </summary>
	public bool invalid;

	public bool isRealVar;

	public StateVarHierarchyNode( string name, string fullName )
	{
		this.name = name;
		this.fullName = fullName;

		children = new List<StateVarHierarchyNode>();
	}

	/// <summary>
	/// Splits at the first underscore. Branch nodes are reused by name, and the last segment
	/// becomes a leaf. Under the root, "profile_hoSeed" gives branch "profile" with fullName
	/// "_profile", then leaf "hoSeed" with fullName "_profile_hoSeed".
	/// </summary>
	public void Add( string newKey )
	{
		int i = newKey.IndexOf( '_' );

		// if we found an underscore, we're likely not the end of this var's name
		if( i >= 0 )
		{
			// we need to place it under something
			string front = newKey.Substring( 0, i );
			string back = newKey.Substring( i + 1 );

			// find our next child to descend into
			StateVarHierarchyNode svhn = children.Find( ( StateVarHierarchyNode node) => { return node.name == front; } );
			if( svhn == null )
			{
				// we didn't find it, so we must create the child
				StateVarHierarchyNode newChild = new StateVarHierarchyNode( front, fullName + "_" + front );

				// add it to our list
				children.Add( newChild );

				// give it the task of addition in our stead
				newChild.Add( back );
			}
			else
			{
				svhn.Add( back );
			}
		}
		else // goal state; has no more subdivisions
		{
			// Leaves are not deduplicated: adding a key twice adds two leaves, and "a" alongside
			// "a_b" gives both a leaf and a branch named "a".
			StateVarHierarchyNode finalChild = new StateVarHierarchyNode( newKey, fullName + "_" + newKey );
			finalChild.isRealVar = true;
			children.Add( finalChild );
		}
	}

	public void Invalidate()
	{
		invalid = true;
	}
}
