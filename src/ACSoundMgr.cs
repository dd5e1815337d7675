using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton holding the scene's named sound clips; plays them on pooled AudioSources and tells, by
/// handle, whether a sound still plays.
/// </summary>
public class ACSoundMgr : MonoBehaviour
{
	protected static ACSoundMgr _instance;

	public AudioClip[] clips;

	private Dictionary<ACAudioSourceHandle, AudioSource> sources = new Dictionary<ACAudioSourceHandle, AudioSource>();

	public static ACSoundMgr Instance
	{
		get { return _instance; }
	}

	private void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// An unknown id is logged as a warning and plays nothing; the handle is then null. A fadeTime
	/// above 0 brings the volume up from 0 over that many seconds.
	/// </summary>
	public static ACAudioSourceHandle PlaySoundClip(string id, float volume, bool loop, float fadeTime = 0)
	{
		AudioClip clip = System.Array.Find(_instance.clips, c => c.name == id);
		if (clip == null)
		{
			Debug.LogWarning("ACSoundMgr: no sound clip named " + id);
			return null;
		}

		AudioSource source = _instance.FreeSource();
		source.clip = clip;
		source.loop = loop;
		source.volume = fadeTime > 0 ? 0 : volume;
		source.Play();
		if (fadeTime > 0)
		{
			_instance.StartCoroutine(_instance.FadeIn(source, volume, fadeTime));
		}

		ACAudioSourceHandle handle = new ACAudioSourceHandle();
		_instance.sources[handle] = source;
		return handle;
	}

	public static bool IsSoundSourceActive(ACAudioSourceHandle handle)
	{
		AudioSource source;
		return handle != null && _instance.sources.TryGetValue(handle, out source) && source.isPlaying;
	}

	/// <summary>
	/// Takes back the source of a sound that has ended, or adds a new one.
	/// </summary>
	private AudioSource FreeSource()
	{
		foreach (KeyValuePair<ACAudioSourceHandle, AudioSource> pair in sources)
		{
			if (!pair.Value.isPlaying)
			{
				sources.Remove(pair.Key);
				return pair.Value;
			}
		}
		return gameObject.AddComponent<AudioSource>();
	}

	private IEnumerator FadeIn(AudioSource source, float volume, float fadeTime)
	{
		for (float t = 0; t < fadeTime; t += Time.unscaledDeltaTime)
		{
			source.volume = volume * t / fadeTime;
			yield return null;
		}
		source.volume = volume;
	}
}
