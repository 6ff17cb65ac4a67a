using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Put this overall manager in the scene that has hidden object puzzles
/// </summary>
[AddComponentMenu("Hidden Object Scenes/HiddenObjectScene")]
public class HiddenObjectScene : MonoBehaviour, IHintUser
{	
	protected const float FlyAwayTime = 2f;
	
	/// <summary>
	/// How fast strikeout animation plays (in seconds)
	/// </summary>
	protected const float StrikeoutTime = 0.5f;
	
	protected static HiddenObjectScene m_instance;

	protected static string m_objectFoundString;
	
	/// <summary>
	/// All the possible labels in the game
	/// </summary>
	public HiddenObjectLabel[] m_labels;
	
	/// <summary>
	/// Strikeouts that correspond with labels
	/// </summary>
	public Sprite[] m_objectStrikeouts;
	
	/// <summary>
	/// Objects that must be in the scene
	/// </summary>
	public HiddenObject[] m_requiredObjects;
	
	/// <summary>
	/// Objects that might be in the scene
	/// </summary>
	public HiddenObject[] m_optionalObjects;
	
	/// <summary>
	/// Prefab for sparkle animation when you ask for a hint
	/// </summary>
	public GameObject m_hintPrefab;
	
	public Animation m_hidingAnimation;
	
	public AudioClip[] m_hoFindingSounds;
	
	/// <summary>
	/// Set of actions to perform when you get all the items
	/// </summary>
	public ActionQueue m_actionQueue;

	/// <summary>
	/// Actually chosen objects for this uniquely-seeded playthrough
	/// </summary>
	protected HiddenObject[] m_chosenObjects;
	
	/// <summary>
	/// How many chosen objects we've found
	/// </summary>
	protected int m_objectsFound;
	
	/// <summary>
	/// How many objects we've managed to click
	/// </summary>
	protected int m_objectsClicked;

	public static bool InHiddenObjectScene()	
	{
		// Uses UnityEngine.Object's bool conversion, which is false for null or destroyed
		// instances.
		return m_instance;
	}
	
	/// <summary>
	/// Shows a hint to the player (in the form of a well timed sparkle)
	/// </summary>
	public static void GiveHOHint()
	{
		if (m_instance == null) 
		{
			Debug.LogError("GiveHOHint() called, but there is no HiddenObjectScene present and registered");
			return;
		}
		
		for (int i = 0; i < m_instance.m_chosenObjects.Length; i++)
		{
			// ChosenIndex >= 0 marks a chosen object not yet found. SetFound and unchosen objects
			// use -1, so the hint goes to the first unfound object in shuffled order.
			if (m_instance.m_chosenObjects[i].ChosenIndex >= 0) 
			{
				HiddenObject unfoundObject = m_instance.m_chosenObjects[i];
				
				// Determine hint position
				Sprite objectSprite = unfoundObject.GetComponent<Sprite>();
				MeshCollider objectCollider = unfoundObject.GetComponent<MeshCollider>();

				if (objectSprite != null && objectCollider != null && objectSprite.m_collisionPolygons != null && objectSprite.m_collisionPolygons.Length > 0)
				{
					// First point of the first collision polygon, in the object's local space.
					Vector2 localHintPosition = objectSprite.m_collisionPolygons[0].points[0];
					Vector3 globalHintPosition = unfoundObject.transform.TransformPoint(new Vector3(localHintPosition.x, localHintPosition.y, 0));
					// Same z of -1000 that found objects are moved to when they zip forward.
					Object.Instantiate(m_instance.m_hintPrefab, new Vector3(globalHintPosition.x, globalHintPosition.y, -1000f), Quaternion.identity);							
				}
				else
				{
					Vector3 globalHintPosition = unfoundObject.transform.position;
					globalHintPosition.z = -1000f;
					Object.Instantiate(m_instance.m_hintPrefab, globalHintPosition, Quaternion.identity);																
				}
				
				return;
			}
		}
	}
	
	/// <summary>
	/// Instructs HiddenObjectScene to simulate clicking one of the objects in the scene
	/// </summary>
	public static void GetObject(HiddenObject ho)
	{
		if (m_instance == null) 
		{
			Debug.LogError("GetObject() called, but there is no HiddenObjectScene present and registered");
			return;
		}
		m_instance.StartCoroutine(m_instance._GetObject(ho));
	}
	
	public static void GetAllObjects()
	{
		if (m_instance == null) 
		{
			Debug.LogError("GetAllObjects() called, but there is no HiddenObjectScene present and registered");
			return;
		}		
		m_instance._GetAllObjects();
	}
	
	public HintMode GetHintMode() {
		return HintMode.HINT;	
	}

	public HintUsageMode OnHintRequest() {
		GiveHOHint();
		return HintUsageMode.CONSUME;
	}

