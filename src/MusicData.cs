using HeavyDutyInspector;
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;

// Define a piece of music which has a main track, and several alternates at different times

[Serializable]
public class TrackLevel {
    /// <summary>
    /// One intensity layer of a song: an ordered list of chunk names, repeats allowed.
    /// </summary>
    [SerializeField] private string m_name;
    [SerializeField] private List<string> m_chunks;

    /// <summary>
    /// Each distinct clip is held once; m_ordering holds an index into this list for every chunk
    /// slot.
    /// </summary>
    [NonSerialized] private List<AudioClip> m_clips = new List<AudioClip>();    // A lsit of clips in the order they have been defined, with appropriate duplicates
    [NonSerialized] private List<int> m_ordering = new List<int>();  // The specific ordering for each chunk
    private int m_chunkPosition;

    public int ChunkPosition { get { return m_chunkPosition; } }

    /// <summary>
    /// Pick the next chunk to play
    /// </summary>
    /// <param name="startingChunk">-1 for random chunk</param>
    /// <returns></returns>
    public AudioClip PickChunk(int? startingChunk) {
        if (m_ordering.Count > 0) {
            if (startingChunk != null) {
                if (startingChunk.Value == -1) {
                    // Random start is taken over m_chunks.Count, which can exceed m_ordering.Count
                    // when chunks failed to load; the wrap below brings it back in range.
                    m_chunkPosition = UnityEngine.Random.Range(0, m_chunks.Count);
                } else {
                    m_chunkPosition = startingChunk.Value;
                }
            } else {
                m_chunkPosition++;
            }

            // Keeps the position in [0, count); with 4 entries, asking for position 4 wraps to 0.
            m_chunkPosition = m_chunkPosition.Wrap(0, m_ordering.Count);

            var chunk = m_clips[m_ordering[m_chunkPosition]];

            return chunk;
        }

        // Null when no chunk loaded, so the caller must cope with no clip.
        return null;
    }

    public void Init(StringBuilder m_pathBuild, string m_basePath) {
        if (m_clips.Count != 0) {
            Debug.LogError("Initing track level twice!");
        }
        for (int i = 0; i < m_chunks.Count; i++) {
            // See if this track has been seen before
            var unique = true;
            int j = 0;
            for (; j < m_clips.Count; j++) {
                // Matched on the loaded clip name, so a chunk name is expected to equal its asset
                // name.
                if (m_chunks[i] == m_clips[j].name ) {
                    unique = false;
                    break;
                }
            }

            if (unique) {
                // Build the path and load
                m_pathBuild.Length = 0;
                m_pathBuild.Append(m_basePath);
                m_pathBuild.Append(m_chunks[i]);

                var clip = Resources.Load(m_pathBuild.ToString()) as AudioClip;
                if (clip != null) {
                    m_clips.Add(clip);
                    m_ordering.Add( m_clips.Count - 1 );
                } else {
                    Debug.LogError("Song Init: missing chunk " + m_pathBuild.ToString());
                }
            } else {
                // No need to load, just reuse again later
                m_ordering.Add(j);
            }

        }

        m_chunkPosition = 0;

        if ( m_ordering.Count == 0 ) {
            Debug.LogError("Song Init: level " + m_name + " has no valid chunks. Unplayable");
        }
    }
}

// A piece of music, which is made from a series of loops which can be altered in volume
public class MusicManagerSong : MonoBehaviour {

    [ReorderableList]
    [SerializeField] private List<TrackLevel> m_trackLevels;
    
    [SerializeField] private string m_basePath;
    [SerializeField] private ReplayBehaviourType m_resumeBehaviour = ReplayBehaviourType.SONG_POSITION;

    private int m_currentLevel;     // The level which is currently requested to be played
    private int? m_forceChunkPosition;
    /// <summary>
    /// Stored when a chunk is scheduled, not when it starts to be heard.
    /// </summary>
    private int m_lastPlayedPosition;    // The chunk number of the last chunck played (updates sync not async)
    /// <summary>
    /// DSP time at which the next chunk must start, always one chunk ahead of what is playing.
    /// </summary>
    private double m_nextChunkTime;
    private MusicManager m_manager;

