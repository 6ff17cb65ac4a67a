using System.Collections;
using UnityEngine;

/// <summary>
/// Says a couple of complaints for the player when tapped and hidden by Raycasts.
/// </summary>
public class BookLockTalker : MonoBehaviour
{
    private int m_talkCount;
    public SubtitledAudio[] m_subtitle;
    
    public void OnEnable()
    {
        // Re-enabling starts the complaints over from the first.
        m_talkCount = 0;
    }
    
    private void OnInputDown()
    {
        // Once every subtitle has played, further taps do nothing.
        if( m_talkCount < m_subtitle.Length )
        {
            StartCoroutine( ChitChat() );
        }
    }
    
    private IEnumerator ChitChat()
    {
        // The lockout is held for the subtitle's duration and released before the count advances.
        SkippableLockout.Add();
        Subtitles.PlaySubtitle(m_subtitle[ m_talkCount ]);
        yield return new WaitForSeconds(m_subtitle[m_talkCount].Duration());
        SkippableLockout.Subtract();
        m_talkCount++;
    }
}
