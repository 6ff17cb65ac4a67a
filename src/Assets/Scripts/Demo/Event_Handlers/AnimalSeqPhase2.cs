using System.Collections;
using UnityEngine;

/// <summary>
/// Second phase of the animal game sequence.  Plays a subtitle, then the reward object's animation.
/// </summary>
public class AnimalSeqPhase2 : MonoBehaviour
{
    public SubtitledAudio m_whiteOutSubtitle;

    public Animation m_3DRewardObject;


    public void Fire()
    {
        StartCoroutine( FireCoroutine() );
    }

    protected IEnumerator FireCoroutine()
    {
        Subtitles.PlaySubtitle( m_whiteOutSubtitle );
        // Waits the subtitle's full duration so the reward animation starts only after the
        // subtitle has finished.
        yield return new WaitForSeconds( m_whiteOutSubtitle.Duration() );
        m_3DRewardObject.Play();
    }
}
