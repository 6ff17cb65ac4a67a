/*
 * Wobbles the object around its starting rotation with cosine swings: maxTilt on x, half that at
 * double rate on y, and a fifth on z.
 */
using UnityEngine;

public class Bob : MonoBehaviour {

    Vector3 initialAngles;
    public float maxTilt = 20;

    void Start () {
        initialAngles = transform.localEulerAngles;
    }
    
    void Update () {
        float t = Time.time;
        transform.localEulerAngles = initialAngles + new Vector3(Mathf.Cos(t) * maxTilt, Mathf.Cos(t*2) * maxTilt / 2, Mathf.Cos(t) * maxTilt / 5);
    }
}
