using UnityEngine;

/// <summary>
/// The basketball. Court coordinates as Game uses them: x along the court, z across it, y up;
/// the rings hang at (±Game.BASKETX, Game.BASKETY, 0) and team 1 scores at +x. The ball flies
/// under gravity, bounces on the floor, hits rings and boards, and drops through a ring for a goal.
/// While a hand holds it (fixedPos) it sits there; the holding Stick sets it every frame.
/// </summary>
public class Ball : MonoBehaviour
{
	public float x;
	public float y;
	public float z;
	/// <summary>Direction of flight on the floor plane (x, 0, z), normalized.</summary>
	public Vector3 dir = new Vector3(1, 0, 0);
	public float speed;
	/// <summary>Vertical speed with the sign turned: below zero while the ball rises.</summary>
	public float accY;
	/// <summary>Seconds since the ball was last let go.</summary>
	public float flyTime;
	/// <summary>Where the ball will be in the next frames: [i] is i frames (1/60 s) ahead.</summary>
	public Vector3[] preview = new Vector3[PREVIEWFRAMES];

	public bool isGoal;
	public bool hitRing;
	public bool bounce;
	public bool dunking;
	public bool isShotOnGoal;

	public Transform shadow;
	public AudioClip audioClipBallStop;

	public const int PREVIEWFRAMES = 64;
	private const int SUBSTEPS = 4;
	private const float GRAVITY = 9.81f;
	// The jump-ball toss floats up slowly, so the two jumpers can meet it while it still rises.
	private const float TOSSGRAVITY = 1.15f;
	// setAcceleration values are in game units; this turns them into metres per second.
	private const float ACCELERATIONTOSPEED = 0.105f;
	private const float FLOORBOUNCE = 0.72f;
	private const float FLOORGRIP = 0.85f;
	private const float MINBOUNCESPEED = 0.9f;
	private const float ROLLDAMPING = 0.8f;
	private const float RINGBOUNCE = 0.55f;
	private const float BOARDBOUNCE = 0.6f;
	// The board stands this far behind the ring centre and is this wide and high.
	private const float BOARDGAP = Game.BASKETRING_R + 0.15f;
	private const float BOARDHALFWIDTH = 0.9f;
	private const float BOARDBOTTOM = Game.BASKETY - 0.15f;
	private const float BOARDTOP = Game.BASKETY + 1.05f;
	private const float NETDAMPING = 5f;
	// Shots: flight time grows with the distance; the error moves the aim point this far (m per
	// unit of error) from the ring centre.
	private const float SHOTTIME = 0.6f;
	private const float SHOTTIMEPERMETRE = 0.085f;
	private const float SHOTMISS = 2f;
	// Passes: speed on the floor plane grows with the force.
	private const float PASSSPEED = 5f;
	private const float PASSSPEEDFORCE = 10f;
	private const float PASSMINTIME = 0.35f;
	private const float DUNKSPEED = 2.5f;

	private Vector3 velocity;
	private bool held;
	private int heldFrame;
	private bool tossed;
	private Vector3 spinAxis = Vector3.forward;
	private float spinSpeed;
	private Quaternion orientation = Quaternion.identity;
	private bool playback;

	/// <summary>
	/// The hand position while a hand holds the ball, else zero. The holder sets it every frame;
	/// a hand that stops setting it lets the ball drop. Setting zero lets it go.
	/// </summary>
	public Vector3 fixedPos
	{
		get { return held ? new Vector3(x, y, z) : Vector3.zero; }
		set
		{
			if(value == Vector3.zero)
			{
				held = false;
				return;
			}
			if(!held)
				LetGo();
			held = true;
			heldFrame = Time.frameCount;
			x = value.x;
			y = value.y;
			z = value.z;
			velocity = Vector3.zero;
		}
	}

	public void reset(float x, float y, float z)
	{
		LetGo();
		this.x = x;
		this.y = Mathf.Max(y, Game.BALL_R);
		this.z = z;
		velocity = Vector3.zero;
		UpdatePreview();
	}

	/// <summary>Knocks the ball loose with this push (game units).</summary>
	public void setAcceleration(float x, float y, float z)
	{
		LetGo();
		velocity = new Vector3(x, y, z) * ACCELERATIONTOSPEED;
		spinAxis = new Vector3(z, 0, -x);
		spinSpeed = velocity.magnitude * 200;
	}

