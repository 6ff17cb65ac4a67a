/*
 * Spins the object about its local z axis at factor degrees per second.
 */
using UnityEngine;

public class FlatSpin : MonoBehaviour {
    public float factor = 1.0f;

    void Start () {
    
    }
    
    void Update () {
        transform.Rotate(new Vector3(0, 0, Time.deltaTime * factor));
    }
}
