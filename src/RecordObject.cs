/*
 * Holds the state Recorder keeps for one tracked object. That state is a Transform, fixed-length
 * position and rotation arrays sized by Defs.recordFrames, and an optional sprite-visibility
 * array. It also keeps one saved pose with physics velocities for restoring later.
 */
using UnityEngine;

public class RecordObject
{
	public enum RecordFlags
	{
		RecordNone = 0,
		RecordPosition = 1,
		RecordRotation = 2,
		SavePhysics = 4,
		RecordEnabled = 8,
		RecordSpriteRendererActive = 16,
		RecordOrientation = 32,
		RecordScale = 64,
		RecordDefaults = RecordFlags.RecordPosition | RecordRotation,
		RecordPrefabDefaults = RecordDefaults | RecordEnabled,
	}
	
	public RecordFlags recordFlags;

	public Transform transform;
    public Vector3[] position = new Vector3[Defs.recordFrames];
	public Quaternion[] rotation = new Quaternion[Defs.recordFrames];
    public bool[] spriteRendererActive;

	public Vector3 savedPosition;
	public Quaternion savedRotation;

	public Vector3 savedPhysicsVelocity;
	public Vector3 savedPhysicsAngularVelocity;

	public bool active;

	public SpriteRenderer spriteRenderer;
}
