// Stand-in for DarkTonic.MasterAudio.SoundGroupVariation: one playing voice of a sound group, with its AudioSource; it sounds for its clip's length unless stopped, and holds still while everything is paused.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public partial class SoundGroupVariation : MonoBehaviour
	{
		private string m_groupName;
		private float m_remaining;

		public string GroupName { get { return m_groupName; } }

		public bool IsPlaying { get { return m_remaining > 0f; } }

		public AudioSource VarAudio { get { return GetComponent<AudioSource>(); } }

		internal void Begin(string groupName, float volume, float length)
		{
			m_groupName = groupName;
			m_remaining = length;
			VarAudio.volume = volume;
		}

		public void Stop(bool stopEndDetection = false)
		{
			if (IsPlaying)
			{
				m_remaining = 0f;
				Debug.Log("MasterAudio: stop " + m_groupName);
			}
		}

		public void AdjustVolume(float volumePercentage)
		{
			VarAudio.volume = volumePercentage;
		}

		private void Update()
		{
			if (!MasterAudio.Paused && m_remaining > 0f)
			{
				m_remaining -= Time.deltaTime;
			}
		}
	}
}
