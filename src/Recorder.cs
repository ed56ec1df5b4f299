/*
 * Records the registered transforms, sprite visibility, audio cues and frame timings into a ring
 * buffer of Defs.recordFrames slots, then replays them. Each frame, callers fill writePos with
 * Record and, if needed, RecordAudioClip, then call RecordNextFrame; past the end it wraps and
 * overwrites the oldest frame. Before playback, PlaybackNormalize rotates a wrapped buffer so
 * index 0 is the oldest frame. readPos can then step linearly from PlaybackRewind through
 * PlaybackNext or PlaybackPrev. SaveObjects and RestoreObjects keep one live pose outside the
 * buffer.
 */
using UnityEngine;
using System.Collections.Generic;

public class Recorder : MonoBehaviour
{
	public List<RecordObject> objects;
	public List<AudioSource> audioSources;

	/// <summary>
	/// Holds one optional clip per frame slot; null means no sound plays when that frame is
	/// replayed.
	/// </summary>
	private AudioSource[] audio = new AudioSource[Defs.recordFrames];
	private float[] audioVolume = new float[Defs.recordFrames];

	// 0.9.3 new stuff - we need times of each frame
	private float[] time = new float[Defs.recordFrames];
	private float[] frameTime = new float[Defs.recordFrames];

	public bool record;

	/// <summary>
	/// This is the slot the next Record call fills; before a wrap, frames 0 to writePos - 1 hold
	/// data.
	/// </summary>
	public int writePos;
	public int readPos;
	public int size;
	public bool wrapped;
	public bool playbackMode;

	public float lastDeltaTime;


	private void Awake()
	{
		objects = new List<RecordObject>();
		audioSources = new List<AudioSource>();
		Reset();
	}

	/// <summary>
	/// Binds the clip to the current write slot, reusing one AudioSource per distinct clip and
	/// adding a component only for a clip not seen before. A later call in the same frame
	/// overwrites the earlier one; null clips and zero volume are ignored.
	/// </summary>
	public void RecordAudioClip(AudioClip audioClip, float volume = 1.0f)
	{
		if(!audioClip || volume == 0) {
			return;
		}

		foreach(AudioSource source in audioSources) {
			if(source.clip == audioClip) {
				audio[writePos] = source;
				audioVolume[writePos] = volume;
				return;		// we have it in list
			}
		}

		AudioSource newSource = gameObject.AddComponent<AudioSource>();
		newSource.clip = audioClip;
		newSource.playOnAwake = false;
		newSource.loop = false;
		audioSources.Add(newSource);
		audio[writePos] = newSource;
		audioVolume[writePos] = volume;
	}

	public void AddObject(Transform transform, RecordObject.RecordFlags recordFlags = RecordObject.RecordFlags.RecordDefaults)
	{
		RecordObject o = new RecordObject();
		o.transform = transform;
		o.recordFlags = recordFlags;

		// The visibility array exists only when the flag is set and a SpriteRenderer is found, so
		// later code tests spriteRenderer instead of the flag.
		if((recordFlags & RecordObject.RecordFlags.RecordSpriteRendererActive) != 0) {
			o.spriteRenderer = transform.GetComponent<SpriteRenderer>();

			if(o.spriteRenderer != null) {
				o.spriteRendererActive = new bool[Defs.recordFrames];
			}
		}

		objects.Add(o);
	}

	/// <summary>
	/// Only the indices and slot 0's audio are cleared; old frame data stays in the arrays until
	/// recording overwrites it.
	/// </summary>
	public void Reset()
	{
		writePos = 0;
		readPos = 0;
		size = Defs.recordFrames;
		wrapped = false;
		lastDeltaTime = 0;
		audio[writePos] = null;
	}

	public void Record(float gameTime, float deltaTime)
	{
		foreach(RecordObject o in objects) {
			o.position[writePos] = o.transform.position;
			o.rotation[writePos] = o.transform.rotation;

			if(o.spriteRenderer != null) {
				o.spriteRendererActive[writePos] = o.spriteRenderer.enabled;
			}
		}

		// 0.9.3 - record times
		time[writePos] = gameTime;
		frameTime[writePos] = deltaTime;
	}

	public void RecordNextFrame()
	{
		writePos ++;

		if(writePos == size) {
			writePos = 0;
			wrapped = true;		// we went once through all indices..
		}

		// Clears audio left from the previous lap so the new frame stays silent unless
		// RecordAudioClip is called for it.
		audio[writePos] = null;
	}

	public void PlaybackCurrentAudioFrame()
	{
		if(audio[readPos] != null) {
			audio[readPos].volume = audioVolume[readPos];
			audio[readPos].Play();
		}
	}

	public void PlaybackCurrentFrame()
	{
		foreach(RecordObject o in objects) {
			o.transform.position = o.position[readPos];
			o.transform.rotation = o.rotation[readPos];

			if(o.spriteRenderer != null) {
				o.spriteRenderer.enabled = o.spriteRendererActive[readPos];
			}
		}
	}

