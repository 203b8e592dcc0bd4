/*
 * Plays a clip on a new GameObject with its own AudioSource. The two shortcuts play at the origin
 * and differ only in the object's name prefix.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	public AudioManager()
	{
	}

	public AudioSource Play(AudioClip clip, float volume, bool loop)
	{
		return Play(clip, new Vector3(), volume, loop, "Audio: ");
	}

	public AudioSource PlayTrack(AudioClip clip, float volume, bool loop)
	{
		return Play(clip, new Vector3(), volume, loop, "Track: ");
	}

	public AudioSource Play(AudioClip clip, Vector3 point, float volume, bool loop, string preName)
	{
		GameObject audioObj = new GameObject(preName + clip.name);
		audioObj.transform.position = point;
		AudioSource source = audioObj.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = 1.0f;
		source.loop = loop;
		source.Play();
		if (loop == false)
		{
			// Non-looping objects are destroyed after one clip length. Looping ones are left for
			// the caller to stop or destroy.
			Destroy(audioObj, clip.length);
		}
		return source;
	}

}
