using UnityEngine;

public class BookTutorialButton : MonoBehaviour
{
    /// <summary>
    /// Not the best way to do this, but the tutorial gameobject is inactive most of the
    /// time, so we have to link to it manually.
    /// </summary>
    public BookTutorial m_tutorial;
    
    public void OnInputUp( Vector2 position )
    {
        // Each release moves the tutorial one step.
        m_tutorial.Advance();
    }
}
