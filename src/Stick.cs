using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One stick figure: a player (KI 0..9), a cheerleader (100..) or the referee (200). Game sets
/// where it runs to (runTo) and starts its actions (do*); the stick's own Update advances its
/// timers, runs the current action, moves pos3d toward runTo, turns, places its transform and right
/// hand, and keeps a held ball in that hand. With no animation clips, the hand height comes from
/// the pose: at the hip standing or dribbling, overhead and rising with the jump in shots and jumps.
/// </summary>
public class Stick : MonoBehaviour
{
	public int KI;
	public Game.Team team;
	public Game.Role role;
	public bool active;

	public float life;
	/// <summary>Seconds since the current action started.</summary>
	public float timer;
	public float timerEvalRun;
	public float timerDefend;

	public Vector3 pos3d;
	public Vector3 runTo;
	public Vector3 basePosDef;
	public Vector3 basePosOff;
	/// <summary>Facing in degrees on the floor plane: 0 looks along +x, 90 along -z.</summary>
	public float rot3d;
	public float rot3dnow;
	public bool rotationFixed;
	/// <summary>Direction of the last run step (x, z).</summary>
	public Vector2 runDir = new Vector2(1, 0);
	public float speed = 1;
	/// <summary>Distance run in the last frame, in metres per 1/60 s.</summary>
	public float curSpeed;
	public bool dontMove;
	public bool dontRun;
	public bool dontWalk;

	public bool holdingBall;
	public bool defend;
	public float interceptCnt;

	// Action states, non-zero while the action runs.
	public int shot;
	public int dunk;
	public int pass;
	public int receive;
	public int kickoffJump;
	public int blockJump;
	public int steal;

	public Transform visualParts;
	public Transform arrow;
	public Transform control;
	public AnimatedCharacter animatedCharacter;
	public List<DunkDefinition> rewardedDunks = new List<DunkDefinition>();

	// Run speeds in m/s, scaled by speed.
	private const float WALKSPEED = 2.2f;
	private const float RUNSPEED = 4.2f;
	private const float SPRINTSPEED = 5.4f;
	private const float AIRSPEED = 1.6f;
	private const float TURNSPEED = 720f;
	private const float JUMPGRAVITY = 9.81f;

	// Right hand heights (m above the body's feet) and offsets from the body.
	private const float HANDHIP = 0.75f;
	private const float HANDCHEST = 1.1f;
	private const float HANDOVERHEAD = 1.8f;
	private const float HANDDOWN = 0.25f;
	private const float HANDFORWARD = 0.2f;
	private const float HANDSIDE = 0.25f;
	// A player picks up a ball of its own within this distance.
	private const float REACH = Game.BLOCKX * 0.6f;

	// Jump shot: the hand comes up to overhead, then the jump lifts it to Game.BALLBESTSHOT_Y at
	// SHOTTOP seconds, the best release.
	private const float SHOTTOP = 0.65f;
	private const float SHOTEND = 0.2f;
	private const float KICKOFFTAKEOFF = 0.1f;
	private const float KICKOFFJUMP = 1.1f;
	private const float BLOCKTAKEOFF = 0.06f;
	private const float BLOCKJUMP = 0.9f;
	private const float RECEIVEJUMP = 0.35f;
	private const float RECEIVETIME = 0.6f;
	private const float PASSTIME = 0.35f;
	private const float THROWINTIME = 0.5f;
	private const float STEALTIME = 0.5f;
	private const float REFTHROWUPTIME = 1f;
	private const float FAINTTIME = 2f;
	private const float TRIPTIME = 1.4f;
	// Dunk: the hand reaches this far in front of the body and this high over the ring.
	private const float DUNKREACH = 0.35f;
	private const float DUNKOVERRING = 0.35f;

	private enum Action
	{
		None,
		Shot,
		Dunk,
		Pass,
		Throwin,
		Receive,
		KickoffJump,
		BlockJump,
		Steal,
		RefThrowUp,
		Faint,
		Trip,
		Dance,
		Chear,
	}

	private Action action;
	private int style;
	private bool extra;
	private bool force;
	private bool down;
	private float jumpY;
	private float jumpSpeed;
	private float takeoff;
	private float holdTime;
	private Vector3 dunkFrom;
	private Vector3 dunkTo;
	private Vector3 ring;
	private float hangY;
	private float handY = HANDHIP;
	private float handForward = HANDFORWARD;
	private float handSide = HANDSIDE;
	private bool playback;
	private Game game;
	private Ball ball;

