using HedgehogTeam.EasyTouch;
using UnityEngine;
using BehaviorDesigner.Runtime;
using Prime31;
using UnityEngine.UI;
using UnityEngine.Events;
using P31RestKit.MiniJSON;
using P31RestKit;
using P31RestKitOpenWebBrowser;
using StuckPixel;
using I2.Loc;

/// <summary>
/// Forces a world rotation of identity every frame, so this object stays upright whatever its
/// parent does.
/// </summary>
public class LockRotation : MonoBehaviour {

    void Update() {
        transform.rotation = Quaternion.Euler(Vector3.zero);
    }
}
