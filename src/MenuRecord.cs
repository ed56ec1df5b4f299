using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The replay: while open the game is paused and the recorder plays the recorded frames back at
/// their own pace, with their sounds, from the oldest to the newest; closing puts every object
/// back where it was.
/// </summary>
public class MenuRecord : Menu
{
	public Game game;
	public Text labelTime;
	
	private bool playing;
	private float wait;
	
	public void OnPlayback(bool playback)
	{
		if(playback == playing)
			return;
		playing = playback;
		if(playback)
		{
			Game.SetPause(true);
			game.OnPlayback(true);
			Game.recorder.PlaybackNormalize();
			Game.recorder.PlaybackRewind();
			wait = 0;
		}
		else
		{
			Game.recorder.PlaybackStopAllAudioClips();
			game.OnPlayback(false);
		}
	}
	
	void Update()
	{
		if(!playing)
			return;
		wait += Time.unscaledDeltaTime;
		float delay;
		while(!Game.recorder.PlaybackGetDelayOfFrame(out delay) && wait >= delay)
		{
			wait -= delay;
			Game.recorder.PlaybackNext(true);
		}
		int time = (int)Game.recorder.PlaybackGameTime();
		labelTime.text = string.Format("REPLAY {0}:{1:00}", time / 3600, time % 3600 / 60);
	}
}