	public void doStand()
	{
		Begin(Action.None);
	}

	/// <summary>Starts a dance in this style; a stick that already dances goes on with its dance.</summary>
	public void doDance(int style)
	{
		if(action == Action.Dance)
			return;
		Begin(Action.Dance);
		this.style = style;
	}

	public void doChear(int type)
	{
		if(action == Action.Chear)
			return;
		Begin(Action.Chear);
		style = type;
	}

	public void doFaint()
	{
		Begin(Action.Faint);
		down = true;
	}

	public void doTrip(bool fall)
	{
		Begin(Action.Trip);
		down = fall;
	}

	public void doRefThrowUp()
	{
		Begin(Action.RefThrowUp);
	}

	public void doKickoffJump()
	{
		Begin(Action.KickoffJump);
		kickoffJump = 1;
		Jump(KICKOFFTAKEOFF, KICKOFFJUMP);
	}

	public void doThrowin()
	{
		Begin(Action.Throwin);
		pass = 1;
	}

	public void doShot(bool force)
	{
		Begin(Action.Shot);
		shot = 1;
		this.force = force;
		float height = Game.BALLBESTSHOT_Y - HANDOVERHEAD;
		Jump(SHOTTOP - Mathf.Sqrt(2 * height / JUMPGRAVITY), height);
	}

	/// <summary>The ball leaves the hand; the jump goes on to the landing.</summary>
	public void doShotRelease()
	{
		if(shot != 0)
			shot = 2;
	}

	public void doDunk()
	{
		Begin(Action.Dunk);
		dunk = 1;
		ring = new Vector3(runTo.x, 0, runTo.z);
		dunkFrom = pos3d;
		Vector3 toRing = ring - pos3d;
		toRing.y = 0;
		Vector3 along = toRing.magnitude > 0.01f ? toRing.normalized : new Vector3(Mathf.Sign(ring.x), 0, 0);
		dunkTo = ring - along * DUNKREACH;
		rot3d = rot3dnow = Mathf.Atan2(-along.z, along.x) * Mathf.Rad2Deg;
		hangY = Game.BASKETY + DUNKOVERRING - HANDOVERHEAD;
	}

	public void doPass()
	{
		Begin(Action.Pass);
		pass = 1;
	}

	public void doReceive(bool extra)
	{
		Begin(Action.Receive);
		receive = 1;
		this.extra = extra;
		holdTime = -1;
		if(extra)
			Jump(0, RECEIVEJUMP);
	}

	public void doBlockJump()
	{
		Begin(Action.BlockJump);
		blockJump = 1;
		Jump(BLOCKTAKEOFF, BLOCKJUMP);
	}

	public void doSteal()
	{
		if(action == Action.Steal)
			return;
		Begin(Action.Steal);
		steal = 1;
	}

	/// <summary>False while down or in an action (cheering goes on while running).</summary>
	public bool canRun()
	{
		return !down && (action == Action.None || action == Action.Chear);
	}

	public bool IsDefending()
	{
		return defend;
	}

	/// <summary>Puts the body upright on its feet again, as after the ragdoll was switched off.</summary>
	public void ResetCollision()
	{
		down = false;
		jumpY = 0;
		if(visualParts != null)
		{
			visualParts.localPosition = Vector3.zero;
			visualParts.localRotation = Quaternion.identity;
		}
	}

	public void OnPlayback(bool playbackMode)
	{
		playback = playbackMode;
	}

	private void Begin(Action next)
	{
		action = next;
		timer = 0;
		shot = 0;
		dunk = 0;
		pass = 0;
		receive = 0;
		kickoffJump = 0;
		blockJump = 0;
		steal = 0;
		force = false;
		extra = false;
		down = false;
		jumpSpeed = 0;
		jumpY = 0;
		style = 0;
	}

	/// <summary>A jump that leaves the floor at takeoff seconds and rises height metres.</summary>
	private void Jump(float takeoff, float height)
	{
		this.takeoff = takeoff;
		jumpSpeed = Mathf.Sqrt(2 * JUMPGRAVITY * height);
	}

