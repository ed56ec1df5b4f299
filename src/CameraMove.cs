using UnityEngine;

/// <summary>
/// Moves the camera it sits on: it follows an object (its x plus a shift, at a height and depth)
/// looking the way it looked at the start, or blends over to another camera's transform, and it
/// shakes on demand. Nothing moves while the replay plays the recorded camera back.
/// </summary>
public class CameraMove : MonoBehaviour
{
	/// <summary>
	/// The resting place: x is the shift from the followed object, y the height, z the depth.
	/// </summary>
	public Vector3 basePos = new Vector3(0, 24, -52);
	/// <summary>
	/// How fast the camera closes on its place, per second.
	/// </summary>
	public float followSpeed = 3;
	public GameObject follow;
	
	private Vector3 offset;
	private Quaternion baseRotation;
	private Transform target;
	private Vector3 fromPosition;
	private Quaternion fromRotation;
	private float delay;
	private float duration;
	private float blendTime;
	private float shake;
	private Vector3 shakeOffset;
	
	void Start()
	{
		baseRotation = transform.rotation;
	}
	
	public void Follow(GameObject target, float x, float y, float z)
	{
		follow = target;
		offset.Set(x, y, z);
		this.target = null;
	}
	
	/// <summary>
	/// After delay seconds the camera blends to the target's position and rotation in duration
	/// seconds and stays there until the next Follow.
	/// </summary>
	public void TransformTo(Transform target, float delay, float duration)
	{
		follow = null;
		this.target = target;
		this.delay = delay;
		this.duration = duration;
		blendTime = 0;
		fromPosition = transform.position - shakeOffset;
		fromRotation = transform.rotation;
	}
	
	public void Shake(float amount)
	{
		shake = amount;
	}
	
	void LateUpdate()
	{
		if(Game.playbackModeActive)
			return;
		
		Vector3 position = transform.position - shakeOffset;
		if(target != null)
		{
			blendTime += Time.deltaTime;
			if(blendTime >= delay)
			{
				float t = duration > 0 ? Mathf.SmoothStep(0, 1, (blendTime - delay) / duration) : 1;
				position = Vector3.Lerp(fromPosition, target.position, t);
				transform.rotation = Quaternion.Slerp(fromRotation, target.rotation, t);
			}
		}
		else if(follow != null)
		{
			float t = 1 - Mathf.Exp(-followSpeed * Time.deltaTime);
			position = Vector3.Lerp(position, new Vector3(follow.transform.position.x + offset.x, offset.y, offset.z), t);
			transform.rotation = Quaternion.Slerp(transform.rotation, baseRotation, t);
		}
		
		// A shake of 2 fades out in half a second.
		shake = Mathf.Max(0, shake - Time.deltaTime * 4);
		shakeOffset = new Vector3(Mathf.Sin(Time.time * 61), Mathf.Sin(Time.time * 47), 0) * shake * 0.1f;
		transform.position = position + shakeOffset;
	}
}
