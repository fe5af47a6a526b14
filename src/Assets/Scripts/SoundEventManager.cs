/*
 * Plays sounds by config name. Awake gives each config an AudioSource and follows the music and
 * SFX volume prefs, and each Play method finds the config and restarts a source. PlayMulti adds
 * spare sources when the main one is busy. StopLoop only records a stop position, which Update
 * acts on.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundEventManager : MonoBehaviour
{
	public static SoundEventManager I;

	public List<AudioClipConfig> configs = new List<AudioClipConfig>();

	PlayerPreferenceFloat volumeMusic;
	PlayerPreferenceFloat volumeSFX;

	void Awake()
	{
		I = this;
		foreach (AudioClipConfig c in configs)
		{
			c.source = newSource(c);
		}

		// Prefs.Instance must already be set when this Awake runs.
		volumeMusic = Prefs.Instance.pref_volumeMusic;
		volumeSFX = Prefs.Instance.pref_volumeSFX;
		volumeMusic.onchange += volChange;
		volumeSFX.onchange += volChange;
	}

	void OnDestroy()
	{
		volumeMusic.onchange -= volChange;
		volumeSFX.onchange -= volChange;
	}

	AudioSource newSource(AudioClipConfig c)
	{
		AudioSource s = gameObject.AddComponent<AudioSource>();
		s.clip = c.clip;
		return s;
	}

	// musique (boucles) au volume musique, le reste au volume SFX
	void setVolume(AudioSource s)
	{
		s.volume = s.loop ? volumeMusic.val : volumeSFX.val;
	}

	// le nouveau volume touche aussi ce qui joue
	void volChange(float vol)
	{
		foreach (AudioClipConfig c in configs)
		{
			setVolume(c.source);
			foreach (AudioSource s in c.others)
			{
				setVolume(s);
			}
		}
	}

	public AudioClipConfig findcfg(RefAudioClip clip)
	{
		return configs.Find(c => c.name == clip.name);
	}

	void start(AudioClipConfig c, AudioSource s, bool loop, float delay = 0f)
	{
		if (s == c.source)
		{
			// stopAt belongs to the main source, so restarting it cancels a pending StopLoop.
			c.stopAt = -1f;
		}
		s.Stop();
		s.loop = loop;
		// loop is set first because setVolume picks the music or SFX volume from it.
		setVolume(s);
		s.PlayDelayed(delay);
	}

	// rejoue le son depuis le début
	public void Play(RefAudioClip clip, float delay = 0f)
	{
		AudioClipConfig c = findcfg(clip);
		start(c, c.source, false, delay);
	}

	// joue le son par-dessus celui qui joue encore
	public void PlayMulti(RefAudioClip clip, float delay = 0f)
	{
		AudioClipConfig c = findcfg(clip);
		AudioSource s = c.source;
		if (s.isPlaying)
		{
			s = c.others.Find(o => !o.isPlaying);
			if (s == null)
			{
				s = newSource(c);
				c.others.Add(s);
			}
		}
		start(c, s, false, delay);
	}

	public void PlayLoop(RefAudioClip clip)
	{
		AudioClipConfig c = findcfg(clip);
		start(c, c.source, true);
	}

	// la boucle s'arrête quand elle atteint fraction * durée du clip
	public void StopLoop(RefAudioClip clip, float fraction)
	{
		AudioClipConfig c = findcfg(clip);
		if (!c.source.isPlaying)
		{
			return;
		}
		// For example, fraction 0.5 on a 4 s clip stops at 2 s; a negative fraction gives 0, so
		// the next Update stops it.
		c.stopAt = Mathf.Max(0f, fraction) * c.length;
	}

	void Update()
	{
		foreach (AudioClipConfig c in configs)
		{
			if (c.stopAt >= 0f && (!c.source.isPlaying || c.source.time >= c.stopAt))
			{
				c.source.Stop();
				c.stopAt = -1f;
			}
		}
	}
}
