/*
 * Plays one named song at a time through a pair of AudioSources that songs alternate between, and
 * eases a shared volume level that songs read each frame. PlayMusic maps the "songMain" and
 * "songAmbient" aliases to the current theme's tracks, stops a different running song, then starts
 * the song whose object name matches. Update runs the current song's chunk scheduling every frame
 * and moves m_volumeCurrent toward a target. Init, run from Awake, must come first because it
 * creates the sources and initialises each song.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;

public class MusicManager : MonoBehaviour {
    [SerializeField] private List<MusicManagerSong> m_songs;

    /// <summary>
    /// Null means nothing is playing; IsPlaying, GetCurrentLevel, GetSong, Update and SwitchLevel
    /// all depend on it, and StopMusic clears it.
    /// </summary>
    [NonSerialized] private MusicManagerSong m_currentSong;     // Not really current until playing
    private float m_volumeCurrent;
    private float m_volumeQuiet = 0.1f;
    private float m_volumeNormal = 0.8f;
    private bool m_enabled;
    private bool m_muted;
    private bool m_quiet;
    /// <summary>
    /// Keeps the name as requested, before alias mapping, so SongPlayed can return "songMain"
    /// rather than the resolved track.
    /// </summary>
    private string m_songPlayed;

    private SourceSwitched m_source = new SourceSwitched();


    public float Volume { get { return m_volumeCurrent; } } 
    public bool Quiet { get { return m_quiet; } set { m_quiet = value; } }
    public bool Mute { get { return m_muted; } set { m_muted = value; } }
    /// <summary>
    /// The setter saves 1 or 0 at once; Init reads it back with a greater-than-zero test.
    /// </summary>
    public bool MusicEnabled { get { return m_enabled; } set { m_enabled = value; Game.Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_MUSIC, m_enabled ? 1 : 0); } }

    public bool IsPlaying {
        get {
            return (m_currentSong != null);
        }
    }

    void Awake() {
        Init();
    }

    private void Init() {
        m_source.Init(this.gameObject);
        foreach( MusicManagerSong song in m_songs ) {
            song.Init(this);
        }

        MusicEnabled = Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_MUSIC) > 0;
    }

    public int GetCurrentLevel() {
        if (m_currentSong != null) {
            return m_currentSong.CurrentLevel;
        }
        return 0;
    }

    /// <summary>
    /// Stops both sources, current then the other after Switch, since the next chunk may already be
    /// scheduled on either.
    /// </summary>
    public void StopMusic() {
        m_source.StopCurrent();
        m_source.Switch();
        m_source.StopCurrent();

        m_currentSong = null;
    }

    public string SongPlayed { get {
            return m_songPlayed;
        } }

    public void PlayMusic(string song) {
        m_songPlayed = song; 

        if (song == "songMain" ) {
            song = Game.Inventory.CurrentTheme.GetMusicMain();
        } else if (song == "songAmbient" ) {
            song = Game.Inventory.CurrentTheme.GetMusicAmbient();
        }

        // Asking for the song already playing leaves it untouched.
        if (m_currentSong != null && song != m_currentSong.name) {
            StopMusic();
        }

        if ( m_currentSong == null ) {

            // Find the right track to play
            for (int i=0; i<m_songs.Count; i++) {
                if (m_songs[i].name == song ) {

                    m_currentSong = m_songs[i];

                    m_currentSong.Play();
                }
            }
        } else {
            return;
        }
    }

    void Update() {
        if (m_currentSong != null) {
            m_currentSong.UpdateSong(); // Update level tracking stuff etc

            // Basic volume control - fast exponential decay
            var muted = !m_enabled || m_muted;
            var targetVolume = muted ? 0 : (Quiet ? m_volumeQuiet : m_volumeNormal);
            if ( m_volumeCurrent > targetVolume ) {
                m_volumeCurrent *= 0.9f;
                if ( m_volumeCurrent < 0.01f ) {  // Cutoff small numebrs
                    m_volumeCurrent = 0;
                }
            } else if ( m_volumeCurrent < targetVolume ) {
                m_volumeCurrent = targetVolume;
            }
        }
    }

    public void SwitchLevel(int level) {
        // Skipping an unchanged level keeps the song from clearing a pending forced chunk
        // position, such as the one Play sets.
        if ( m_currentSong != null && level != m_currentSong.CurrentLevel ) {
            m_currentSong.SwitchLevel(level);
        }
    }

    internal SourceSwitched GetSource() {
        return m_source;
    }

    internal string GetSong() {
        if ( m_currentSong.NotNull() ) {
            return m_currentSong.name;
        }
        return null;
    }

    // A class from which two audio sources can be extracted from them being flipped
    public class SourceSwitched {
        /// <summary>
        /// Index 0 or 1 of the current source; Switch toggles it with 1 - flip.
        /// </summary>
        private int flip;

        private AudioSource[] m_sources = new AudioSource[2];

        public void Init(GameObject parent) {
            for (int i = 0; i < 2; i++) {
                m_sources[i] = parent.AddComponent<AudioSource>();
                // Sources start silent; each song's UpdateSong sets the volume every frame.
                m_sources[i].volume = 0;
            }
        }

        public AudioSource GetCurrent() {
            return m_sources[flip];
        }

        public void Switch() {
            flip = 1 - flip;
        }

        internal void StopCurrent() {
            GetCurrent().Stop();
        }

        internal void SetVolume(float volume) {
            m_sources[0].volume = volume;
            m_sources[1].volume = volume;
        }
    }
}