	protected void Start()
	{
		// Registered in Start, not Awake, so static calls made earlier log an error instead of
		// acting.
		m_instance = this;
		HintStatus.RegisteredHintUser = this;

		// Found flags are keyed by location plus index into m_chosenObjects. The indices stay
		// stable only because both shuffles use the saved seed.
		m_objectFoundString = StateManager.GetString("profile_currentLocation") + "_FoundObject_";
		InventoryDisplay.TurnOff();

		// Hide all strikeout sprites
		foreach (Sprite strikeout in m_objectStrikeouts) { strikeout.renderer.enabled = false; }
		
		// Make an object hash that will be used to prevent multiple labels of the same type
		HashSet<string> objectHash = new HashSet<string>();
		
		// Reset first so values left over from a previous run can't mark objects as chosen.
		foreach (HiddenObject rho in m_requiredObjects) { rho.ChosenIndex = -1; }
		foreach (HiddenObject oho in m_optionalObjects) { oho.ChosenIndex = -1; }
		
		// Make orchestrated list by starting with all the required objects, and randomly adding (without repeating labels) more until we have as many as we have labels
		List<HiddenObject> chosenObjectsList = new List<HiddenObject>();
		
		// Required objects are always chosen, even if there are more of them than labels.
		foreach (HiddenObject ro in m_requiredObjects) { ro.ChosenIndex = chosenObjectsList.Count; chosenObjectsList.Add(ro); objectHash.Add(ro.PrettyName); }
		
		// Shuffle based on the seed
		int seed = StateManager.GetInt("profile_hoSeed");
		// Same seed, same shuffle: reloading a profile reproduces the same selection and order.
		System.Random random = new System.Random(seed);
		
		for (int i = m_optionalObjects.Length; i > 1; i--)
		{
			// Shuffle
			int randomIndex = random.Next() % i;
			
			HiddenObject switchObject = m_optionalObjects[i - 1];
			m_optionalObjects[i - 1] = m_optionalObjects[randomIndex];
			m_optionalObjects[randomIndex] = switchObject;
		}
		
		// Stops once the distinct names reach the label count. Objects sharing a name are all
		// added. With 3 labels, required A and shuffled optionals A, B, B, C, D, the chosen list
		// is A, A, B, B, C.
		for (int i = 0; i < m_optionalObjects.Length && objectHash.Count < m_labels.Length; i++)
		{
			m_optionalObjects[i].ChosenIndex = chosenObjectsList.Count; chosenObjectsList.Add(m_optionalObjects[i]); objectHash.Add(m_optionalObjects[i].PrettyName);
		}
		
		m_chosenObjects = chosenObjectsList.ToArray();
		
		// Shuffle chosen list
		random = new System.Random(seed);
		
		for (int i = m_chosenObjects.Length; i > 1; i--)
		{
			// Shuffle
			int randomIndex = random.Next() % i;
			
			HiddenObject switchObject = m_chosenObjects[i - 1];
			m_chosenObjects[i - 1] = m_chosenObjects[randomIndex];
			m_chosenObjects[randomIndex] = switchObject;
		}
		
		int unusedLabelIndex = 0;
		
		// Distribute labels
		for (int i = 0; i < m_chosenObjects.Length; i++)
		{
			// Find a label with the corresponding name, first
			int index = System.Array.FindIndex(m_labels, label => label.Name == m_chosenObjects[i].PrettyName);
			
			// We will assume that the label is redundant, get next spare one
			if (index < 0)
			{
				index = unusedLabelIndex;
				unusedLabelIndex++;
			}
			
			// Set up the label
			m_labels[index].Add(m_chosenObjects[i].PrettyName);
		}
		
		// Administer the coup de grace
		for (int i = 0; i < m_optionalObjects.Length; i++)
		{
			// Unchosen objects whose name is on a label are destroyed, so no extra copy can be
			// found. Others lose only their collider and stay as scenery.
			if (System.Array.IndexOf(m_chosenObjects, m_optionalObjects[i]) < 0)
			{
				if (objectHash.Contains(m_optionalObjects[i].PrettyName)) { Destroy(m_optionalObjects[i].gameObject); }
				else { Destroy(m_optionalObjects[i].collider); }
			}
		}
		
		// Set the previously found, already found
		for (int i = 0; i < m_chosenObjects.Length; i++)
		{
			// Objects found in an earlier session are restored instantly, without the click
			// animation.
			if (StateManager.GetBool(m_objectFoundString + i))
			{
				SetFound(m_chosenObjects[i]);			
				m_chosenObjects[i].gameObject.active = false;
				m_objectsClicked++;
				m_objectsFound++;
			}
		}
		
		// Update name of all labels 
		for (int i = 0; i < m_labels.Length; i++)
		{
			m_labels[i].UpdateName();
		}
		
		// Make sure we're done
		StartCoroutine(TryFinishScene());
	}

	protected void OnDisable()
	{
		// Clearing the static registration makes later static calls log an error rather than act
		// on a disabled scene.
		Screen.showCursor = true;
		m_instance = null;
		HintStatus.RegisteredHintUser = null;
		InventoryDisplay.TurnOn();
	}
	