	/// <summary>
	/// Only after a wrap, this rotates every buffer so the oldest frame, sitting at writePos, lands
	/// at index 0. Example with size 5 and writePos 2: the new order is old slots 2, 3, 4, 0, 1.
	/// writePos then becomes size - 1, the last index PlaybackNext can reach.
	/// </summary>
	public void PlaybackNormalize()
	{
		if(!wrapped) {
			return;
		}

		int newSize = writePos;		// this is since which frame we need to start

		foreach(RecordObject o in objects) {
			Vector3[] posTemp = new Vector3[Defs.recordFrames];
			Quaternion[] rotTemp = new Quaternion[Defs.recordFrames];
			bool[] spriteTemp = null;

			if(o.spriteRenderer != null) {
				spriteTemp = new bool[Defs.recordFrames];
			}

			for(int i = 0; i < size; i ++) {
				posTemp[i] = o.position[(newSize + i) % size];
				rotTemp[i] = o.rotation[(newSize + i) % size];

				if(o.spriteRenderer != null) {
					spriteTemp[i] = o.spriteRendererActive[(newSize + i) % size];
				}
			}

			o.position = posTemp;
			o.rotation = rotTemp;

			if(o.spriteRenderer != null) {
				o.spriteRendererActive = spriteTemp;
			}
		}

		// deal with audio as well
		AudioSource[] tempAudio = new AudioSource[Defs.recordFrames];
		float[] tempAudioVolume = new float[Defs.recordFrames];

		// 0.9.3 - deal with times as well
		float[] tempTime = new float[Defs.recordFrames];
		float[] tempFrameTime = new float[Defs.recordFrames];

		for(int i = 0; i < size; i ++) {
			tempAudio[i] = audio[(newSize + i) % size];
			tempAudioVolume[i] = audioVolume[(newSize + i) % size];
			tempTime[i] = time[(newSize + i) % size];
			tempFrameTime[i] = frameTime[(newSize + i) % size];
		}

		audio = tempAudio;
		audioVolume = tempAudioVolume;

		// 0.9.3
		time = tempTime;
		frameTime = tempFrameTime;

		writePos = size - 1;
	}

	public void PlaybackPrev()
	{
		if(readPos > 0) {
			readPos --;
		}

		PlaybackCurrentFrame();
		PlaybackCurrentAudioFrame();
	}

	public void PlaybackStopAllAudioClips()
    {
        foreach (var source in audioSources)
        {
            source.Stop();
        }
    }

    public void PlaybackMuteAllAudioClips()
	{
        foreach (var source in audioSources)
        {
            source.volume = 0;
        }
	}

	/// <summary>
	/// Returns true with nextTime 0 once readPos is at the last playable frame; otherwise nextTime
	/// is the delta recorded with the current frame.
	/// </summary>
	public bool PlaybackGetDelayOfFrame(out float nextTime)
	{
		bool switchUpdateRate = false;
		nextTime = 0;

		if(wrapped) {
			if(readPos >= writePos) {
				switchUpdateRate = true;
			}
		} else if(readPos >= writePos - 1) {
			switchUpdateRate = true;
		}

		if(switchUpdateRate) {
			return true;
		}
		
		nextTime = frameTime[readPos];
		
		return false;
	}

	// returns true when the end of the recording is reached
	public bool PlaybackNext(bool autoPlayback = false)
	{
		// Advances one frame unless already at the end, and reapplies the current frame either
		// way; audio plays only during auto playback.
		bool switchUpdateRate = false;

		if(wrapped) {
			if(readPos < writePos) {
				readPos ++;
			} else {
				switchUpdateRate = true;
			}
		} else if(readPos < writePos - 1) {
			readPos ++;
		} else {
			switchUpdateRate = true;
		}

		PlaybackCurrentFrame();

		if(autoPlayback) {
			PlaybackCurrentAudioFrame();
		}

		return switchUpdateRate;
	}

	public float PlaybackGameTime()
	{
		return time[readPos];
	}

	public float PlaybackGameTime(int frame)
	{
		return time[frame];
	}

	public void PlaybackRewind()
	{
		readPos = 0;
		PlaybackCurrentFrame();
		PlaybackCurrentAudioFrame();
	}

	/// <summary>
	/// Clamps to writePos as an upper bound and applies the frame without playing its audio.
	/// </summary>
	public void PlaybackSeek(int position)
	{
		if(position > writePos) {
			position = writePos;
		}

		readPos = position;
		PlaybackCurrentFrame();
	}

	public int PlaybackPosition()
	{
		return readPos;
	}

	public int PlaybackSize()
	{
		int frames = writePos - 1;

		if(frames < 0) {
			frames = 0;
		}

		return frames;
	}

	/// <summary>
	/// Counts recorded frames: writePos - 1 before a wrap, clamped at 0, or the full buffer size
	/// after one. Example: writePos 7 unwrapped gives 6.
	/// </summary>
	public int RecordSize()
	{
		int frames;

		if(!wrapped) {
			frames = this.writePos - 1;
		} else {
			frames = size;
		}

		if(frames < 0) {
			frames = 0;
		}

		return frames;
	}

	/// <summary>
	/// Snapshots the live pose, plus Rigidbody velocities for objects flagged SavePhysics, for
	/// RestoreObjects to put back; recorded frames are untouched.
	/// </summary>
	public void SaveObjects()
	{
		foreach(RecordObject o in objects) {
			o.savedPosition = o.transform.position;
			o.savedRotation = o.transform.rotation;

			if((o.recordFlags & RecordObject.RecordFlags.SavePhysics) != 0) {
				if(o.transform.GetComponent<Rigidbody>()) {
					o.savedPhysicsAngularVelocity = o.transform.GetComponent<Rigidbody>().angularVelocity;
					o.savedPhysicsVelocity = o.transform.GetComponent<Rigidbody>().velocity;
				}
			}
		}
	}

	public void RestoreObjects()
	{
		foreach(RecordObject o in objects) {
			o.transform.position = o.savedPosition;
			o.transform.rotation = o.savedRotation;

			if((o.recordFlags & RecordObject.RecordFlags.SavePhysics) != 0) {
				if(o.transform.GetComponent<Rigidbody>()) {
					o.transform.GetComponent<Rigidbody>().angularVelocity = o.savedPhysicsAngularVelocity;
					o.transform.GetComponent<Rigidbody>().velocity = o.savedPhysicsVelocity;
				}
			}
		}
	}
}
