/*
 * The first mouse click fades the Sprite to targetSprite over 3 seconds; the next click destroys
 * the Sprite component.
 */
using UnityEngine;

[AddComponentMenu("Tests/Crossfade")]
public class CrossfadeTest : MonoBehaviour
{
  public SpriteUV targetSprite;
  protected bool destroying = false;

  protected void Update() {
    if (Input.GetMouseButtonDown(0)) {
      if (destroying) {
        Destroy(GetComponent<Sprite>());
      }
      else {
        GetComponent<Sprite>().FadeToSpriteUV(targetSprite, 3.0f);
        destroying = true;
      }
    }
  }
}
