/*
 * Plays a song as a sequence of chunks on the audio DSP clock, alternating two child AudioSources
 * so one is queued while the other plays. PlayMusic arms the first start one second ahead; Update
 * then loads "Main/chunk" plus track plus chunk number once that start is under a second away.
 * SwitchTrack changes which track the next loaded chunk comes from.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicSchedule : MonoBehaviour {

    [SerializeField] public float bpm = 120f;
    [SerializeField] public int beatsPerChunk = 8;
    [SerializeField] public AudioClip[] clips = new AudioClip[2];

    private double nextEventTime;
    private AudioSource[] chunkSource = new AudioSource[2];
    private int flip;
    private bool running;
    private int track = 0;
    private int chunk = 0;

    void Start() {

        for (int i = 0; i < 2; i++) {
            GameObject child = new GameObject("Player");
            child.transform.parent = gameObject.transform;

            chunkSource[i] = child.AddComponent<AudioSource>();
        }

        chunkSource[0].clip = Resources.Load("Main/chunk00") as AudioClip;
        chunkSource[1].clip = Resources.Load("Main/chunk01") as AudioClip;
    }

    public void PlayMusic() {
        if ( running == false ) {
            nextEventTime = AudioSettings.dspTime + 1.0;
            running = true;
        }
    }

    void Update() {
        if ( running == false ) {
            return;
        }

        var time = AudioSettings.dspTime; // This is the aduio graph time in seconds

        if ( (time + 1.0) > nextEventTime ) {
            chunkSource[flip].clip = Resources.Load("Main/chunk" + track + chunk ) as AudioClip;

            chunkSource[flip].PlayScheduled(nextEventTime);
            Debug.Log("Scheduled chunk" + track + chunk + " to start at time " + nextEventTime);
            // At 120 bpm and 8 beats per chunk, starts are 0.5 × 8 = 4 seconds apart.
            nextEventTime += (60.0f / bpm) * beatsPerChunk;

            flip = 1 - flip;

            // Advance counter
            chunk++;
            // Chunks cycle 0 to 5, so track 2 chunk 3 loads "Main/chunk23".
            if ( chunk > 5 ) {
                chunk = 0;
            }
        }
    }

    public void SwitchTrack(int t) {
        if ( t < 4) {
            track = t;
        } else {
            Debug.Log("Invalid track selection! Please select a value between 0 and 3");
            return; 
        }
    }

}
