/*
 * Serializable text keys and timing for the rate prompt; the dialog localises every string, and
 * requestInterval is added to the session count when the player picks remind later.
 */
using System;
using UnityEngine;

[Serializable]
public class RateMeSettings {
    // Settings for the Rate me popup
    [SerializeField]
    public string title = "RATE_OUR_GAME";
    [SerializeField]
    public string message = "RATE_QUESTION";
    [SerializeField]
    public string buttonOk = "OK";
    [SerializeField]
    public string buttonLater = "NOT_NOW";
    [SerializeField]
    public string buttonNo = "NEVER";
    [SerializeField]
    public int requestInterval = 40;
    [SerializeField]
    public string androidRateUrl = "market://details?id=com.torlavan.sling";
}
