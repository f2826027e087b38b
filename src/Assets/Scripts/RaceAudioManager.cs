/*
 * Builds one-shot race sound effects as child AudioSources and plays a list of background music
 * tracks loaded from Resources on this object's own AudioSource. Awake picks up a PersistentData
 * object, whose music volume, music toggle and last random index steer playback. Start creates the
 * effect sources and configures the music source. Update then chains tracks through PlayMusic
 * whenever the current one ends, and hides the title box five seconds after each change. The
 * slider handlers preview volume changes, and OnCancelVolumeChange restores the stored values.
 */
using UnityEngine;
using System;

public class RaceAudioManager : MonoBehaviour 
{
	public AudioClip						raceCountDown;					// Race Start count down from 3 to 1
	public AudioClip						raceCheckPoint;					// checkpoints reached
	public AudioClip						raceStart;						// Race Start
	public AudioClip						raceWon;						// when we reach finsihline
	public AudioClip						raceLost;						// when time is out
	public AudioClip						pointsEarned;					// virtual currency earned
	public GameObject						backgroundMusicTitle;
	private UILabel							backgroundMusicLabel;
	private UISprite						speakerSprite;
	public string[]							backgroundMusics;
	public int								musicIndex;
	public bool								loopBackgroundMusic;
	public bool								RandomizeBackgroundMusic;
	public PersistentData					persistentData;

	private bool							timerStarted;
	private float							timer;
	private int								randomIndex;
	private int								nextMusicIndex;
	private int								nextRandomIndex;

	public float							raceCountDownVolume				= 1f;
	public float							raceCountDownPitch				= 1f;
	[HideInInspector]
	public AudioSource						raceCountDownSource;

	public float							raceCheckPointVolume				= 1f;
	public float							raceCheckPointPitch				= 1f;
	[HideInInspector]
	public AudioSource						raceCheckPointSource;

	public float							raceStartVolume					= 1f;
	public float							raceStartPitch						= 1f;
	[HideInInspector]
	public AudioSource						raceStartSource;

	public float							raceWonVolume						= 1f;
	public float							raceWonPitch						= 1f;
	[HideInInspector]
	public AudioSource						raceWonSource;

	public float							raceLostVolume						= 1f;
	public float							raceLostPitch						= 1f;
	[HideInInspector]
	public AudioSource						raceLostSource;

	public float							pointsEarnedVolume					= 1f;
	public float							pointsEarnedPitch						= 1f;
	[HideInInspector]
	public AudioSource						pointsEarnedSource;

	public float							backgroundMusicVolume				= 1f;
	[HideInInspector]
	public AudioSource						backgroundMusicSource;

	/// <summary>
	/// Makes a child GameObject named after the clip at the given local position and attaches a
	/// configured AudioSource to it. The caller must pass a non-null clip, because its name is read
	/// first. With ignoreListenerVolume set, the source does not follow AudioListener.volume.
	/// </summary>
	private AudioSource	CreateAudioSource(AudioClip clip, bool loop, bool playImmediately, float volume, float pitch, Vector3 position)
	{
		GameObject 	tempObj 						= new GameObject(clip.name);
		tempObj.transform.parent					= transform;
		tempObj.transform.localPosition				= position;	
		tempObj.transform.localRotation				= Quaternion.identity;
		tempObj.AddComponent(typeof (AudioSource));
		tempObj.audio.clip 							= clip;
		tempObj.audio.minDistance					= 4f;
		tempObj.audio.maxDistance					= 80f;
		tempObj.audio.volume 						= volume;
		tempObj.audio.pitch 						= pitch;
		tempObj.audio.playOnAwake 					= false;
		tempObj.audio.loop 							= loop;
		tempObj.audio.ignoreListenerVolume			= true;
		if (playImmediately)
		{
			tempObj.audio.Play();
		}
		return tempObj.audio;
	}

	void	Awake ()
	{
		// The last random track index is taken from PersistentData, so the random picker can avoid
		// repeating it. Without PersistentData the index stays 0.
		persistentData 						= FindObjectOfType(typeof(PersistentData)) as PersistentData;

		if (persistentData != null)
		{
			randomIndex = persistentData.randomIndex;
		}
	}
	
	void	OnEnable ()
	{

	}

