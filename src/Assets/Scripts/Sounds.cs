/*
 * Plays the menu track and rotates through the in-game tracks via SoundEventManager, fading out
 * what is playing before each switch. lastMusic holds the index of the in-game track now looping,
 * or -1 for none. currentMusic keeps the rotation position across visits to the menu.
 */
using UnityEngine;

public class Sounds : MonoBehaviour
{

	private static Sounds Instance__;
	public static Sounds Instance
	{
		get
		{
			// The instance is found in the scene on first access and cached.
			if (Instance__ == null)
			{
				Instance__ = GameObject.FindObjectOfType<Sounds>();
			}
			return Instance__;
		}
	}

	[Header ("Musics")]
	/************************************MUSIC*******************************************/
	public RefAudioClip[] musics_ingame;
	public RefAudioClip music_menu;

	private SoundEventManager SM;

	[Header ("SFX")]
	/************************************SFX********************************************/
	public RefAudioClip jingle;
	public RefAudioClip rockInTarget;
	public RefAudioClip[] sfx_rockInTarget;
	public RefAudioClip sfx_rockMove;
	public RefAudioClip teleport;
	public RefAudioClip freeDivinity;
	public RefAudioClip freeStone;
	public RefAudioClip divinityDisapear;
	public RefAudioClip sfx_back;
	public RefAudioClip sfx_click;
	public RefAudioClip sfx_locked;

	private int currentMusic = -1;
	private int lastMusic = -1;
	public float timeFadeOut = 1;

	void Awake ()
	{
		// Any component other than the found instance removes itself and leaves its game object in
		// place.
		if (Instance != this)
		{
			Destroy(this);
			return;
		}
		SM = SoundEventManager.I;
	}

	public void SwitchMusic_InGame()
	{
		if(SM.findcfg(music_menu).isPlaying)
		{
			stopMusicWithFade(music_menu);
		}
		if(lastMusic != -1)
		{
			stopMusicWithFade(musics_ingame[lastMusic]);
		}


		// Advances the rotation with wrap-around. From -1, the first call plays track 0, and with
		// three tracks the order is 0, 1, 2, 0.
		currentMusic++;
		if(currentMusic < 0 || currentMusic > musics_ingame.Length - 1)
		{
			currentMusic = 0;
		}
	
		SM.PlayLoop(musics_ingame[currentMusic]);
		lastMusic = currentMusic;
	}

	/// <summary>
	/// Leaves currentMusic unchanged, so the next in-game switch continues the rotation.
	/// </summary>
	public void SwitchMusic_Home()
	{
		if(lastMusic != -1)
		{
			stopMusicWithFade(musics_ingame[lastMusic]);
			lastMusic = -1;
		}

		if(!SM.findcfg(music_menu).isPlaying)
		{
			SM.PlayLoop(music_menu);
		}
	}

	public void StopCurrentMusic()
	{
		if(SM.findcfg(music_menu).isPlaying)
		{
			stopMusicWithFade(music_menu);
		}
		if(lastMusic != -1)
		{
			stopMusicWithFade(musics_ingame[lastMusic]);
			lastMusic = -1;
		}
	}

	/// <summary>
	/// Passes StopLoop a fraction of the clip length; a 60 s clip with timeFadeOut 1 gives 59/60,
	/// about 0.983.
	/// </summary>
	void stopMusicWithFade(RefAudioClip music)
	{
		//stop = (durée - transitionout) / durée
		float timeStopMusic = (SM.findcfg(music).length - timeFadeOut) / SM.findcfg(music).length;
		SM.StopLoop(music, timeStopMusic);
	}

	void Start ()
	{

	}

	void Update ()
	{
	}
}
