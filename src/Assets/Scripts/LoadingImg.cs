/*
 * Spins the object about Z by -270 degrees per second of game time.
 */
using UnityEngine;

public class LoadingImg : MonoBehaviour {

    void Update()
    {
        transform.localRotation = Quaternion.Euler(0, 0, -270 * Time.time);
    }
}