    const double IMMEDIATE_SWITCH_PERIOD = 0.1; // How long before a song is played when starting new music
    /// <summary>
    /// The next chunk is scheduled this many seconds before the current one ends, and so has to be
    /// well above a frame's length.
    /// </summary>
    const float PRELOAD_TIME = 0.75f;           // How long before the end of a track should the next one be queued
    public const int CHUNK_POSITION_RANDOM = -1;

    internal void Init(MusicManager manager) {
        m_manager = manager;

        var builder = new StringBuilder(64); // Buffer for loading paths
        for ( var i=0; i<m_trackLevels.Count; i++ ) {
            m_trackLevels[i].Init(builder, m_basePath);
        }

        m_lastPlayedPosition = 0;
    }

    internal void NextChunk(double scheduledTime) {
        if (m_trackLevels.Count > 0) {
            // Flip the sources
            var source = m_manager.GetSource();
            // The new chunk goes on the other source, so the one playing now is not cut short.
            source.Switch();

            var track = m_trackLevels[m_trackLevels.ClampRange(m_currentLevel)];

            var chunk = track.PickChunk(m_forceChunkPosition);
            m_forceChunkPosition = null;
            if (chunk == null) {
                return;
            }

            source.GetCurrent().clip = chunk;
            source.GetCurrent().PlayScheduled(scheduledTime);
            // Advances by the exact clip length; a 44100 Hz clip of 88200 samples adds 2.0
            // seconds, so chunks join back to back.
            m_nextChunkTime += (double)chunk.samples / chunk.frequency;

            m_lastPlayedPosition = track.ChunkPosition;
        }
    }

    internal void SwitchLevel(int t) {
        if ( m_trackLevels.Count > 0 ) {
            t = m_trackLevels.ClampRange(t); // Cap off values outside

            m_forceChunkPosition = null;

            if (m_currentLevel != t ) {
                // The new level carries on from the next chunk number of the old level, keeping
                // the music in step across levels.
                m_forceChunkPosition = m_trackLevels[m_currentLevel].ChunkPosition + 1;
                m_currentLevel = t;
            }
        }
    }

    public int CurrentLevel { get { return m_currentLevel; } }

    [SerializeField] public float bpm = 120f;

    // Check if there are any chunks to queue up
    internal void UpdateSong() {
        var time = AudioSettings.dspTime;

        var source = m_manager.GetSource();
        // Only the current source gets the volume each frame, so the outgoing chunk keeps its last
        // value.
        source.GetCurrent().volume = m_baseVolume * m_manager.Volume;

        // No new chunk is queued while a rewarded video shows, so the music runs out and goes
        // quiet.
        if ( (time + PRELOAD_TIME) > m_nextChunkTime && !Game.AdManager.IsShowingRewardedVideo()) {
            NextChunk(m_nextChunkTime);
        }
    }

    internal void Play() {
        // Every play starts at level 0; the resume behaviour only picks the chunk.
        m_currentLevel = 0;
        // The short delay gives the scheduler time to start the first chunk on the DSP clock.
        m_nextChunkTime = AudioSettings.dspTime + IMMEDIATE_SWITCH_PERIOD;  // Initial start time
        m_forceChunkPosition = null;

        switch ( m_resumeBehaviour ) {
            case ReplayBehaviourType.SONG_POSITION:
                m_forceChunkPosition = m_lastPlayedPosition;
                break;
            case ReplayBehaviourType.TRACK_POSITION:
                m_forceChunkPosition = null;
                break;
            case ReplayBehaviourType.RANDOM: 
                m_forceChunkPosition = CHUNK_POSITION_RANDOM;
                break;
            case ReplayBehaviourType.START:
                m_forceChunkPosition = 0;
                break;
        }

        NextChunk(m_nextChunkTime);
    }

    public enum ReplayBehaviourType {
        SONG_POSITION,      // Replay at the last position the song stopped
        TRACK_POSITION,     // Replay at the last position of the track
        RANDOM,             // Choose a random position as the start
        START               // Always start at the beginning
    }

    [SerializeField] private float m_baseVolume = 1.0f;



}
