using UnityEngine;

namespace WellaZo
{
	/// <summary>
	/// Plays sound effects on its own source; silent while sounds are off, as AudioManager is.
	/// </summary>
	public class SoundManager : MonoBehaviour
	{
		public static SoundManager Instance;

		public AudioClip unlock;

		private AudioSource source;

		void Awake()
		{
			Instance = this;
			source = gameObject.AddComponent<AudioSource>();
		}

		public void PlaySound(AudioClip clip, bool loop, bool restart, float volume)
		{
			if (!GlobalVars.Instance.soundsOn)
			{
				return;
			}
			// Without restart, the clip that is already playing goes on.
			if (!restart && source.isPlaying && source.clip == clip)
			{
				return;
			}
			source.clip = clip;
			source.loop = loop;
			source.volume = volume;
			source.Play();
		}
	}
}
