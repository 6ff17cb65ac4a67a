/*
 * On each new first touch, captures the main camera into a 1024x768 render texture after the frame
 * ends, shows it on the GUITexture and fades it out.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Tests/Fadar")]
public class Fadar : MonoBehaviour {
  protected void Update() {
    if (Input.touchCount > 0) {
      if (Input.GetTouch (0).phase == TouchPhase.Began) {
        StartCoroutine(OnMouseDown());
      }
    }
  }

  protected IEnumerator OnMouseDown() {
    RenderTexture texture = new RenderTexture(1024, 768, 24);
    texture.isPowerOfTwo = false;
    texture.width = 1024;
    texture.height = 768;
    texture.Create();
    yield return new WaitForEndOfFrame();
    
    Camera.main.targetTexture = texture;
    Camera.main.Render();
    Camera.main.targetTexture = null;
    guiTexture.texture = texture;

    // Alpha starts at 0.5 and falls with elapsed time, reaching 0 after about one second, before
    // the texture is freed.
    for (float t = 1.0f; t > 0.0f; t -= Time.deltaTime) {
      Color oldColor = guiTexture.color;
      oldColor.a = t * 0.5f;
      guiTexture.color = oldColor;
      yield return 0;
    }

    Destroy(texture);
  }
}