	/// <summary>Height of the current jump at this action time; 0 before takeoff and after landing.</summary>
	private float JumpHeight()
	{
		float t = timer - takeoff;
		if(t <= 0)
			return 0;
		return Mathf.Max(0, jumpSpeed * t - 0.5f * JUMPGRAVITY * t * t);
	}

	private float LandTime()
	{
		return takeoff + 2 * jumpSpeed / JUMPGRAVITY;
	}

	void Update()
	{
		if(playback)
			return;

		float deltaTime = Time.deltaTime;
		life += deltaTime;
		timerEvalRun += deltaTime;
		timerDefend += deltaTime;
		timer += deltaTime;

		if(game == null)
			game = FindObjectOfType<Game>();
		if(ball == null)
			ball = FindObjectOfType<Ball>();

		RunAction();
		Move(deltaTime);
		Turn(deltaTime);
		Place();
		HoldBall();

		if(curSpeed * 60 > WALKSPEED * 1.1f && jumpY == 0 && game != null)
			game.TryPlayShoeSound();
	}

	/// <summary>Advances the current action: its pose (jump height, hand) and its end.</summary>
	private void RunAction()
	{
		handY = HANDHIP;
		handForward = HANDFORWARD;
		handSide = HANDSIDE;
		jumpY = 0;

		switch(action)
		{
			case Action.Shot:
			case Action.KickoffJump:
			case Action.BlockJump:
				// The hand comes up overhead before takeoff and rises with the jump.
				handY = takeoff > 0 ? Mathf.SmoothStep(HANDHIP, HANDOVERHEAD, timer / takeoff) : HANDOVERHEAD;
				jumpY = JumpHeight();
				if(timer > LandTime() + SHOTEND)
					Begin(Action.None);
				break;
			case Action.Dunk:
				RunDunk();
				break;
			case Action.Pass:
				handY = HANDCHEST;
				handForward = 0.45f;
				if(timer > PASSTIME)
					Begin(Action.None);
				break;
			case Action.Throwin:
				handY = HANDOVERHEAD;
				handSide = 0;
				if(timer > THROWINTIME)
					Begin(Action.None);
				break;
			case Action.Receive:
				handY = extra ? HANDOVERHEAD : HANDCHEST;
				handForward = 0.4f;
				jumpY = extra ? JumpHeight() : 0;
				if(holdingBall && holdTime < 0)
					holdTime = timer;
				// The catch ends the receive shortly after the ball is in the hand.
				if(timer > RECEIVETIME || (holdTime >= 0 && timer > holdTime + 0.15f && jumpY == 0))
					Begin(Action.None);
				break;
			case Action.Steal:
				handY = 0.6f;
				handForward = 0.6f;
				if(timer > STEALTIME)
					Begin(Action.None);
				break;
			case Action.RefThrowUp:
				handY = Mathf.SmoothStep(HANDHIP, HANDOVERHEAD, timer / 0.35f);
				handSide = 0.1f;
				if(timer > REFTHROWUPTIME)
					Begin(Action.None);
				break;
			case Action.Faint:
			case Action.Trip:
				handY = down ? HANDDOWN : HANDHIP;
				if(timer > (action == Action.Faint ? FAINTTIME : TRIPTIME))
					Begin(Action.None);
				break;
			case Action.Dance:
				// Loops until another action: arms swing and the body bobs to the style's beat.
				handY = HANDCHEST + 0.55f * Mathf.Sin(timer * (5 + style));
				jumpY = 0.08f * Mathf.Abs(Mathf.Sin(timer * (5 + style)));
				break;
			case Action.Chear:
				// Loops until another action: small hops with the arm up.
				handY = HANDOVERHEAD + 0.1f * Mathf.Sin(timer * 9);
				jumpY = 0.25f * Mathf.Abs(Mathf.Sin(timer * 6));
				break;
		}
	}

