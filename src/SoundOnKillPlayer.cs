/*
 * Plays the configured death sound group whenever a Player-tagged collider enters this trigger or
 * collides with this object; an empty group name plays nothing.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class SoundOnKillPlayer : MonoBehaviour
{
    [SoundGroup]
    [SerializeField]
    private string m_soundDeath;

    public void OnTriggerEnter2D(Collider2D collider)
    {
        if(collider.CompareTag("Player"))
        {
            Sound.Play(m_soundDeath);
        }
    }

    public void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.collider.CompareTag("Player"))
        {
            Sound.Play(m_soundDeath);
        }
    }
}
