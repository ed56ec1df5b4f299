/*
 * Owns the game's volume and mute state and plays music and one-shot sounds. The two mute flags
 * are saved to storage whenever they are set, and Awake reloads them through the same setters.
 * Background music fades by having SetBackGroundMusicVolume store a target, and Update step the
 * volume toward it each frame until it reaches the target. One-shot sounds go to the UI source, to
 * the registered listener's position or to the origin, with the time scale set to 1 while the
 * sound starts. A storage-reset handler carries both mute settings into the new property list.
 */
using UnityEngine;
using System.Collections;

[PrefabAttribute]
public class GameEngineAudio : GameEngineSingleton<GameEngineAudio>
{
    /// <summary>
    /// Backing fields for the properties below; write through the properties so the listener volume
    /// and storage stay in step.
    /// </summary>
    private bool _muteAllAudio = false;
    private bool _muteMusic = false;

    public bool muteAllAudio
    {
        get
        {
            return _muteAllAudio;
        }
        set
        {
            _muteAllAudio = value;
            // Muting all audio sets the global listener volume to 0, which silences every source,
            // not just music.
            AudioListener.volume = _muteAllAudio == true ? 0f : 1f;
            GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("MuteAllAudio", _muteAllAudio);
        }
    }

    public bool muteMusic
    {
        get
        {
            return _muteMusic;
        }
        set
        {
            _muteMusic = value;
            // Changing this does not stop music already playing; it only blocks the next
            // PlayBackgroundMusic call.
            GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("MuteMusic", _muteMusic);
        }
    }
    public bool canPlayBackgroundMusic
    {
        get
        {
            // Music may start only when neither flag is set.
            return _muteMusic == false && _muteAllAudio == false;
        }
    }

    public AudioClip clickSound = null;
    public AudioSource audioSourceBackground = null;
    public AudioSource audioSourceUI = null;
    public AudioListener audioListener = null;

    // background music fading
    private bool audioFade = false;
    /// <summary>
    /// Fade state: target volume, duration in seconds, direction, and the total change from the
    /// volume at the start of the fade.
    /// </summary>
    private float audioFadeTarget;
    private float audioFadeTime;
    private bool audioFadeUp;
    private float audioFadeDiff;

    void Awake()
    {
        // Loads through the setters, which also apply the listener volume and write the values
        // back to storage.
        muteAllAudio = GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("MuteAllAudio", false);
        muteMusic = GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("MuteMusic", false);
        // Subscribes so a storage reset keeps the user's mute choices.
        GameEngineStorage.onResetStorage += OnResetStorage;
    }

    public void PlayBackgroundMusic()
    {
        if (canPlayBackgroundMusic == true)
        {
            audioSourceBackground.Play();
        }
    }

    public void StopBackgroundMusic()
    {
        audioSourceBackground.Stop();
    }

    public bool IsBackgroundMusicPlaying()
    {
        return audioSourceBackground.isPlaying;
    }

    public void Update()
    {
        if (audioFade == true)
        {
            // The step is the total change times deltaTime divided by fadeTime, so the fade takes
            // fadeTime seconds: from 0 to 1 with fadeTime 2, each second adds 0.5, and the fade
            // ends in two seconds.
            float volume = audioSourceBackground.volume + audioFadeDiff * Time.deltaTime / audioFadeTime;
            // Clamps any overshoot to the target and ends the fade, in whichever direction it
            // runs.
            if (audioFadeUp == true && volume > audioFadeTarget)
            {
                volume = audioFadeTarget;
                audioFade = false;
            }
            else if (audioFadeUp == false && volume < audioFadeTarget)
            {
                volume = audioFadeTarget;
                audioFade = false;
            }
            audioSourceBackground.volume = volume;
        }
    }

    /// <summary>
    /// A fadeTime of 0 sets the volume at once and cancels any running fade; otherwise Update moves
    /// it. From 0.2 to 0.8 over 3 seconds the change is 0.6, so the volume rises 0.2 per second.
    /// </summary>
    public void SetBackGroundMusicVolume(float volume, float fadeTime = 0f)
    {
        if (fadeTime == 0f)
        {
            // normal
            audioFade = false;
            audioSourceBackground.volume = volume;
        }
        else
        {
            audioFade = true;
            audioFadeTarget = volume;
            audioFadeTime = fadeTime;
            audioFadeDiff = volume - audioSourceBackground.volume;

            // A change of exactly 0 counts as a downward fade.
            if (audioFadeDiff > 0f)
            {
                audioFadeUp = true;
            }
            else
            {
                audioFadeUp = false;
            }
        }
    }

    public void PlayOneShot(AudioClip clip, bool useUIAudioSource = false)
    {
        // on pause listeners don't work, make sure the timescale is set
        float timeScale = Time.timeScale;
        // The old time scale is saved first and put back after the sound starts.
        Time.timeScale = 1f;

        // play the sound
        if (useUIAudioSource == true && audioSourceUI != null)
        {
            audioSourceUI.PlayOneShot(clip);
        }
        else if (audioListener != null)
        {
            // Without the UI source, the clip plays at the registered listener's position, or at
            // the origin if none is registered.
            AudioSource.PlayClipAtPoint(clip, audioListener.transform.position);
        }
        else
        {
            AudioSource.PlayClipAtPoint(clip, Vector3.zero);
        }

        // restore timescale
        Time.timeScale = timeScale;
    }

    /// <summary>
    /// The immediate path uses the non-UI route; the default path waits one frame and then prefers
    /// the UI source.
    /// </summary>
    public void Click(bool forceImmediately = false)
    {
        if (forceImmediately)
        {
            PlayOneShot(clickSound);
        }
        else
        {
            StartCoroutine(ClickCoroutine());
        }
    }

    private IEnumerator ClickCoroutine()
    {
        // wait a frame, due to a Unity bug
        yield return null;

        // play it
        PlayOneShot(clickSound, true);
    }

    /// <summary>
    /// Copies both mute flags from the old list into the new one, defaulting to unmuted if missing.
    /// </summary>
    public void OnResetStorage(GameEnginePropertyList plist, GameEnginePropertyList old)
    {
        plist.setBool("MuteAllAudio", old.getBool("MuteAllAudio", false));
        plist.setBool("MuteMusic", old.getBool("MuteMusic", false));

    }
}
