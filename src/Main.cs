/*
 * Instantiates the Game prefab once, only when no instance exists, then destroys itself.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using I2.Loc;

public class Main : MonoBehaviour {
    public Game m_game;

    void Awake() {
        if ( Game.Instance == null ) {
            Instantiate(m_game);
        }

        Destroy(gameObject);
    }
}