	protected IEnumerator _GetObject(HiddenObject ho)
	{
		// Count object clicked
		m_objectsClicked++;
		
		// If this is the last object
		bool lastObject = (m_objectsClicked == m_chosenObjects.Length);
		
		if (lastObject)
		{
			// No hints during the final animation, and the lockout is held until the last
			// animation ends.
			HintStatus.RegisteredHintUser = null;
			SkippableLockout.Add();
		}
		
		AudioManager.PlaySFX(m_hoFindingSounds);

		// Discontinue any further usage of clicking this item
		ho.gameObject.layer = Layer.GetIgnore(ho.gameObject);
		
		// Zip forward
		Vector3 position = ho.transform.localPosition;
		// Side is read before the move and sets the spin: left side turns +200 degrees, right side
		// -200 degrees.
		bool leftSide = position.x < 0;
		
		position.z = -1000f;
		ho.transform.localPosition = position;
		
		ho.animation.Play();
		
		// Wait until the animation finishes
		yield return new WaitForSeconds(ho.animation.clip.length);
		
		if (lastObject) { SkippableLockout.Subtract(); }
		
		SetFound(ho);
		m_objectsFound++;
		// Runs after every find; only the call where all chosen objects are found does anything.
		StartCoroutine(TryFinishScene());
		
		// Fly away
		float startTime = Time.time;		
		Vector3 startPosition = ho.transform.localPosition;
		
		while (Time.time < startTime + FlyAwayTime)
		{
			float t = Mathfx.Cerp01(0f, 1f, (Time.time - startTime) / FlyAwayTime);
			
			// Eased over 2 seconds toward (0, -800, -1000).
			ho.transform.localPosition = Vector3.Lerp(startPosition, new Vector3(0f, -800f, -1000f), t);			
			ho.transform.localEulerAngles = Vector3.Lerp(Vector3.zero, Vector3.forward * (leftSide ? 200f : -200f), t);
			
			yield return 1;
		}
		
		ho.gameObject.active = false;
	}
	
	protected IEnumerator TryFinishScene()
	{
		if (m_objectsFound == m_chosenObjects.Length)
		{
			// The lockout is held through the fanfare and the start of the follow-up actions.
			SkippableLockout.Add();
			
			m_hidingAnimation.Play();
			yield return CompletionFanfare.Go();

			InventoryDisplay.TurnOn();
			
			// Check to see if we have item parades installed first
			if (ItemParade.ItemParadeExists) { ItemParade.StartItemParade(); }
			
			// We don't throw this away. We need it more
			if (m_actionQueue)
			{
				if (!ItemParade.ItemParadeExists)
				{
					// Marked critical only when no item parade is running.
					m_actionQueue.MakeCritical();
				}

				m_actionQueue.StartActionQueue();
			}
			
			SkippableLockout.Subtract();
		}
	}

	protected void SetFound(HiddenObject ho)
	{
		ho.ChosenIndex = -1;
		int labelIndex = System.Array.FindIndex(m_labels, l => l.Name == ho.PrettyName);
		
		// m_objectStrikeouts is indexed in parallel with m_labels.
		HiddenObjectLabel label = m_labels[labelIndex];
		label.Remove();
		
		// If the object's name has changed, then the strikeout should be played.
		if (label.UpdateName())
		{
			m_objectStrikeouts[labelIndex].renderer.enabled = true;
			StartCoroutine(AnimateStrikeout(m_objectStrikeouts[labelIndex]));
		}
		
		// The index into m_chosenObjects gives the same key that Start reads back.
		int hoIndex = System.Array.IndexOf(m_chosenObjects, ho);
		
		// Set flag on the stateManager	
		StateManager.Set(m_objectFoundString + hoIndex, true);
		// Saved immediately so a find survives quitting mid-scene.
		ProfileManager.CurrentProfile.Save();
	}
	
	protected void _GetAllObjects()
	{
		for (int i = 0; i < m_chosenObjects.Length; i++)
		{
			if (m_chosenObjects[i].gameObject.active && m_chosenObjects[i].gameObject.layer != Layer.GetIgnore(m_chosenObjects[i].gameObject))
			{
				StartCoroutine(_GetObject(m_chosenObjects[i]));
			}
		}
	}

	protected IEnumerator AnimateStrikeout(Sprite strikeout)
	{
		float endTime = Time.time + StrikeoutTime;
		
		while (Time.time < endTime)
		{
			// t runs from 1 down to 0 over 0.5 seconds; at the halfway point it is 0.5.
			float t = (endTime - Time.time) / StrikeoutTime;
			
			strikeout.m_rightBorder = t;
			
			strikeout.SyncWithAtlas();
			
			yield return 1;
		}
		
		// The loop can end before t reaches 0, so the final value is set explicitly.
		strikeout.m_rightBorder = 0;	
		strikeout.SyncWithAtlas();
	}
}
