/*
 * Fades the alpha of this renderer's material colour from 1 to 0 over duration seconds, keeping
 * RGB, then destroys the GameObject.
 */
using UnityEngine;

public class FadeOutAndDie : MonoBehaviour {

    private float _startTime;
    private Color _startColor;

    public float duration = 3.0f;
    public string materialColourName = "_Color";

    void Start () {
        _startTime = Time.time;
        _startColor = renderer.material.GetColor(materialColourName);
    }

    void Update () {
        // InverseLerp clamps to 0..1. With duration 3, at 1.5 s the alpha is 0.5.
        float unscaledProgress = Mathf.InverseLerp(_startTime, _startTime + duration, Time.time);
        Color newColor = new Color(_startColor.r, _startColor.g, _startColor.b, 1.0f - unscaledProgress);
        renderer.material.SetColor(materialColourName, newColor);

        if (unscaledProgress >= 1.0f) {
          Destroy(gameObject);
          return;
        }
    }
}
