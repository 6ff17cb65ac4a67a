/*
 * A developer cheat panel. Typing C, H, E, A, T in order while cheats are off sets a static flag,
 * and after that the number keys run shortcuts and the backquote key toggles an on-screen panel.
 * Update handles key detection and the keep-hint-full option every frame. OnGUI draws the main
 * button column plus the one sub-window chosen by m_guiState: a state-variable editor, a
 * saved-state loader, a scene teleporter or a challenge-graph browser. The editor and loader draw
 * from cached lists that are rebuilt only when their window opens or a dump is saved or deleted.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Pairs a state variable name with its type, so the editor knows which StateManager getter and
/// which widget to use for it.
/// </summary>
public struct TypedStateVar
{
	public StateVarType type;
	public string varName;
	
	public TypedStateVar(string varName, StateVarType type)
	{
		this.varName = varName;
		this.type = type;
	}
}

public class Cheats : MonoBehaviour
{	
	/// <summary>
	/// Static, so the unlock is shared by every instance; nothing in this class sets it back to
	/// false.
	/// </summary>
	public static bool m_cheatsEnabled = false;
	
	/// <summary>
	/// Selects the single sub-window drawn beside the main panel; NONE draws none.
	/// </summary>
	protected enum CheatGUIState
	{
		NONE,
		STATE_EDITOR,
		STATE_LOADER,
		TELEPORTER,
		DAGMASTER,
	}
	
	protected string m_varFilter = string.Empty;
	protected string m_dumpName  = string.Empty;
	protected bool m_autoTeleport = true;
	protected string m_nodeName = string.Empty;
	protected string m_dagName = string.Empty;
	protected string m_dagLoc  = string.Empty;
	protected string m_dagVar  = string.Empty;
	
	protected Vector2 m_stateViewerScrollPos;
	protected Vector2 m_stateLoaderScrollPos;
	protected Vector2 m_dagMasterScrollPos;

	protected List<TypedStateVar> m_stateVarList;
	protected string[] m_stateDumps;
	
	/// <summary>
	/// Progress through the unlock sequence: 0 means nothing matched, and 1 to 4 count the letters
	/// C, H, E, A matched so far.
	/// </summary>
	protected int m_cheatCodeState = 0;
	protected bool m_alwaysFullHints = false;
	protected CheatGUIState m_guiState = CheatGUIState.NONE;
	public static bool m_showCheatPanel = false;

	protected void Awake()
	{
	}

	protected void Update()
	{
		//Check for Cheat Code
		if (!Cheats.m_cheatsEnabled)
		{
			// Each letter advances only from its own state, so the keys must come in order: C then
			// H gives state 2. The reset branch is reached only when no earlier branch matched, so
			// any wrong key partway through returns to 0, while a correct letter never resets.
			if (Input.GetKeyDown(KeyCode.C) && m_cheatCodeState == 0)
			{
				m_cheatCodeState = 1;
			}
			else if (Input.GetKeyDown(KeyCode.H) && m_cheatCodeState == 1)
			{
				m_cheatCodeState = 2;
			}
			else if (Input.GetKeyDown(KeyCode.E) && m_cheatCodeState == 2)
			{
				m_cheatCodeState = 3;
			}
			else if (Input.GetKeyDown(KeyCode.A) && m_cheatCodeState == 3)
			{
				m_cheatCodeState = 4;
			}
			else if (Input.GetKeyDown(KeyCode.T) && m_cheatCodeState == 4)
			{
				Debug.Log("Cheats Enabled. Your score will not be saved.");
				Cheats.m_cheatsEnabled = true;
			}
			else if (Input.anyKeyDown && m_cheatCodeState > 0)
			{
				m_cheatCodeState = 0;
			}
		}
		// Key 1 runs both scene shortcuts; each shortcut checks its own scene type, so only the
		// one matching the current scene acts.
		if (Cheats.m_cheatsEnabled && Input.GetKeyDown(KeyCode.Alpha1))
		{
			GetAllHiddenObjects();
			PlaceAllDetails();
		}
		if (Cheats.m_cheatsEnabled && Input.GetKeyDown(KeyCode.Alpha2))
		{
			RefillHint();
		}
		if (Cheats.m_cheatsEnabled && Input.GetKeyDown(KeyCode.BackQuote))
		{
			if(m_showCheatPanel)
			{
				HideCheatPanel();
			}
			else
			{
				ShowCheatPanel();
			}
		}
		// Runs every frame while toggled, so the meter is pinned at full and the active puzzle's
		// Cheat is called again each frame.
		if(m_alwaysFullHints)
		{
			HintStatus.Fullness = 1.0f;
			if(Puzzle.m_activePuzzle != null)
			{
				Puzzle.m_activePuzzle.Cheat();
			}
		}
	}
	
	/// <summary>
	/// Show and hide must stay paired so SkippableLockout's Add and Subtract balance; Update
	/// chooses between them from m_showCheatPanel, so only one runs per keypress.
	/// </summary>
	protected void ShowCheatPanel()
	{
		m_showCheatPanel = true;
		SkippableLockout.Add();
	}
	
	protected void HideCheatPanel()
	{
		m_showCheatPanel = false;
		SkippableLockout.Subtract();
	}
	
	protected void OnGUI()
	{	
		if(m_showCheatPanel)
		{
			// The main panel is a 240 by 240 column anchored to the top-right corner.
			GUILayout.BeginArea(new Rect(Screen.width - 240, 0, 240, 240));
			GUILayout.BeginVertical(GUI.skin.box);
			
			if(GUILayout.Button("Get all hidden objects", GUILayout.Height(24)))
			{
				GetAllHiddenObjects();
			}
			
			if(GUILayout.Button ("Refill hint meter", GUILayout.Height(24)))
			{
				RefillHint();
			}
			
			m_alwaysFullHints = GUILayout.Toggle(m_alwaysFullHints, "Keep hint meter full", GUILayout.Height(24));
			
			// Each window button toggles: clicking the open window's button closes it, and
			// clicking another switches to it. Opening the editor or loader rebuilds its list at
			// that moment, so later changes are not seen until the window is reopened.
			if(GUILayout.Button ("State Editor", GUILayout.Height(24)))
			{
				if(m_guiState == CheatGUIState.STATE_EDITOR)
				{
					m_guiState = CheatGUIState.NONE;
				}
				else
				{
					m_guiState = CheatGUIState.STATE_EDITOR;
					RefreshStateVarList();
				}
			}
			
			if(GUILayout.Button ("State Loader", GUILayout.Height(24)))
			{
				if(m_guiState == CheatGUIState.STATE_LOADER)
				{
					m_guiState = CheatGUIState.NONE;
				}
				else
				{
					m_guiState = CheatGUIState.STATE_LOADER;
					RefreshStateLoader();
				}
			}
			
			if(GUILayout.Button ("Teleporter", GUILayout.Height(24)))
			{
				if(m_guiState == CheatGUIState.TELEPORTER)
				{
					m_guiState = CheatGUIState.NONE;
				}
				else
				{
					m_guiState = CheatGUIState.TELEPORTER;
				}
			}
			
			if(GUILayout.Button ("DAGMaster", GUILayout.Height(24)))
			{
				if(m_guiState == CheatGUIState.DAGMASTER)
				{
					m_guiState = CheatGUIState.NONE;
				}
				else
				{
					m_guiState = CheatGUIState.DAGMASTER;
				}
			}
			
			if(GUILayout.Button ("Reload Translations"))
			{
				LocalText.RequestReload();
			}
			
			if(GUILayout.Button ("Close Panel", GUILayout.Height(24)))
			{
				HideCheatPanel();
			}
			
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
		
		// Sub-windows are drawn only while the panel is shown, in the top-left corner.
		if(m_showCheatPanel && m_guiState == CheatGUIState.STATE_EDITOR)
		{
			GUILayout.BeginArea (new Rect(0, 0, 400, 600));
			GUILayout.BeginVertical(GUI.skin.box);
				m_stateViewerScrollPos = GUILayout.BeginScrollView(m_stateViewerScrollPos);
				if(!StateManager.Loaded)
				{
					GUILayout.Label("State Manager Not Loaded");
				}
				else
				{
					GUILayout.BeginHorizontal();
					GUILayout.Label ("Filter:");
					m_varFilter = GUILayout.TextField(m_varFilter, GUILayout.MinWidth(200));
					GUILayout.FlexibleSpace ();
					GUILayout.EndHorizontal();
					
					// Counts entries hidden by the filter, which is a case-insensitive substring
					// match; an empty filter matches every name.
					int filteredEntries = 0;
					
					foreach(TypedStateVar tsv in m_stateVarList)
					{
						if(!tsv.varName.ToLower().Contains(m_varFilter.ToLower()))
						{
							filteredEntries++;
							continue;
						}
						
						GUILayout.BeginHorizontal();
						GUILayout.Label(tsv.varName);
						GUILayout.FlexibleSpace ();
						switch(tsv.type)
						{
						// Each widget compares against the stored value and calls Set only on a
						// change, so merely drawing writes nothing.
						case StateVarType.Bool:
							bool oldVar = StateManager.GetBool(tsv.varName);
							bool newVar = GUILayout.Toggle(oldVar, string.Empty);
							if(newVar != oldVar)
							{
								StateManager.Set(tsv.varName, newVar);
							}
							break;
						case StateVarType.Int:
							int oldIVar = StateManager.GetInt(tsv.varName);
							string s = GUILayout.TextField(oldIVar.ToString(), GUILayout.MinWidth(100));
							int newIVar = oldIVar;
							// Text that fails to parse, such as an empty box or a lone "-", is not
							// written, and because the field is redrawn from the stored value each
							// frame, that edit disappears.
							if(int.TryParse(s, out newIVar))
							{
								if(newIVar != oldIVar)
								{
									StateManager.Set(tsv.varName, newIVar);
								}
							}
							break;
						case StateVarType.String:
							string oldSVar = StateManager.GetString(tsv.varName);
							string newSVar = GUILayout.TextField(oldSVar, GUILayout.MinWidth(100));
							if(oldSVar != newSVar)
							{
								StateManager.Set(tsv.varName, newSVar);
							}
							break;
						}
						GUILayout.EndHorizontal();
					}
					
					if(filteredEntries > 0)
					{
						GUILayout.Label(filteredEntries + " filtered variables");
					}
				}
				GUILayout.EndScrollView();
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
		
		if(m_showCheatPanel && m_guiState == CheatGUIState.STATE_LOADER)
		{
			GUILayout.BeginArea (new Rect(0, 0, 400, 300));
			GUILayout.BeginVertical(GUI.skin.box);
				
				m_stateLoaderScrollPos = GUILayout.BeginScrollView(m_stateLoaderScrollPos);
				foreach(string s in m_stateDumps)
				{
					GUILayout.BeginHorizontal();
					
					FileInfo fi = new FileInfo(s);
					
					if(GUILayout.Button(fi.Name))
					{
						// The dump's lines replace the current state. With auto-teleport on, the
						// scene named in profile_currentLocation is then loaded.
						StateManager.LoadStateArray(File.ReadAllLines(s));
						Debug.Log("Loaded State Array: " + fi.Name);
						
						if(m_autoTeleport)
						{
							Application.LoadLevel(StateManager.GetString("profile_currentLocation"));
						}
					}
					
					if(GUILayout.Button("Del", GUILayout.Width(36)))
					{
						Debug.Log("Deleting State Array: " + fi.Name);
						// The refresh reassigns m_stateDumps, but this foreach keeps the array it
						// started with, so the rest of this frame still lists the old entries.
						File.Delete(s);
						RefreshStateLoader();
					}
					
					GUILayout.EndHorizontal();
				}
				GUILayout.EndScrollView();
				
				GUILayout.BeginHorizontal();
				m_dumpName = GUILayout.TextField(m_dumpName);
				if(GUILayout.Button("Save"))
				{
					try
					{
						// The dump is written as Paths.GameAppDataPath + name + ".dmp", one line
						// per state entry; for example, "boss" gives a file named boss.dmp in that
						// folder. The text box is then overwritten with SAVED, or with FAILED on
						// any exception, so a name must be retyped before saving again.
						File.WriteAllLines(Paths.GameAppDataPath + m_dumpName + ".dmp", StateManager.GetStateArray());
						m_dumpName = "SAVED";
						RefreshStateLoader();
					}
					catch
					{
						m_dumpName = "FAILED";
					}
				}
				GUILayout.EndHorizontal();
				
				m_autoTeleport = GUILayout.Toggle(m_autoTeleport, "Auto-Teleport on Load");
				
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
		
		if(m_showCheatPanel && m_guiState == CheatGUIState.TELEPORTER)
		{
			GUILayout.BeginArea(new Rect (0, 0, 300, 100));
			GUILayout.BeginVertical(GUI.skin.box);
			
			m_nodeName = GUILayout.TextField(m_nodeName);
			if(GUILayout.Button ("Load Node"))
			{
				// Loads the scene named in the text box exactly as typed.
				Application.LoadLevel (m_nodeName);
			}			
			
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
		
		if(m_showCheatPanel && m_guiState == CheatGUIState.DAGMASTER)
		{
			GUILayout.BeginArea (new Rect(0, 0, 400, 600));
			GUILayout.BeginVertical(GUI.skin.box);
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Name Filter");
			m_dagName = GUILayout.TextField(m_dagName);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Variable Filter");
			m_dagVar = GUILayout.TextField(m_dagVar);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();	
			GUILayout.Label("Location Filter");
			m_dagLoc = GUILayout.TextField(m_dagLoc);
			if(GUILayout.Button("HERE"))
			{
				m_dagLoc = Application.loadedLevelName;
			}
			GUILayout.EndHorizontal();
			
			// Walks the challenge graph breadth-first from ChallengeGraph.Root on every OnGUI
			// call, drawing one button per node that passes the filters. visitedNodes keeps a node
			// reachable by several paths from being listed twice.
			int filteredEntries = 0;
			List<ChallengeNode> queue = new List<ChallengeNode>();
			List<ChallengeNode> visitedNodes = new List<ChallengeNode>();
			
			queue.Add(ChallengeGraph.Root);
			
			m_dagMasterScrollPos = GUILayout.BeginScrollView(m_dagMasterScrollPos);
			
			while(queue.Count > 0)
			{
				ChallengeNode tempNode = queue[0];
				queue.RemoveAt(0);
				
				if(visitedNodes.Contains(tempNode))
				{
					//Already visited, no need to visit twice
					continue;
				}
				
				visitedNodes.Add (tempNode);
				queue.AddRange(tempNode.Children);
				
				// Green means complete and yellow means prerequisites are done. Any other node is
				// drawn white, because the colour is reset to white after each node.
				if(tempNode.Complete)
				{
					GUI.color = Color.green;
				}
				else if(tempNode.PrerequisitesComplete())
				{
					GUI.color = new Color(1.0f, 1.0f, 0.0f);
				}
				
				bool filtered = false;
				
				// Name and location filters are case-insensitive substring tests. A node without a
				// Location is hidden only when the location filter is longer than one character.
				// The variable filter hides nodes whose Vars contain no match, and empty filters
				// pass everything.
				if (!tempNode.Name.ToLower().Contains(m_dagName.ToLower()))
				{
					filtered = true;
				}
				else if(tempNode.Location == null && m_dagLoc.Length > 1)
				{
					filtered = true;
				}
				else if(tempNode.Location != null && !tempNode.Location.ToLower().Contains(m_dagLoc.ToLower()))
				{
					filtered = true;
				}
				else if(m_dagVar.Length > 0 && !tempNode.Vars.Exists(delegate(string s){return s.ToLower().Contains(m_dagVar.ToLower());}))
				{
					filtered = true;
				}
				
				if(filtered)
				{
					filteredEntries++;
				}
				else if(GUILayout.Button(tempNode.Name) && !tempNode.Complete)
				{
					if(tempNode.PrerequisitesComplete())
					{
						tempNode.ForceComplete();
					}
					else
					{
						foreach(ChallengeNode node in tempNode.Prerequisites)
						{
							node.ForceComplete();
						}
					}
				}
				
				GUI.color = Color.white;
			}
			
			GUILayout.EndScrollView();
			
			if(filteredEntries > 0)
			{
				GUILayout.Label(filteredEntries + " filtered challenges");
			}
			
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
	}
	
	/// <summary>
	/// Rebuilds the list from StateManager's bool, int and string key sets, one entry per key
	/// tagged with its type, sorted by name. The list stays empty if the manager is not loaded, and
	/// a key present in two sets appears twice.
	/// </summary>
	protected void RefreshStateVarList()
	{
		m_stateVarList = new List<TypedStateVar>();
		
		if(!StateManager.Loaded)
		{	
			return;
		}
		
		foreach(string s in StateManager.GetBoolKeys())
		{
			m_stateVarList.Add(new TypedStateVar(s, StateVarType.Bool));
		}
		
		foreach(string s in StateManager.GetIntKeys())
		{
			m_stateVarList.Add(new TypedStateVar(s, StateVarType.Int));
		}
		
		foreach(string s in StateManager.GetStringKeys())
		{
			m_stateVarList.Add(new TypedStateVar(s, StateVarType.String));
		}
		
		m_stateVarList.Sort(
			delegate(TypedStateVar x, TypedStateVar y)
			{
				return x.varName.CompareTo(y.varName);
			}
		);
	}
	
	/// <summary>
	/// Lists every .dmp file in Paths.GameAppDataPath; the loader's load and delete buttons act on
	/// these paths.
	/// </summary>
	protected void RefreshStateLoader()
	{
		m_stateDumps = Directory.GetFiles(Paths.GameAppDataPath, "*.dmp");
	}

	/// <summary>
	/// The log line is written even when the current scene is not a hidden-object scene and nothing
	/// is collected.
	/// </summary>
	protected void GetAllHiddenObjects()
	{
		Debug.Log("Cheated: Getting all hidden objects");
		if(HiddenObjectScene.InHiddenObjectScene())
		{
			HiddenObjectScene.GetAllObjects();
		}
	}
	
	protected void PlaceAllDetails()
	{
		Debug.Log("Cheated: Placing all details");
		if(DetailPlacementScene.InDetailPlacementScene())
		{
			DetailPlacementScene.PlaceAllDetails();
		}
	}

	protected void RefillHint()
	{
		Debug.Log("Cheated: Refilling Hint Meter");
		HintStatus.Fullness = 1.0f;
		if(Puzzle.m_activePuzzle != null)
		{
			Puzzle.m_activePuzzle.Cheat();
		}
	}
}
