using UnityEngine;
using HedgehogTeam.EasyTouch;
using UnityEngine.Events;
using UnityEngine.UI;
using Kongregate;
using BehaviorDesigner.Runtime;
using MadLevelManager;
using JeffTween;
using DG.Tweening;
using I2.Loc;
using I2.Loc.SimpleJSON;
using P31RestKit.MiniJSON;
using P31RestKit;

/// <summary>
/// Bootstrap object: creates the Game prefab once, then removes itself.
/// </summary>
public class Main : MonoBehaviour {
    public Game m_game;

    void Awake() {
        if ( Game.Instance == null ) {
            // Skipped when a Game already exists, so reloading a scene holding Main never makes a
            // second one.
            Instantiate(m_game);
        }

        // Destroyed in every case, so no scene keeps a Main around.
        Destroy(gameObject);
    }
}
