// Stand-in for UnityEngine.AudioSource, AudioClip and AudioSettings: sources hold their clip and volume;
// no sound is output. The audio clock follows the stand-in's simulated time.
namespace UnityEngine
{
	public partial class AudioClip : Object
	{
		/// <summary>A blank clip: one second of silence.</summary>
		internal AudioClip()
		{
			frequency = 44100;
			samples = 44100;
		}

		public int samples { get; internal set; }
		public int frequency { get; internal set; }
	}

	public partial class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;

		public void PlayScheduled(double time)
		{
		}

		public void Stop()
		{
		}
	}

	public sealed partial class AudioSettings
	{
		public static double dspTime { get { return Time.realtimeSinceStartup; } }
	}
}
