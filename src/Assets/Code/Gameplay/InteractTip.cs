using UnityEngine;

/// <summary>
/// This script encapsulates all interaction icon behavior. Add this to an object that
/// manifests one or more of the interactivity behaviors: It will automatically add the
/// appropriate Interaction icon and cause it to display.
/// </summary>
[AddComponentMenu("Game Building/Interact Tip")]
public class InteractTip : MonoBehaviour
{
	protected const float m_noInputTimeOut = 25.0f;
	protected const int m_frustrationInputs = 3;
	protected const float m_frustrationTimeOut = 3.0f;
	protected const float m_frustrationUpTime = 5.0f;
	
	public InteractionType m_interactionType;

	/// <summary>
	/// Whether the interaction icon is currently shown.
	/// </summary>
	protected bool m_active;
	protected GameObject m_icon;

	protected void Update ()
	{
		// Suppression wins over hover, so the icon hides even while the pointer is on this object.
		if(IsSuppressed())
		{
			Deactivate();
			return;
		}
		
		if(m_active == false
			&& HybridInput.LastHovered == gameObject)
		{
			Activate();
		}
		else if(m_active == true
			&& HybridInput.LastHovered != gameObject)
		{
			Deactivate();
		}
	}

	protected void Activate()
	{
		if(m_active == false)
		{
			// It might be necessary to make one.
			if(m_icon == null)
			{
				// The icon is spawned once and reused. Its position is set only here, so later
				// moves of this object do not carry it along.
				m_icon = InteractTipManager.SpawnIcon(m_interactionType);
				
				Sprite sprite = GetComponent<Sprite>();
				MeshCollider col = GetComponent<MeshCollider>();
				
				float targetZ;
				// Depth snaps to bands: above -1000 it becomes -950, down to -2000 it becomes
				// -1950, and beyond that it is 5 less than the object. For example, z = -1200
				// gives -1950.
				if(transform.position.z > -1000.0f)
				{
					targetZ = -950.0f;
				}
				else if(transform.position.z > -2000.0f)
				{
					targetZ = -1950.0f;
				}
				else
				{
					targetZ = transform.position.z - 5.0f;
				}
				
				// The anchor is the first point of the first collision polygon. It is used only
				// when a MeshCollider is also present.
				if(sprite != null
					&& col != null
					&& sprite.m_collisionPolygons != null
					&& sprite.m_collisionPolygons.Length > 0)
				{
					// Position the icon at the sprite's first collision point in world space.
					Vector2 anchor = sprite.m_collisionPolygons[0].points[0];
					Vector3 worldAnchor = transform.TransformPoint(
						new Vector3(anchor.x, anchor.y, 0.0f));
					m_icon.transform.position = new Vector3(
							worldAnchor.x,
							worldAnchor.y,
							targetZ);
				}
				else
				{
					m_icon.transform.position = new Vector3(
						transform.position.x,
						transform.position.y,
						targetZ);
				}
			}

			m_icon.GetComponentInChildren<InteractIcon>().Show();
			m_active = true;
		}
	}

	protected void Deactivate()
	{
		if(m_active == true)
		{
			m_icon.GetComponentInChildren<InteractIcon>().Hide();
			m_active = false;
		}
	}

	/// <summary>
	/// The conditions that determine when to hide these interact icons.
	/// </summary>
	protected bool IsSuppressed()
	{
		// Sitting on the ignore layer also suppresses the icon, so states that MoveToNode or
		// ClickLauncher disable show no icon.
		return InventoryDisplay.CurrentlySelectedItem != null
			|| SkippableLockout.Active()
			|| SystemGUI.IsOpen
			|| Book.Open
			|| gameObject.layer == Layer.GetIgnore(gameObject);
	}
}
