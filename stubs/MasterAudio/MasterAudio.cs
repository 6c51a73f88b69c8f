// Stand-in for DarkTonic.MasterAudio.MasterAudio (the sound manager): sound groups are played, stopped, paused and muted as state, each change logged; no sound is output.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public partial class MasterAudio : MonoBehaviour
	{
		/// <summary>The length of a play: a sound group's clip is a blank one second here.</summary>
		public const float PLAY_LENGTH = 1f;

		/// <summary>Every sound group played, in order.</summary>
		public static readonly List<string> PlayedGroups = new List<string>();
		/// <summary>Set by MuteEverything, cleared by UnmuteEverything.</summary>
		public static bool Muted;
		/// <summary>Set by PauseEverything, cleared by UnpauseEverything.</summary>
		public static bool Paused;
		/// <summary>Bus volumes set by name.</summary>
		public static readonly Dictionary<string, float> BusVolumes = new Dictionary<string, float>();

		private static MasterAudio s_instance;
		private readonly List<SoundGroupVariation> m_variations = new List<SoundGroupVariation>();


		private void Awake()
		{
			s_instance = this;
		}

		/// <summary>Nothing played, unmuted and unpaused, for a new test (StubEngine.Reset).</summary>
		internal static void StubReset()
		{
			s_instance = null;
			PlayedGroups.Clear();
			BusVolumes.Clear();
			Muted = false;
			Paused = false;
		}

		private void OnDestroy()
		{
			if (ReferenceEquals(s_instance, this))
			{
				s_instance = null;
			}
		}

		public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
		{
			var variation = Play(sType, volumePercentage, delaySoundTime);
			if (variation == null)
			{
				return null;
			}
			return new PlaySoundResult { ActingVariation = variation };
		}

		public static bool PlaySoundAndForget(string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0, string variationName = null)
		{
			return Play(sType, volumePercentage, delaySoundTime) != null;
		}

		public static void MuteEverything()
		{
			Muted = true;
			Debug.Log("MasterAudio: mute everything");
		}

		public static void UnmuteEverything()
		{
			Muted = false;
			Debug.Log("MasterAudio: unmute everything");
		}

		public static void PauseEverything()
		{
			Paused = true;
			Debug.Log("MasterAudio: pause everything");
		}

		public static void UnpauseEverything()
		{
			Paused = false;
			Debug.Log("MasterAudio: unpause everything");
		}

		public static void SetBusVolumeByName(string busName, float newVolume)
		{
			BusVolumes[busName] = newVolume;
			Debug.Log("MasterAudio: bus " + busName + " volume " + newVolume);
		}

		/// Starts a variation of the group, reusing one of its variations that has finished.
		private static SoundGroupVariation Play(string sType, float volumePercentage, float delaySoundTime)
		{
			if (s_instance == null)
			{
				Debug.LogError("MasterAudio: no MasterAudio object in the scene, cannot play " + sType);
				return null;
			}

			SoundGroupVariation variation = s_instance.m_variations.Find(v => v.GroupName == sType && !v.IsPlaying);
			if (variation == null)
			{
				var go = new GameObject(sType);
				go.transform.SetParent(s_instance.transform, false);
				go.AddComponent<AudioSource>();
				variation = go.AddComponent<SoundGroupVariation>();
				s_instance.m_variations.Add(variation);
			}
			variation.Begin(sType, volumePercentage, delaySoundTime + PLAY_LENGTH);

			PlayedGroups.Add(sType);
			Debug.Log("MasterAudio: play " + sType + " volume " + volumePercentage + (Muted ? " (muted)" : ""));
			return variation;
		}
	}

	/// <summary>What PlaySound answers: the variation that plays.</summary>
	public partial class PlaySoundResult
	{
		public SoundGroupVariation ActingVariation;
	}

	/// <summary>Marks a string field as holding a sound group name (an inspector drop-down).</summary>
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class SoundGroupAttribute : System.Attribute
	{
	}
}
