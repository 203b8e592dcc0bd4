using System.Collections.Generic;
using UnityEngine;

namespace Managers
{
	/// <summary>
	/// Plays sounds and the music track by name ("sounds/" + name) through an AudioManager kept on
	/// its own object. A missing clip plays nothing. The master volume scales every source.
	/// </summary>
	public static class AudioPlayer
	{
		private class Sound
		{
			public string name;		// null for multi sounds, which the caller owns
			public AudioSource source;
			public float volume = 1f;	// before the master volume
		}

		private static AudioManager s_manager;
		private static List<Sound> s_sounds = new List<Sound>();
		private static AudioSource s_track;
		private static string s_trackName = string.Empty;
		private static float s_masterVolume = 1f;
		private static bool s_enabled = true;

		// Forgets the sounds whose objects are gone.
		private static void Check()
		{
			for (int i = s_sounds.Count - 1; i >= 0; i--)
			{
				if (!s_sounds[i].source)
				{
					s_sounds.RemoveAt(i);
				}
			}
		}

		private static AudioManager GetManager()
		{
			Check();
			if (!s_manager)
			{
				s_manager = new GameObject("AudioPlayer").AddComponent<AudioManager>();
				// The player starts with the profile's saved sound setting.
				s_enabled = Game.GetGame().GetCurrentProfile().SoundEnabled();
			}
			return s_manager;
		}

		private static AudioClip GetClip(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			return Resources.Load("sounds/" + name, typeof(AudioClip)) as AudioClip;
		}

		private static void StopAndDestroy(AudioSource source)
		{
			if (source)
			{
				source.Stop();
				Object.Destroy(source.gameObject);
			}
		}

		public static void PlaySound(string name)
		{
			PlaySound(name, false);
		}

		public static void PlaySound(string name, bool loop)
		{
			AudioManager manager = GetManager();
			AudioClip clip = GetClip(name);
			if (!s_enabled || clip == null)
			{
				return;
			}
			Sound sound = new Sound();
			sound.name = name;
			sound.source = manager.Play(clip, s_masterVolume, loop);
			s_sounds.Add(sound);
		}

		// Stops and removes every sound of that name.
		public static void StopSound(string name)
		{
			Check();
			for (int i = s_sounds.Count - 1; i >= 0; i--)
			{
				if (s_sounds[i].name == name)
				{
					StopAndDestroy(s_sounds[i].source);
					s_sounds.RemoveAt(i);
				}
			}
		}

		// A source on its own object for the caller to stop and destroy; silent when there is no clip.
		public static AudioSource PlayMultiSound(string name, bool loop)
		{
			AudioManager manager = GetManager();
			AudioClip clip = GetClip(name);
			Sound sound = new Sound();
			if (s_enabled && clip != null)
			{
				sound.source = manager.Play(clip, s_masterVolume, loop);
			}
			else
			{
				sound.source = new GameObject("Audio: " + name).AddComponent<AudioSource>();
				sound.source.volume = s_masterVolume;
				sound.source.loop = loop;
			}
			s_sounds.Add(sound);
			return sound.source;
		}

		// Every sound made here, multi sounds included; not the track.
		public static void StopAllSounds()
		{
			Check();
			foreach (Sound sound in s_sounds)
			{
				StopAndDestroy(sound.source);
			}
			s_sounds.Clear();
		}

		public static void PlayTrack(string name)
		{
			PlayTrack(name, true);
		}

		// Replaces the track. The name is kept even when there is no clip to play.
		public static void PlayTrack(string name, bool loop)
		{
			AudioManager manager = GetManager();
			StopAndDestroy(s_track);
			s_track = null;
			s_trackName = name;
			AudioClip clip = GetClip(name);
			if (s_enabled && clip != null)
			{
				s_track = manager.PlayTrack(clip, s_masterVolume, loop);
			}
		}

		public static void StopTrack()
		{
			Check();
			StopAndDestroy(s_track);
			s_track = null;
			s_trackName = string.Empty;
		}

		public static string GetStreamedName()
		{
			Check();
			return s_trackName;
		}

		// 0..1. A caller's change to a source's volume is kept as its own part.
		public static void SetMasterVolume(float v)
		{
			Check();
			foreach (Sound sound in s_sounds)
			{
				if (s_masterVolume > 0f)
				{
					sound.volume = sound.source.volume / s_masterVolume;
				}
				sound.source.volume = sound.volume * v;
			}
			if (s_track)
			{
				s_track.volume = v;
			}
			s_masterVolume = v;
		}

		public static void EnableSounds()
		{
			Check();
			s_enabled = true;
		}

		// Stops what plays now; the track name is kept.
		public static void DisableSounds()
		{
			Check();
			s_enabled = false;
			StopAllSounds();
			StopAndDestroy(s_track);
			s_track = null;
		}
	}
}
