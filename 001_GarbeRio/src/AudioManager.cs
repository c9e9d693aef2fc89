/*
 * Keeps one audio object alive across scenes. It maps Music and SFX keys to clips and plays them
 * through copies of a prefab AudioSource. Instance creates the object from Resources on first use,
 * and Awake fills both lookup tables and loads the saved on/off flags. At most one looping music
 * source exists at a time and is swapped when the key changes, optionally after a fade; each sound
 * effect gets its own short-lived source.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GarbeRio.GameEngine;

public class AudioManager : MonoBehaviour {
    public Music[] musicKeys;
    public AudioClip[] musicClips;
    public SFX[] sfxKeys;
    public AudioClip[] sfxClips;

	public AudioSource audioSourcePrefab;

	private static AudioManager _instance = null;
	private Dictionary<SFX, AudioClip> sfx = new Dictionary<SFX, AudioClip>();
	private Dictionary<Music, AudioClip> music = new Dictionary<Music, AudioClip>();
	private bool musicEnabled = true;
	private bool sfxEnabled = true;
	private AudioSource playingMusic;
	private Music playingMusicKey = Music.None;
    private float musicVolume = 0.5f;
    private float sfxVolume = 1f;

	public static AudioManager Instance {
		get {
			// Instantiate runs Awake on the new object before returning, so the tables and
			// preferences are ready when Instance first returns.
			if (_instance == null) {
				GameObject go = (GameObject) Instantiate(Resources.Load("Support/_AudioManager"));
				_instance = go.GetComponent<AudioManager>();
			}
			return _instance;
		}
	}

	void Awake () {
		if (_instance == null) {
			_instance = this;
		}
		DontDestroyOnLoad(gameObject);

		int musicKeyLength = musicKeys.Length;
		int musicClipLength = musicClips.Length;
		int sfxKeyLength = sfxKeys.Length;
		int sfxClipLength = sfxClips.Length;
		// A mismatch is only logged; the loops below index keys by the clip count, so each key
		// array needs at least as many entries as its clip array.
		if(musicKeyLength != musicClipLength || sfxKeyLength != sfxClipLength) {
			Debug.Log("AudioManager error - Check that all audioclips have paired with key");
		}

		// Dictionary.Add throws on a repeated key, so each Music and SFX key may appear only once.
		for(int i=0; i<musicClipLength; i++) {
			Music key = musicKeys[i];
			AudioClip clip = musicClips[i];
			music.Add(key, clip);
		}

		for(int i=0; i<sfxClipLength; i++) {
			SFX key = sfxKeys[i];
			AudioClip clip = sfxClips[i];
			sfx.Add(key, clip);
		}

		SaveManager.GetAudioPreferences(out musicEnabled, out sfxEnabled);
	}

	void OnApplicationQuit() {
		Destroy(gameObject);
		_instance = null; 
	}

	// MUSIC API ==
	public void ChangeMusicWithFade(Music m) {
		// Fades the current track to zero over one second, then iTween calls callbackMusicFadeOut
		// with m; with nothing playing, or with the same key, PlayMusic runs at once.
		if (playingMusic != null && m != playingMusicKey) {
			Hashtable args = iTween.Hash("time", 1.0f, "volume", 0.0f, "oncomplete", "callbackMusicFadeOut", 
										"oncompleteparams", m, "oncompletetarget", gameObject);
            iTween.AudioTo(playingMusic.gameObject, args);
		}
		else {
			PlayMusic(m);
		}
    }

	/// <summary>
	/// iTween reaches this method by name through the fade's oncomplete argument, so renaming it
	/// stops the track switch after a fade.
	/// </summary>
	public void callbackMusicFadeOut(Music m) {
		PlayMusic(m);
	}

	public void PlayMusic(Music m) {
		AudioClip clip = null;
		// None stops the track but keeps its source; clearing the key lets any later key, even the
		// previous one, build a fresh source.
		if (m == Music.None) {
			playingMusicKey = Music.None;
			StopMusic();
			return;
		}
		//play music
		if (music.TryGetValue(m, out clip)) {
			// A request for the current key returns without restarting; StopMusic and PauseMusic
			// leave the key set, so this also holds after them.
			if (playingMusicKey != m) {
				if (playingMusic != null) {
					playingMusic.Stop();
					Destroy(playingMusic.gameObject);
					playingMusic = null;
					playingMusicKey = Music.None;
				}
				AudioSource _audioSource = (AudioSource) Instantiate(audioSourcePrefab);
                _audioSource.volume = musicVolume;
                _audioSource.clip = clip;
				_audioSource.loop = true;
				_audioSource.Play();
				playingMusic = _audioSource;
				playingMusicKey = m;
				// Parenting under the manager keeps the source across scene loads with it;
				// disabled music is muted rather than skipped, so ToggleMusic can unmute it in
				// place.
				_audioSource.transform.parent = gameObject.transform;
				_audioSource.mute = !musicEnabled;
			}
		}
		else {
			Debug.Log("AudioManager error - AudioClip does not exists: " + m);
		}
	}

	public void StopMusic() {
		if (playingMusic != null && playingMusic.isPlaying) {
			playingMusic.Stop();
		}
	}

	public void PauseMusic() {
		if (playingMusic != null && playingMusic.isPlaying) {
			playingMusic.Pause();
		}
	}

	// SFX API ==
	public void PlaySfx(SFX s) {
		if (sfxEnabled) {
			AudioClip clip = null;
			//play sfx
			if (sfx.TryGetValue(s, out clip)) {
				AudioSource _audioSource = (AudioSource) Instantiate(audioSourcePrefab);
				_audioSource.volume = sfxVolume;
				_audioSource.clip = clip;
				_audioSource.transform.parent = gameObject.transform;
				StartCoroutine(PlayAndDestroyAudioSource(_audioSource));
			}
			else {
				Debug.Log("AudioManager error - AudioClip does not exists: " + s);
			}
		}
	}

	IEnumerator PlayAndDestroyAudioSource(AudioSource audioSource) {
		audioSource.Play();
		// Waits the clip length plus 0.2 seconds before removing the source; for example, a
		// 1.5-second clip is destroyed after 1.7 seconds.
		yield return new WaitForSeconds(audioSource.clip.length + 0.2f);
        Destroy(audioSource.gameObject);
    }

	//Use for sfx or music on off feature
	public void ToggleMusic() {
		//toggle music state
		if (musicEnabled) {
            musicEnabled = false;
		}
		else {
            musicEnabled = true;
		}
        SaveManager.SetAudioPreferences(musicEnabled, sfxEnabled);

		if (playingMusic != null) {
			playingMusic.mute = !musicEnabled;
		}
	}

	/// <summary>
	/// Only later PlaySfx calls see the new flag; effects already playing run to their end.
	/// </summary>
	public void ToggleSfx() {
		if (sfxEnabled) {
            sfxEnabled = false;
		}
		else {
            sfxEnabled = true;
		}
        SaveManager.SetAudioPreferences(musicEnabled, sfxEnabled);
    }

	public bool IsSoundEnabled() {
		return sfxEnabled;
	}
	
	public bool IsMusicEnabled() {
		return musicEnabled;
	}

	// static
	public static void _PlayMusic(Music music) {
		AudioManager.Instance.PlayMusic(music);
	}

	/// <summary>
	/// DeckManagement maps to DeckEditor, and MainGame maps to InGame unless there is no game or it
	/// is a LOCAL_AI game, in which case None stops the music; every other state maps to Theme.
	/// </summary>
	static Music _GetMusicForState(STATES state) {
		Music m = Music.None;

        if (state == STATES.DeckManagement)
        {
            m = Music.DeckEditor;
        }
        else if (state == STATES.MainGame)
        {
            if (Game.Instance != null && Game.Instance.Type != Game.GameType.LOCAL_AI)
            {
                m = Music.InGame;
            }
        }
        else
        {
            m = Music.Theme;
        }

		return m;
	}

	public static void _PlayMusicForState(STATES state) {
        _PlayMusic(_GetMusicForState(state));
	}

	/// <summary>
	/// Uses the fading switch, where _PlayMusicForState switches at once.
	/// </summary>
	public static void _ChangeMusicForState(STATES state) {
		Instance.ChangeMusicWithFade(_GetMusicForState(state));
	}

	public static void _PlaySfx(SFX sfx) {
		AudioManager.Instance.PlaySfx(sfx);
	}

	public static void _StopMusic() {
		AudioManager.Instance.StopMusic();
	}

	public static void _PauseMusic() {
		AudioManager.Instance.PauseMusic();
	}
}