	// Use this for initialization
	void 	Start () 
	{
		// A source is built only when its clip is assigned and no source is already set, so a
		// source assigned before Start is kept.
		if (raceCountDown != null && raceCountDownSource == null)
		{
			raceCountDownSource 		= CreateAudioSource (raceCountDown, false, false, raceCountDownVolume, raceCountDownPitch, Vector3.zero);
		}
		if (raceCheckPoint != null && raceCheckPointSource == null)
		{
			raceCheckPointSource 		= CreateAudioSource (raceCheckPoint, false, false, raceCheckPointVolume, raceCheckPointPitch, Vector3.zero);
		}
		if (raceWon != null && raceWonSource == null)
		{
			raceWonSource 				= CreateAudioSource (raceWon, false, false, raceWonVolume, raceWonPitch, Vector3.zero);
		}
		if (raceLost != null && raceLostSource == null)
		{
			raceLostSource 				= CreateAudioSource (raceLost, false, false, raceLostVolume, raceLostPitch, Vector3.zero);
		}
		if (raceStart != null && raceStartSource == null)
		{
			raceStartSource 			= CreateAudioSource (raceStart, false, false, raceStartVolume, raceStartPitch, Vector3.zero);
		}
		if (pointsEarned != null && pointsEarnedSource == null)
		{
			pointsEarnedSource 		= CreateAudioSource (pointsEarned, false, false, pointsEarnedVolume, pointsEarnedPitch, Vector3.zero);
		}

		// The music source is configured only when tracks are listed and PersistentData was found.
		// Otherwise it stays null and Update leaves music alone.
		if(backgroundMusics.Length != 0 && persistentData != null)
		{
			backgroundMusicSource							= GetComponent<AudioSource>();
			backgroundMusicSource.minDistance				= 4f;
			backgroundMusicSource.maxDistance				= 80f;
			backgroundMusicSource.volume 					= persistentData.musicVolume * backgroundMusicVolume;
			backgroundMusicSource.pitch 					= 1f;
			backgroundMusicSource.playOnAwake 				= false;
			backgroundMusicSource.loop 						= false;
			backgroundMusicSource.ignoreListenerVolume		= true;
		}

		if (backgroundMusicTitle != null)
		{
			backgroundMusicLabel	= backgroundMusicTitle.GetComponentInChildren<UILabel>();
			speakerSprite			= backgroundMusicTitle.GetComponentInChildren<UISprite>();
		}

	}

	void	PlayMusic ()
	{
		// If we want to randomize the music, then do it :)
		if (RandomizeBackgroundMusic)
		{
			// The loop redraws until the index differs from the last one. With 3 tracks and a last
			// index of 1, it stops on 0 or 2. With a single track, the loop is skipped and the old
			// index is reused.
			nextRandomIndex						= randomIndex;
			if (backgroundMusics.Length > 1)
			{
				while (nextRandomIndex == randomIndex)
					nextRandomIndex = UnityEngine.Random.Range(0, backgroundMusics.Length);
			}
			randomIndex = nextRandomIndex;

			if (persistentData != null)
				persistentData.randomIndex = randomIndex;
			musicIndex = randomIndex;
		}
		else
		{
			musicIndex = nextMusicIndex;
		}
		// Track entries are Resources paths. UnloadUnusedAssets then frees clips that nothing
		// references any more, such as the previous track.
		backgroundMusicSource.clip				= (AudioClip)Resources.Load(backgroundMusics[musicIndex]);
		Resources.UnloadUnusedAssets();

		// If our music name box is set in the scene, the we change is accordingly, and make it appear for a few seconds
		if (backgroundMusicTitle != null)
		{
			backgroundMusicTitle.SetActive(true);
			// The title shows the clip name with underscores turned into spaces, and the
			// five-second hide timer restarts.
			backgroundMusicLabel.text				= backgroundMusicSource.clip.name.Replace("_", " ");
			timer									= 0;
			timerStarted 							= true;
		}

		// Listen to the new song
		backgroundMusicSource.Play();
		// The counter advances in both modes, so it also counts random plays toward the
		// end-of-list check in Update.
		nextMusicIndex++;
	}

	void	Update ()
	{
		// If we have background musics loaded and the game is not paused, then manage the music
		if (backgroundMusicSource != null && AudioListener.pause == false)
		{
			if (persistentData.inGameMusic == true)
			{
				// Count the timer so the music title doesn't remain in the scene
				if (timerStarted)
				{
					timer += 1 * Time.deltaTime;
					if (timer >= 5)
					{
						if (backgroundMusicTitle != null)
						{
							backgroundMusicTitle.SetActive(false);
						}
						timerStarted = false;
					}
				}
				// If the music is not playing
				if (!backgroundMusicSource.isPlaying)
				{
					// If we listened to all our background musics, then replay the last one. (lazy way but works :p)
					if (nextMusicIndex == backgroundMusics.Length)
					{
						if (loopBackgroundMusic)
						{
							nextMusicIndex = backgroundMusics.Length - 1;
							PlayMusic();
						}
					}
					// Else, then play the next song
					else
					{
						PlayMusic();
					}
				}
			}
			else
			{
				// When in-game music is turned off, playback stops and the title is hidden.
				if(backgroundMusicSource.isPlaying)
				{
					backgroundMusicSource.Stop();
				}
				if (backgroundMusicTitle != null)
				{
					backgroundMusicTitle.SetActive(false);
				}
			}
		}
	}

	public void	OnSliderMusicVolumeChange()
	{
		if (backgroundMusicSource != null)
			backgroundMusicSource.volume = UIProgressBar.current.value * backgroundMusicVolume;
	}

	public void	OnSliderSoundsVolumeChange()
	{
		AudioListener.volume = UIProgressBar.current.value;
	}

	public void	OnCancelVolumeChange()
	{
		// The volumes stored in PersistentData are put back, which undoes a slider preview.
		if (backgroundMusicSource != null)
			backgroundMusicSource.volume = persistentData.musicVolume * backgroundMusicVolume;
		AudioListener.volume 				= persistentData.soundsVolume;
	}
}
