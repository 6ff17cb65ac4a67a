/*
 * Swaps the mouth sprite of one greenman between open, closed and happy. CloseMouth picks the
 * happy mouth once the saved "Rock_DoorLock_CurrentLevel" is past m_level, so the saved level must
 * be raised before CloseMouth is called.
 */
using UnityEngine;

public class Greenman : MonoBehaviour
{
	public SpriteUV m_closedMouth;

	public SpriteUV m_openMouth;

	public SpriteUV m_happyMouth;

	public int m_level;

	public Transform m_mouth;

	public Vector3 MouthPosition()
	{
		return m_mouth.position;
	}

	public Coroutine OpenMouth()
	{
		return GetComponent<Sprite>().FadeToSpriteUV(m_openMouth, 0.3f);
	}

	public Coroutine CloseMouth()
	{
		GetComponent<Sprite>().SetSpriteUV(m_openMouth);
		if (IsHappy())
		{
			return GetComponent<Sprite>().FadeToSpriteUV(m_happyMouth, 0.3f);
		}
		return GetComponent<Sprite>().FadeToSpriteUV(m_closedMouth, 0.3f);
	}

	protected bool IsHappy()
	{
		return StateManager.GetInt("Rock_DoorLock_CurrentLevel") > m_level;
	}
}
