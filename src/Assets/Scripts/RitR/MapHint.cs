/*
 * Highlights this map marker when Book's current challenge location matches it. A location matches
 * when it starts with any prefix or equals any included name, and equals no excepted name. A
 * matching marker is shown, and its colour pulses between 0.1 and 0.4 white. Update re-runs the
 * check whenever Book.CurrentChallenge changes.
 */
using UnityEngine;
using System.Linq;

// Where to display the hint in the map screen.
public class MapHint : MonoBehaviour
{
    public string[] m_prefixes;
    public string[] m_including;
    public string[] m_except;
    protected bool m_animate;
    protected ChallengeNode m_currentChallenge;
    
    protected void OnEnable()
    {
        m_currentChallenge = Book.CurrentChallenge;
        
        if (m_currentChallenge == null)
        {
            renderer.enabled = false;
            m_animate = false;
            return;
        }
        
        string hintLoc = m_currentChallenge.Location;
        
        if ((m_prefixes.Any(s => hintLoc.StartsWith(s)) 
             ||
             (m_including.Any(s => hintLoc == s)))
            &&
            !(m_except.Any(s => hintLoc == s)))
        {
            renderer.enabled = true;
            GetComponent<Sprite>().SyncWithAtlas();
            m_animate = true;
            // Called here so the colour is set on the same frame. Update does not re-enter
            // OnEnable, because m_currentChallenge was just set to the current challenge.
            Update();
        }
        else
        {
            renderer.enabled = false;
            m_animate = false;
        }
    }
    
    protected void Update()
    {
        if (Book.CurrentChallenge != m_currentChallenge)
        {
            OnEnable();
        }
        
        if (m_animate)
        {
            // PingPong(Time.time, 1) rises from 0 to 1 and back over two seconds.
            renderer.material.color = Color.Lerp(Color.white * 0.1f, Color.white * 0.4f, Mathf.PingPong(Time.time, 1));
        }
    }
}
