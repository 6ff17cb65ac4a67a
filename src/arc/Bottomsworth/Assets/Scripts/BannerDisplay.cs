/*
 * Shows one of four timed banners (level up, ready, go, time's up). It puts a texture on this
 * object's renderer and a matching texture on the additive companion object, then plays the paired
 * clip on the animation root. Each public method starts the shared Banner coroutine and returns
 * its Coroutine, so a caller can yield on it and wait until the banner is hidden again.
 */
using UnityEngine;
using System.Collections;

public class BannerDisplay : MonoBehaviour
{
  public Texture levelUpTexture;
  public Texture readyTexture;
  public Texture goTexture;
  public Texture timesUpTexture;

  public Texture levelUpAddTexture;
  public Texture readyAddTexture;
  public Texture goAddTexture;
  public Texture timesUpAddTexture;

  public AnimationClip levelUpAnim;
  public AnimationClip readyAnim;
  public AnimationClip goAnim;
  public AnimationClip timesUpAnim;
  
  public Animation m_animationRoot;
  public GameObject m_additiveVersion;

  public Coroutine Ready() {
    return StartCoroutine(Banner(readyTexture, readyAddTexture, readyAnim));
  }
  
  public Coroutine Go() {
    return StartCoroutine(Banner(goTexture, goAddTexture, goAnim));
  }
  
  public Coroutine LevelUp() {
    return StartCoroutine(Banner(levelUpTexture, levelUpAddTexture, levelUpAnim));
  }
  
  public Coroutine TimesUp() {
    return StartCoroutine(Banner(timesUpTexture, timesUpAddTexture, timesUpAnim));
  }
  
  protected IEnumerator Banner (Texture tex, Texture addTex, AnimationClip clip) {
    renderer.enabled = true;
    renderer.material.mainTexture = tex;
    m_additiveVersion.renderer.material.mainTexture = addTex;
    
    m_animationRoot.clip = clip;
    m_animationRoot.Play();
    
    // The wait is read from the clip just assigned, so the banner stays up exactly as long as its
    // animation. Only this object's renderer is hidden afterwards.
    yield return new WaitForSeconds(m_animationRoot.clip.length);
    renderer.enabled = false;
  }
}
