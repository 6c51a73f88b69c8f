/*
 * Zeroes this object's world rotation every frame, cancelling any parent rotation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using I2.Loc;

public class LockRotation : MonoBehaviour {

    void Update() {
        transform.rotation = Quaternion.Euler(Vector3.zero);
    }
}
