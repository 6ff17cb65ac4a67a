/*
 * Throttles rapid clicking: each click that reaches this object adds heat, and heat drains over
 * time. Once heat passes a threshold, the object moves 1000 units along its negative local z for a
 * fixed time, and a substitute cursor sprite replaces the system cursor. Update both drains heat
 * and ends the block, moving the object forward again.
 */
using UnityEngine;

[AddComponentMenu("Hidden Object Scenes/HiddenObjectClickAbsorber")]
public class HiddenObjectClickAbsorber : MonoBehaviour
{
	public float m_heatPerClick = 0.5f;
	public float m_heatLossRate = 0.3f;
	public float m_blockHeat = 1f;
	public float m_blockLength = 4f;
	public ParticleEmitter emitter;
	public Sprite clickypantsCursor;
	protected float m_currentHeat;
	protected float m_startedBlocking = float.MinValue;
	protected bool m_blocking;
    
	/// <summary>
	/// With the defaults, quick clicks give heat 0.5, 1.0 and 1.5; only the third exceeds 1,
	/// because the test is strict, and it starts a four-second block. Clicks during a block add
	/// nothing.
	/// </summary>
	public void OnInputDown( Vector2 position )
	{
		if ( !m_blocking )
		{
			m_currentHeat += m_heatPerClick;
			if ( m_currentHeat > m_blockHeat )
			{
				m_blocking = true;
				m_startedBlocking = Time.time;
				transform.Translate( 0f, 0f, -1000 );
				MissEffect( position );
			}
		}
		else
		{
			// don't do the missed click sparky thing
		}
	}

	protected void MissEffect( Vector2 position )
	{
		Vector3 tweakedPos = (Vector3)position;
		tweakedPos.z = -1000;
		emitter.transform.position = tweakedPos;
		emitter.Emit();
	}

	protected void Update()
	{
		if ( m_blocking )
		{
			clickypantsCursor.renderer.enabled = true;
            Screen.showCursor = false;
			if ( Time.time > m_startedBlocking + m_blockLength )
			{
				m_currentHeat = 0f;
				m_blocking = false;
				transform.Translate( 0f, 0f, 1000 );
			}
		}
		else
		{
            Screen.showCursor = true;
            clickypantsCursor.renderer.enabled = false;
            m_currentHeat = Mathf.Max(m_currentHeat - (m_heatLossRate * Time.deltaTime), 0f);
		}
	}
};