	/// <summary>The referee's jump-ball toss: the ball spins and floats up slowly.</summary>
	public void setKickOffRotation()
	{
		tossed = true;
		spinAxis = Vector3.forward;
		spinSpeed = 360;
	}

	/// <summary>A pass that lands on the floor at (x, z); more force flies faster and flatter.</summary>
	public void passTo(float x, float z, float force)
	{
		LetGo();
		float dx = x - this.x;
		float dz = z - this.z;
		float dist = Mathf.Sqrt(dx * dx + dz * dz);
		float t = Mathf.Max(dist / (PASSSPEED + PASSSPEEDFORCE * force), PASSMINTIME);
		velocity = new Vector3(dx / t, (Game.BALL_R - y) / t + 0.5f * GRAVITY * t, dz / t);
		spinAxis = new Vector3(dz, 0, -dx);
		spinSpeed = 400;
	}

	/// <summary>
	/// A shot at the ring on the side of direction (-1 or 1). Error 0 drops through the ring
	/// centre; the aim point moves error * SHOTMISS metres away from it in a random direction.
	/// </summary>
	public void shotTo(int direction, float error)
	{
		LetGo();
		Vector3 ring = new Vector3(direction * Game.BASKETX, Game.BASKETY, 0);
		Vector3 along = new Vector3(ring.x - x, 0, ring.z - z);
		along = along.magnitude > 0.01f ? along.normalized : new Vector3(direction, 0, 0);
		Vector3 side = new Vector3(-along.z, 0, along.x);
		float miss = error * SHOTMISS;
		float angle = UnityEngine.Random.Range(0f, Mathf.PI * 2);
		Vector3 target = ring + along * (Mathf.Cos(angle) * miss) + side * (Mathf.Sin(angle) * miss);
		float dx = target.x - x;
		float dz = target.z - z;
		float t = SHOTTIME + SHOTTIMEPERMETRE * Mathf.Sqrt(dx * dx + dz * dz);
		velocity = new Vector3(dx / t, (target.y - y + 0.5f * GRAVITY * t * t) / t, dz / t);
		isShotOnGoal = true;
		spinAxis = new Vector3(-along.z, 0, along.x);
		spinSpeed = -500;
	}

	/// <summary>A dunk: the hand pushes the ball down through the ring at (ringX, ringZ).</summary>
	public void putThrough(float ringX, float ringZ)
	{
		LetGo();
		x = ringX;
		y = Game.BASKETY + Game.BALL_R + 0.05f;
		z = ringZ;
		velocity = new Vector3(0, -DUNKSPEED, 0);
		dunking = true;
	}

	public void OnPlayback(bool playbackMode)
	{
		playback = playbackMode;
	}

	private void LetGo()
	{
		held = false;
		tossed = false;
		flyTime = 0;
		isGoal = false;
		hitRing = false;
		bounce = false;
		dunking = false;
		isShotOnGoal = false;
	}

	void Update()
	{
		if(playback)
			return;

		float deltaTime = Time.deltaTime;
		// A hand that did not set fixedPos in this or the last frame no longer holds the ball.
		if(held && Time.frameCount - heldFrame > 1)
			held = false;

		flyTime += deltaTime;
		if(held)
			velocity = Vector3.zero;
		else if(deltaTime > 0)
		{
			Vector3 pos = new Vector3(x, y, z);
			for(int i = 0; i < SUBSTEPS; i++)
				Step(ref pos, ref velocity, deltaTime / SUBSTEPS, true);
			x = pos.x;
			y = pos.y;
			z = pos.z;
			if(spinAxis.sqrMagnitude > 0.000001f)
				orientation = Quaternion.AngleAxis(spinSpeed * deltaTime, spinAxis) * orientation;
		}

		speed = velocity.magnitude;
		accY = -velocity.y;
		Vector3 flat = new Vector3(velocity.x, 0, velocity.z);
		if(flat.magnitude > 0.01f)
			dir = flat.normalized;
		UpdatePreview();
	}