	/// <summary>Flies to the ring in Game.DUNKFLYTIME, puts the ball through, hangs, drops.</summary>
	private void RunDunk()
	{
		handY = HANDOVERHEAD;
		handForward = DUNKREACH;
		handSide = 0;
		if(timer < Game.DUNKFLYTIME)
		{
			float k = timer / Game.DUNKFLYTIME;
			pos3d = Vector3.Lerp(dunkFrom, dunkTo, k);
			jumpY = hangY * (1 - (1 - k) * (1 - k));
		}
		else if(timer < Game.DUNKFLYTIME + Game.DUNKHANGTIME)
		{
			if(dunk == 1)
			{
				dunk = 2;
				pos3d = dunkTo;
				if(holdingBall && ball != null)
					ball.putThrough(ring.x, ring.z);
			}
			// Hanging on the ring.
			jumpY = hangY - DUNKOVERRING;
		}
		else
		{
			dunk = 3;
			float t = timer - Game.DUNKFLYTIME - Game.DUNKHANGTIME;
			jumpY = Mathf.Max(0, hangY - DUNKOVERRING - 0.5f * JUMPGRAVITY * t * t);
			handY = HANDCHEST;
			if(jumpY == 0 && t > 0.6f)
				Begin(Action.None);
		}
	}

	private void Move(float deltaTime)
	{
		curSpeed = 0;
		if(action == Action.Dunk || deltaTime <= 0)
			return;

		bool run = !dontMove && !down && (action == Action.None || action == Action.Chear);
		// Jumps carry the body on toward runTo while in the air.
		bool drift = (action == Action.KickoffJump || action == Action.BlockJump || (action == Action.Shot && force)) && jumpY > 0;
		float v;
		if(run)
			v = (dontRun ? WALKSPEED : dontWalk ? SPRINTSPEED : RUNSPEED) * speed;
		else if(drift)
			v = AIRSPEED;
		else
			return;

		float dx = runTo.x - pos3d.x;
		float dz = runTo.z - pos3d.z;
		float dist = Mathf.Sqrt(dx * dx + dz * dz);
		if(dist < 0.0001f)
			return;
		float step = Mathf.Min(v * deltaTime, dist);
		pos3d.x += dx / dist * step;
		pos3d.z += dz / dist * step;
		curSpeed = step / deltaTime / 60;
		runDir = new Vector2(dx / dist, dz / dist);
		if(run && !rotationFixed && dist > 0.05f)
			rot3d = Mathf.Atan2(-dz, dx) * Mathf.Rad2Deg;
	}

	private void Turn(float deltaTime)
	{
		float delta = Mathf.DeltaAngle(rot3dnow, rot3d);
		float step = TURNSPEED * deltaTime;
		rot3dnow = Mathf.Abs(delta) <= step ? rot3d : rot3dnow + Mathf.Sign(delta) * step;
	}

	/// <summary>Places the transform (model forward +z turned to the facing), the body and the hand.</summary>
	private void Place()
	{
		transform.position = new Vector3(pos3d.x, pos3d.y, pos3d.z);
		transform.rotation = Quaternion.Euler(0, rot3dnow + 90, 0);
		if(visualParts != null)
		{
			visualParts.localPosition = new Vector3(0, jumpY, 0);
			visualParts.localRotation = down ? Quaternion.Euler(0, 0, 90) : Quaternion.identity;
		}
		if(animatedCharacter != null && animatedCharacter.transformRightHand != null)
			animatedCharacter.transformRightHand.position = HandPosition();
	}

	private Vector3 HandPosition()
	{
		float a = rot3dnow * Mathf.Deg2Rad;
		Vector3 forward = new Vector3(Mathf.Cos(a), 0, -Mathf.Sin(a));
		Vector3 right = new Vector3(-Mathf.Sin(a), 0, -Mathf.Cos(a));
		return new Vector3(pos3d.x, jumpY + handY, pos3d.z) + forward * handForward + right * handSide;
	}

	/// <summary>
	/// A player holds the ball while it is Game's ball carrier (picking the ball up when it is in
	/// reach), the referee while holdingBall is set; a held ball sits at the right hand.
	/// </summary>
	private void HoldBall()
	{
		if(ball == null)
			return;

		bool holds;
		if(KI < 100)
		{
			bool carrier = game != null && game.HasBall() == this;
			if(!carrier)
				holdingBall = false;
			bool released = shot == 2 || dunk >= 2;
			holds = carrier && !released && (holdingBall
				|| Vector2.Distance(new Vector2(pos3d.x, pos3d.z), new Vector2(ball.x, ball.z)) < REACH);
			if(holds)
				holdingBall = true;
		}
		else
			holds = holdingBall;

		if(holds)
			ball.fixedPos = HandPosition();
	}
}
