/*
 * Spins this object about its vertical axis every frame, independent of frame rate.
 */
using UnityEngine;

public class ActRotatorExample : MonoBehaviour {

    [Range(1,100)]
    public float speed = 5f;

    void Update() {
        transform.Rotate(0, speed * Time.deltaTime, 0);
    }
}   
