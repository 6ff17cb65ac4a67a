using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Challenge Graph: This is a two-part structure.
/// It holds data about which zoomups depend on completing
/// which other ones, and it holds data about which challenges
/// are active at each location at what time.
/// </summary>
public class ChallengeGraph
{
	/// <summary>
	/// The first challenge to present to a user who hasn't
	/// started or hasn't completed any.
	/// </summary>
	private static ChallengeNode m_rootNode;

	/// <summary>
	/// Nodes indexed by the name of the challenge zoomup they belong to.
	/// </summary>
	private static Dictionary<string, ChallengeNode> m_nodesByName;
	
	/// <summary>
	/// Nodes indexed by the location key they belong to.
	/// </summary>
	private static Dictionary<string, List<ChallengeNode>> m_nodesByLocation;
	
	/// <summary>
	/// Exposes the first node.
	/// </summary>
	public static ChallengeNode Root
	{
		get
		{
			return m_rootNode;
		}
	}

	/// <summary>
	/// Builds the challenge graph from a text asset, to make the data structure
	/// versionable.
	/// </summary>
	/// <param name="dagText">
	/// A TextAsset pointing to a text file in the DAG format, imported into Unity.
	/// </param>
	public static void Initialize(TextAsset dagText)
	{
		// Every call rebuilds the graph from scratch. Nodes from an earlier file are dropped, not
		// merged.
		m_rootNode = null;
		m_nodesByName = new Dictionary<string, ChallengeNode>();
		m_nodesByLocation = new Dictionary<string, List<ChallengeNode>>();
		
		// Parse the incoming file into lines. Not so easy because PC vs. Mac differ on
		// line ending character.
		string[] lineSeparators = new string[3]{"\r\n", "\r", "\n"};
		// "\r\n" is listed first so a Windows line break is taken as one separator. Any empty
		// entries that still arise fall into the "" case and are skipped.
		string[] lines = dagText.text.Split(lineSeparators, StringSplitOptions.None);
		
		ChallengeNode parsing = null;
		for(int i = 0; i < lines.Length; i++)
		{
			string line = lines[i];
			
			// Split on tabs.
			string[] fields = line.Split(new char[] {'\t'});
			if(fields.Length >= 1)
			{
				// Keywords are matched exactly, so a different case or leading spaces send the
				// line to the default error.
				switch(fields[0])
				{
					case "begin":
						// A "begin" inside an open block is reported and skipped. The open block
						// keeps receiving the lines that follow.
						if(parsing == null)
						{
							if(fields.Length > 1)
							{
								parsing = new ChallengeNode(fields[1]);
								// A repeated name replaces the earlier entry in the name index.
								// The earlier node stays in any location lists it has already
								// joined.
								m_nodesByName[parsing.Name] = parsing;
								
								// The first block in the file becomes the root, whatever its
								// prerequisites are.
								if(ChallengeGraph.m_rootNode == null)
								{
									ChallengeGraph.m_rootNode = parsing;
								}
							}
							else
							{
								NotEnoughFieldsError(i);
							}
						}
						else
						{
							MalformedFileError(fields[0], i, "Previous block not ended");
						}
						break;
					case "end":
						if(parsing != null)
						{
							if(parsing.Location == null)
							{
								// A node without a location still exists by name and can be a
								// prerequisite, but GetChallengeForLocation never returns it.
								Debug.LogWarning("No location specified for challenge " + parsing.Name);
							}
							parsing = null;
						}
						else
						{
							MalformedFileError(fields[0], i, "Block not yet begun");
						}
						break;
					case "r": // Prerequisites
						if(parsing != null)
						{
							if(fields.Length > 1)
							{
								// A prerequisite must be declared earlier in the file. Forward
								// references are rejected.
								if(m_nodesByName.ContainsKey(fields[1]))
								{
									parsing.AddPrerequisite(m_nodesByName[fields[1]]);
								}
								else
								{
									MalformedFileError(line, i, "That challenge node not yet declared");
								}
							}
							else
							{
								NotEnoughFieldsError(i);
							}
						}
						else
						{
							MalformedFileError(fields[0], i, "Not between 'begin' and 'end' tags");
						}
						break;
					case "c": // Completion triggers
						if(parsing != null)
						{
							// Two fields make a boolean completer. Three make an integer completer
							// whose third field must parse as Int32, e.g. "c<TAB>name<TAB>2" gives
							// StateInt(name, 2).
							if(fields.Length == 2)
							{
								parsing.AddCompleter(new StateBool(fields[1]));
							}
							else if(fields.Length == 3)
							{
								int value;
								if(!Int32.TryParse(fields[2], out value))
								{
									MalformedFileError(line, i, "Could not parse 3rd field as an integer value");
								}
								else
								{
									parsing.AddCompleter(new StateInt(fields[1], value));
								}
							}
							else
							{
								NotEnoughFieldsError(i);
							}
						}
						else
						{
							MalformedFileError(fields[0], i, "Not between 'begin' and 'end' tags");
						}
						break;
					case "h": // Loc key
						if(parsing != null)
						{
							if(fields.Length > 1)
							{
								parsing.HintKey = fields[1];
							}
							else
							{
								NotEnoughFieldsError(i);
							}
						}
						else
						{
							MalformedFileError(fields[0], i, "Not between 'begin' and 'end' tags");
						}
						break;
					case "l": // Location key
						if(parsing != null)
						{
							if(fields.Length > 1)
							{
								// Each "l" line overwrites Location but also appends the node to
								// that location's list, so the node stays reachable from every
								// location listed.
								parsing.Location = fields[1];
								if(!m_nodesByLocation.ContainsKey(fields[1]))
								{
									m_nodesByLocation[fields[1]] = new List<ChallengeNode>();
								}
								// Lists keep file order, and that order decides priority in
								// GetChallengeForLocation.
								m_nodesByLocation[fields[1]].Add(parsing);
							}
							else
							{
								NotEnoughFieldsError(i);
							}
						}
						else
						{
							MalformedFileError(fields[0], i, "Not between 'begin' and 'end' tags");
						}
						break;
					// "i" lines are ignored entirely, including any further fields.
					case "i": // It could be a comment, useful for skipping headers
						break;
					case "":
						// It could be an accidental blank line.
						break;
					default:
						MalformedFileError(fields[0], i, "Did not know how to handle symbol");
						break;
				}
			}
		}
	}

