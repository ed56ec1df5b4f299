/*
 * Registers this object's AudioListener with the audio singleton, so one-shot sounds play at its
 * position.
 */
using UnityEngine;

public class GameEngineAudioSetAudioListener : MonoBehaviour 
{
	public void Awake()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.audioListener = GetComponent<AudioListener>();
	}
}
