/*
 * Help button shown only while a registered puzzle offers help; pressing it asks that puzzle for
 * help. Assigning RegisteredPuzzle refreshes the button at once if the instance exists. A hidden
 * button is moved 500 units right and blanked, and a shown one returns to its Awake position and
 * fades in.
 */
using UnityEngine;

public class PuzzleHelp : Button3D
{
	private static PuzzleHelp s_instance;
    private static Puzzle s_currentPuzzle;

    public static Puzzle RegisteredPuzzle
    {
        get { return s_currentPuzzle; }
        set
        {
            s_currentPuzzle = value;

            if (s_instance)
            {
                s_instance.UpdateDisplay();
            }
        }
    }
	
	public Sprite m_sprite;
	public SpriteUV m_spriteUV;
	
	private Vector3 m_originalPosition;
	
	private void OnButtonPressed()
	{
		if (RegisteredPuzzle != null)
		{
			RegisteredPuzzle.OnHelpRequest();
		}
	}
	
	private void UpdateDisplay()
	{
		// While inactive nothing changes. The look is refreshed on the next assignment or level
		// load.
		if (gameObject.active)
		{
			if (RegisteredPuzzle == null || !RegisteredPuzzle.HelpAvailable)
			{
				transform.position = m_originalPosition + Vector3.right * 500;
				m_sprite.SetSpriteUV(null);
			}
			else
			{
				transform.position = m_originalPosition;
				m_sprite.FadeToSpriteUV(m_spriteUV, 0.5f);
			}
		}
	}
	
	private void OnLevelWasLoaded()
	{
		UpdateDisplay();
	}
	
	private void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogWarning("Multiple instances of PuzzleHelp");
		}
		
		m_originalPosition = transform.position;
		
		UpdateDisplay();
	}
}
