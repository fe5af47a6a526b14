using UnityEngine;
using System;
using System.Collections.Generic;

// Un son du SoundEventManager : son nom, son clip et la source qui le joue
[Serializable]
public class AudioClipConfig
{
	public string name;
	public AudioClip clip;

	[HideInInspector]
	public AudioSource source;

	// sources en plus pour PlayMulti quand la source joue déjà
	[NonSerialized]
	public List<AudioSource> others = new List<AudioSource>();

	// position (en secondes) où la boucle s'arrête, -1 si aucun arrêt demandé
	[NonSerialized]
	public float stopAt = -1f;

	public float length
	{
		get { return clip.length; }
	}

	// une boucle qui va s'arrêter ne compte plus comme jouée
	public bool isPlaying
	{
		get { return source.isPlaying && stopAt < 0f; }
	}

	public float playedTime
	{
		get { return source.time; }
	}
}
