using System;

// Désigne un son par le nom de sa config dans le SoundEventManager
[Serializable]
public class RefAudioClip
{
	public string name;
}
