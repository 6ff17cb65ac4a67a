using UnityEngine;

/// <summary>
/// The image of the inventory item being carried: it follows the input position.
/// </summary>
[RequireComponent(typeof(Sprite))]
public class CursorFollower : MonoBehaviour
{
	public void SetSpriteUV(SpriteUV uv)
	{
		GetComponent<Sprite>().SetSpriteUV(uv);
	}
	
	/// <summary>
	/// Moves to the world point under the input, keeping the depth.
	/// </summary>
	public void UpdatePosition()
	{
		Camera cam = Camera.main;
		if (cam == null)
		{
			return;
		}
		
		Vector3 position = transform.position;
		Vector3 screen = Input.mousePosition;
		screen.z = position.z - cam.transform.position.z;
		Vector3 world = cam.ScreenToWorldPoint(screen);
		transform.position = new Vector3(world.x, world.y, position.z);
		GetComponent<Sprite>().AlignToScreen();
	}
	
	protected void Update()
	{
		UpdatePosition();
	}
}