	/// <summary>
	/// Queries the challenge graph for the appropriate node
	/// to show to a user at the given location, if any weren't
	/// completed, passed over to some other challenge, etc.
	/// </summary>
	/// <param name="location">
	/// A <see cref="System.String"/>, the key for the location.
	/// </param>
	public static ChallengeNode GetChallenge(string location)
	{
		ChallengeNode res = GetChallengeForLocation(location);
		if(res == null)
		{
			// When nothing at this location can be completed, this falls back to whatever the root
			// node offers next.
			return m_rootNode.GetForwardsChallenge();
		}
		else
		{
			return res;
		}
	}
	
	/// <summary>
	/// Queries the challenge graph for the appropriate node
	/// to show to a user at the given location, if any weren't
	/// completed, passed over to some other challenge, etc.
	/// </summary>
	/// <param name="location">
	/// A <see cref="System.String"/>, the key for the location.
	/// </param>
	public static ChallengeNode GetChallengeForLocation(string location)
	{
		// By default, prerequisites must be complete.
		return GetChallengeForLocation(location, true);
	}
	
	/// <summary>
	/// Queries the challenge graph for the appropriate node
	/// to show to a user at the given location, if any weren't
	/// completed, passed over to some other challenge, etc.
	/// </summary>
	/// <param name="location">
	/// A <see cref="System.String"/>, the key for the location.
	/// </param>
	public static ChallengeNode GetChallengeForLocation(string location, bool requireCompletable)
	{
		// location must not be null, because Dictionary lookups throw on a null key.
		if(!m_nodesByLocation.ContainsKey(location))
		{
			Debug.Log("No challenges exist at all for " + location);
			return null;
		}
		// Returns the first node in file order that is incomplete and, when required, has its
		// prerequisites complete. Returns null if none qualifies.
		foreach(ChallengeNode node in m_nodesByLocation[location])
		{
			if(!node.Complete)
			{
				if(!requireCompletable || node.PrerequisitesComplete())
				{
					return node;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Convenience method for debug menu.
	/// </summary>
	/// <returns>
	/// All ChallengeNodes at the location, both
	/// completable or not, complete or not.
	/// </returns>
	/// <param name='location'>
	/// Location.
	/// </param>
	public static List<ChallengeNode> GetAllChallengesForLocation(string location)
	{
		if(!m_nodesByLocation.ContainsKey(location))
		{
			return new List<ChallengeNode>();
		}
		// Returns a copy, so callers may change the list without altering the index.
		return new List<ChallengeNode>(m_nodesByLocation[location]);
	}
	
	//--------------------------Private Helper Functions-----------------------------
	
	/// <summary>
	/// Conveniently formats error messages for when the file was short,
	/// because 'begin' failed to be followed by 'end' or some such.
	/// </summary>
	/// <param name="arrayIndex">
	/// A <see cref="System.Int32"/>, the index in the text file, not the line number.
	/// </param>
	private static void NotEnoughFieldsError(int arrayIndex)
	{
		Debug.LogError("Challenge Graph: Not enough fields on line " + (arrayIndex + 1) +
			". Remember: Tab separation required!");
	}
	
	/// <summary>
	/// Conveniently formats error messages for when the file didn't follow
	/// the DAG file format.
	/// </summary>
	/// <param name="type">
	/// A <see cref="System.String"/>: Keyword given in DAG file format.
	/// </param>
	/// <param name="arrayIndex">
	/// A <see cref="System.Int32"/>, the index in the text file, not the line number.
	/// </param>
	/// <param name="explanation">
	/// A <see cref="System.String"/>: Text explaining what went wrong.
	/// </param>
	private static void MalformedFileError(string type, int arrayIndex, string explanation)
	{
		Debug.LogError("Challenge Graph: Cannot '" + type + "' on line " + (arrayIndex + 1) +
			": " + explanation);
	}
}