	void LateUpdate()
	{
		if(playback)
			return;
		transform.position = new Vector3(x, y, z);
		transform.rotation = orientation;
		if(shadow != null)
			shadow.position = new Vector3(x, 0.01f, z);
	}

	private void UpdatePreview()
	{
		Vector3 pos = new Vector3(x, y, z);
		Vector3 vel = held ? Vector3.zero : velocity;
		preview[0] = pos;
		for(int i = 1; i < preview.Length; i++)
		{
			if(!held)
			{
				for(int s = 0; s < SUBSTEPS; s++)
					Step(ref pos, ref vel, 1f / 60 / SUBSTEPS, false);
			}
			preview[i] = pos;
		}
	}

	/// <summary>One physics step; live steps (not the preview) also set the event flags.</summary>
	private void Step(ref Vector3 pos, ref Vector3 vel, float dt, bool live)
	{
		Vector3 prev = pos;
		vel.y -= (tossed ? TOSSGRAVITY : GRAVITY) * dt;
		pos += vel * dt;

		if(pos.y < Game.BALL_R)
		{
			pos.y = Game.BALL_R;
			if(vel.y < -MINBOUNCESPEED)
			{
				vel.y = -vel.y * FLOORBOUNCE;
				vel.x *= FLOORGRIP;
				vel.z *= FLOORGRIP;
				if(live)
				{
					bounce = true;
					isShotOnGoal = false;
					tossed = false;
				}
			}
			else if(vel.y < 0)
				vel.y = 0;
		}
		if(pos.y <= Game.BALL_R && vel.y == 0)
		{
			// Rolling on the floor.
			float damping = Mathf.Max(0, 1 - ROLLDAMPING * dt);
			vel.x *= damping;
			vel.z *= damping;
		}

		HitBasket(ref pos, ref vel, prev, -1, dt, live);
		HitBasket(ref pos, ref vel, prev, 1, dt, live);
	}

	private void HitBasket(ref Vector3 pos, ref Vector3 vel, Vector3 prev, int side, float dt, bool live)
	{
		Vector3 ring = new Vector3(side * Game.BASKETX, Game.BASKETY, 0);

		// Ring: the ball against the nearest point of the ring circle.
		float dx = pos.x - ring.x;
		float dz = pos.z - ring.z;
		float flat = Mathf.Sqrt(dx * dx + dz * dz);
		Vector3 ringPoint = flat > 0.0001f
			? new Vector3(ring.x + dx / flat * Game.BASKETRING_R, ring.y, ring.z + dz / flat * Game.BASKETRING_R)
			: new Vector3(ring.x + Game.BASKETRING_R, ring.y, ring.z);
		Vector3 off = pos - ringPoint;
		float dist = off.magnitude;
		if(dist < Game.BALL_R && dist > 0.00001f)
		{
			Vector3 normal = off / dist;
			pos = ringPoint + normal * Game.BALL_R;
			float into = Vector3.Dot(vel, normal);
			if(into < 0)
				vel -= normal * into * (1 + RINGBOUNCE);
			if(live)
				hitRing = true;
		}

		// Board: its front face, hit from the court side.
		float boardX = Game.BASKETX + BOARDGAP - Game.BALL_R;
		if(pos.x * side > boardX && prev.x * side <= boardX + 0.05f && Mathf.Abs(pos.z) < BOARDHALFWIDTH
			&& pos.y > BOARDBOTTOM && pos.y < BOARDTOP)
		{
			pos.x = boardX * side;
			if(vel.x * side > 0)
				vel.x = -vel.x * BOARDBOUNCE;
			if(live)
				hitRing = true;
		}

		// Goal: the centre passes down through the ring; the net slows it.
		dx = pos.x - ring.x;
		dz = pos.z - ring.z;
		flat = Mathf.Sqrt(dx * dx + dz * dz);
		if(flat < Game.BASKETRING_R)
		{
			if(live && prev.y >= ring.y && pos.y < ring.y && vel.y < 0)
				isGoal = true;
			if(pos.y < ring.y && pos.y > ring.y - Game.BASKETNET_DY)
			{
				float damping = Mathf.Max(0, 1 - NETDAMPING * dt);
				vel.x *= damping;
				vel.z *= damping;
			}
		}
	}
}
