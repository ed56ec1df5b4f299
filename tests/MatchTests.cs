/*
 * Provides the shared driving tools for the match tests and then uses them for whole matches and
 * single skills. Play builds the scene and caches the ball, the menu manager and the ten sticks in
 * KI order. Controlled maps controller slot 0 to its stick. Steer, RunTo, Press, WinJumpBall and
 * JumpShot turn goals into held keys and advance frames until a condition holds. MatchTests adds
 * PlayTeam1, a per-frame keyboard policy for a full match, and Tap, which projects a court point
 * through the main camera to a touch. Tests read Game's fields and stat arrays, menus and sounds
 * to check each outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Helpers of the match tests: the scene's players and ball, keys held for a while, the player's
/// stick steered with the cursor keys, and the jump ball won with the keyboard.
/// </summary>
public abstract class MatchTest : SceneTest
{
	/// <summary>
	/// Indexed by KI once FindSticks has found all ten: 0 to 4 are team 1 and 5 to 9 are team 2. It
	/// is empty while the intro hides the players.
	/// </summary>
	protected Stick[] sticks;
	protected Ball ball;
	protected MenuManager menus;

	/// <summary>A match of the shortest length (four periods of 30 seconds), as Start.</summary>
	protected void Play(string mode, int level = 1, bool demo = false, int players = 1)
	{
		// Profile.time is set before Start so that the scene reads it when the match is built.
		Profile.time = 4;
		Start(mode, level, demo, players);
		ball = UnityEngine.Object.FindObjectOfType<Ball>();
		menus = GameObject.Find("MenuManager").GetComponent<MenuManager>();
		FindSticks();
	}

	/// <summary>The ten players by KI; while the intro runs they are hidden and not found.</summary>
	protected void FindSticks()
	{
		// Sticks with KI of 10 or more are left out. Sorting by KI makes sticks[i] the stick whose
		// KI is i, which Controlled, hadBall and getBall lookups depend on.
		sticks = UnityEngine.Object.FindObjectsOfType<Stick>().Where(s => s.KI < 10).OrderBy(s => s.KI).ToArray();
	}

	protected Stick Controlled
	{
		// Throws when slot 0 has no stick (-1, as in a demo) or when sticks is still empty.
		get { return sticks[game.hasCtrl[0]]; }
	}

	/// <summary>Holds the key; Game reads the pad a frame late, so a few frames follow the release.</summary>
	protected static void Press(KeyCode key, float seconds = 0.1f)
	{
		Input.SetKey(key, true);
		EngineHost.Run(seconds);
		Input.SetKey(key, false);
		// The short run after the release lets the game see both the press and the release.
		EngineHost.Run(0.05f);
	}

	/// <summary>Holds the cursor keys that point from one place to the other.</summary>
	protected static void Steer(Vector3 from, Vector3 to)
	{
		// Each axis has a 0.2 dead zone. For example, from (0,0,0) to (1,0,0.1) only RightArrow is
		// held; a difference between -0.2 and 0.2 holds neither key of that pair.
		Input.SetKey(KeyCode.RightArrow, to.x - from.x > 0.2f);
		Input.SetKey(KeyCode.LeftArrow, to.x - from.x < -0.2f);
		Input.SetKey(KeyCode.UpArrow, to.z - from.z > 0.2f);
		Input.SetKey(KeyCode.DownArrow, to.z - from.z < -0.2f);
	}

	/// <summary>Runs the controlled stick near the place (it runs on a little after the keys).</summary>
	protected bool RunTo(Vector3 to)
	{
		// Steers from the current position each frame until within 0.3, under Until's default time
		// limit.
		bool there = Until(() => { Steer(Controlled.pos3d, to); return Vector3.Distance(Controlled.pos3d, to) < 0.3f; });
		// Steering from the target to itself releases all four cursor keys.
		Steer(to, to);
		Until(() => Controlled.curSpeed == 0, 1);
		// Reports only whether the stick got close; the one-second wait to stop is not checked.
		return there;
	}

	/// <summary>Team 2 leaves the court, as in the tutorial: its sticks wait at the sideline.</summary>
	protected void BenchTeam2()
	{
		// Only sticks 5 to 9 are deactivated, so team 1 plays unopposed.
		foreach(Stick s in sticks.Skip(5))
			s.active = false;
	}

	/// <summary>The jump ball: ',' jumps as the referee's toss rises; the tip goes to a team mate.</summary>
	protected void WinJumpBall()
	{
		// This wait is not asserted; a late jump ball shows up in the asserts that follow.
		Until(() => game.kickoff == 3);
		Press(KeyCode.Comma);
		Assert.True(Until(() => game.hasBall != -1, 5));
		Assert.Equal(Game.Team.Team1, game.HasBall().team);
	}

	/// <summary>A jump shot: '.' held until the stick's jump reaches that time.</summary>
	protected void JumpShot(float release)
	{
		// The shooter is captured first, so a control switch after the release does not change
		// whose jump is watched.
		Stick shooter = Controlled;
		Input.SetKey(KeyCode.Period, true);
		// '.' stays down until the jump has begun and its timer has reached the release time. The
		// tests show 0.35 missing and 0.63 scoring.
		Until(() => shooter.shot != 0 && shooter.timer >= release, 2);
		Input.SetKey(KeyCode.Period, false);
		// Waits for the ball to leave the shooter's hands, for up to a second.
		Until(() => game.hasBall == -1, 1);
	}

	protected static Vector3 Position(Ball ball)
	{
		return new Vector3(ball.x, ball.y, ball.z);
	}
}

public class MatchTests : MatchTest
{
	/// <summary>
	/// Team 1 from the keyboard: ',' skips the intro, jumps, throws in and ends the breaks; the
	/// carrier runs at the basket and shoots when near (a dunk when very near), '.' let go at the
	/// top of the jump. Menus are answered with Submit.
	/// </summary>
	void PlayTeam1()
	{
		Stick carrier = game.HasBall();
		// Team 1 acts only when the ball carrier is the stick in controller slot 0.
		bool ours = carrier != null && game.hasCtrl[0] == carrier.KI;
		// Submit is pulsed on one frame in twenty, so each menu that opens gets a fresh press.
		Input.SetButton("Submit", menus.CurrentMenu != null && Time.frameCount % 20 == 0);
		// Comma is held for 5 frames out of every 30 during the intro, the breaks (end above 1),
		// the jump ball and team 1's own throw-ins. The pulses produce repeated new presses.
		Input.SetKey(KeyCode.Comma, (game.intro != 0 || game.end > 1 || game.kickoff != 0 || ours && game.throwin != 0) && Time.frameCount % 30 < 5);
		// Once a shot has begun, shoot stays true until it is released, even if the carrier drifts
		// beyond 5.5.
		bool shoot = ours && game.isGameRunning && (carrier.shot != 0 || game.distToBasket(carrier.KI) < 5.5f);
		// '.' is released when the jump timer reaches 0.63, the release that scores in the
		// keyboard tests.
		Input.SetKey(KeyCode.Period, shoot && (carrier.shot == 0 || carrier.timer < 0.63f));
		Vector3 at = ours ? carrier.pos3d : Vector3.zero;
		// Off the ball, or while shooting, from and to are the same point, so Steer releases every
		// cursor key.
		Steer(at, ours && game.isGameRunning && !shoot ? new Vector3(Game.BASKETX - 1.5f, 0, 0) : at);
	}

	[Fact]
	public void QuickMatch_PlaysFromTheIntroToTheFinalWhistle_CountsTheRewards_AndShowsTheStats()
	{
		Play("QuickGame");
		var seen = new HashSet<string>();
		bool ringHit = false;
		int tied = 0;
		Assert.True(Until(() => {
			// The sticks are refound once the intro has ended and the players are visible.
			if(sticks.Length == 0)
				FindSticks();
			PlayTeam1();
			// Records the HUD period text (such as "1st" or "OT"), or "intro" while the intro
			// runs.
			seen.Add(game.intro != 0 ? "intro" : game.hud.periodText.text);
			if(game.kickoff == 3)
				seen.Add("jump ball " + game.period);
			if(game.end > 1 && menus.CurrentMenu == game.hud.menuPause)
				seen.Add("break " + game.period);
			if(game.throwin == (int)Game.Out.ThrowinDone)
				seen.Add("throw-in " + sticks[game.hadBall].team);
			// An out at Throwin1 or above counts as a shot-clock violation when timeShot is below
			// 0.1, and as an ordinary out otherwise.
			if(game.out_ >= (int)Game.Out.Throwin1)
				seen.Add(game.timeShot < 0.1f ? "shot clock" : "out");
			// ringHit stays set after a ring hit until a goal clears it. A player catching the
			// ball while it is set counts as a rebound.
			ringHit = (ringHit || ball.hitRing) && game.goal == 0;
			if(ringHit && game.hasBall != -1)
				seen.Add("rebound");
			// A tie at the end of the 4th period.
			if(game.period == 4 && game.end <= 1 && game.time < 100)
			{
				// Each frame, team 2 is lifted to team 1's score and the added points are summed
				// in tied. This forces overtime, so "jump ball 5" and "OT" appear.
				tied += game.stat_score[1] - game.stat_score[2];
				game.stat_score[2] = game.stat_score[1];
			}
			return game.endMatch >= 3; }, 400));

		// The expected set must be contained in seen; extra entries are allowed.
		Assert.Subset(seen, new HashSet<string> { "intro", "jump ball 1", "1st", "break 1", "jump ball 2", "2nd", "break 2", "jump ball 3", "3rd", "break 3",
			"jump ball 4", "4th", "break 4", "jump ball 5", "OT", "throw-in Team1", "throw-in Team2", "out", "shot clock", "rebound" });
		Assert.Equal(5, AudioSource.clipsPlayedAtPoint.Count(c => c == game.audioClipHorn));
		for(int t = 1; t <= 2; t++)
		{
			Assert.True(game.stat_passok[t] > 0 && game.stat_passes[t] > game.stat_passok[t]);
			// A score is made up of 2 per field goal, 3 per three-pointer and 2 per dunk, plus the
			// forced points for team 2. For example, 10 field goals, 1 three and 2 dunks give 27.
			Assert.Equal(game.stat_score[t], 2 * game.stat_fieldgoals[t] + 3 * game.stat_3points[t] + 2 * game.stat_dunk[t] + (t == 2 ? tied : 0));
		}
		Assert.True(game.stat_dunk[2] > 0 && game.stat_score[1] > game.stat_score[2]);
		Assert.Equal(Game.Team.Team1, game.won);

		RewardManager rewards = RewardManager.Instance;
		Assert.Equal(1, rewards.RewardCount(RewardConditionType.QuickgameStarted));
		Assert.Equal(1, rewards.RewardCount(RewardConditionType.GamesPlayed));
		Assert.Equal(1, rewards.RewardCount(RewardConditionType.GamesWon));
		// Rewards count only team 1's points and shots.
		Assert.Equal(game.stat_score[1], rewards.RewardCount(RewardConditionType.Points));
		Assert.Equal(game.stat_shots[1], rewards.RewardCount(RewardConditionType.ThrowsOnBasket));

		MenuPause stats = (MenuPause)game.hud.menuPause;
		Assert.Same(stats, menus.CurrentMenu);
		Assert.Equal("MenuStats", stats.location);
		Assert.False(Game.IsPause() || stats.buttonResume.activeSelf);
		// The row is the label left-aligned in 14 columns, then each score right-aligned in 8. For
		// example, "Score" with 42 and 40 reads "Score" plus 9 spaces, then "      42      40".
		Assert.Contains(string.Format("{0,-14}{1,8}{2,8}", "Score", game.stat_score[1], game.stat_score[2]), stats.labelStats.text);
	}

	[Fact]
	public void Demo_BothTeamsPlayByThemselves_BothScore_AndThrowInToATeamMate()
	{
		Play("QuickGame", level: 2, demo: true);
		// Waits a moment into the intro, then a comma press skips it.
		EngineHost.Run(1.1f);
		Press(KeyCode.Comma);
		Assert.True(Until(() => game.intro == 0));
		FindSticks();
		var throwIns = new HashSet<Game.Team>();
		Assert.True(Until(() => {
			Input.SetButton("Submit", menus.CurrentMenu != null && Time.frameCount % 20 == 0);
			// HashSet.Add is true only for a team's first completed throw-in, so each team's first
			// throw-in is checked once.
			if(game.throwin == (int)Game.Out.ThrowinDone && throwIns.Add(sticks[game.hadBall].team))
				Assert.Equal(sticks[game.hadBall].team, sticks[game.getBall].team);
			return throwIns.Count == 2 && game.stat_score[1] > 0 && game.stat_score[2] > 0; }, 100));
		// In a demo, no controller slot holds a stick.
		Assert.All(game.hasCtrl, c => Assert.Equal(-1, c));
	}

	[Fact]
	public void Keyboard_RunPassAndJumpShot_TheReleaseTimeDecidesTheShot()
	{
		Play(null);
		BenchTeam2();
		WinJumpBall();
		Stick carrier = game.HasBall();
		Assert.Same(carrier, Controlled);
		float x = carrier.pos3d.x;
		// D moves the carrier towards positive x; one second must cover between 3 and 6 units.
		Input.SetKey(KeyCode.D, true);
		EngineHost.Run(1);
		Input.SetKey(KeyCode.D, false);
		Assert.InRange(carrier.pos3d.x - x, 3f, 6f);

		// W and ',': the pass goes up the court to the team mate there, who gets the control.
		Stick mate = sticks.Take(5).Where(s => s != carrier).OrderBy(s => Vector3.Distance(s.pos3d, carrier.pos3d + new Vector3(0, 0, 3))).First();
		Input.SetKey(KeyCode.W, true);
		Press(KeyCode.Comma);
		Input.SetKey(KeyCode.W, false);
		// getBall names the receiver as soon as the pass leaves; hasBall changes only on the
		// catch.
		Assert.Equal(mate.KI, game.getBall);
		Assert.True(Until(() => game.hasBall == mate.KI, 3));
		Assert.Same(mate, Controlled);

		Assert.True(RunTo(new Vector3(Game.BASKETX - 4.5f, 0, 1)));
		JumpShot(0.35f);
		// After the early 0.35 release, the test waits for a catch or a goal, and the goal must be
		// 0.
		Assert.True(Until(() => game.hasBall != -1 || game.goal != 0, 5));
		Assert.Equal(0, game.goal);
		// The second run goes to the mirrored z, so the stick really moves before the shot.
		Assert.True(RunTo(new Vector3(Game.BASKETX - 4.5f, 0, -1)));
		JumpShot(0.63f);
		Assert.True(Until(() => game.goal != 0, 3));
		Assert.Equal(new[] { 0, 2, 0 }, game.stat_score);
		// Two shots were taken and only the second one scored.
		Assert.Equal(2, game.stat_shots[1]);
	}

	[Fact]
	public void Keyboard_ShotNearTheBasket_IsADunk()
	{
		Play(null);
		BenchTeam2();
		WinJumpBall();
		Assert.True(RunTo(new Vector3(Game.BASKETX - 2, 0, 0)));
		// Near the basket, a single short press starts a dunk at once.
		Press(KeyCode.Period);
		Assert.NotEqual(0, game.HasBall().dunk);
		Assert.True(Until(() => game.goal != 0, 3));
		Assert.True(ball.dunking);
		Assert.Equal(1, game.stat_dunk[1]);
		Assert.Equal(2, game.stat_score[1]);
	}

	[Fact]
	public void Keyboard_OnDefence_SwitchesToTheStickNearestTheBall_AndSteals()
	{
		Play(null);
		Assert.True(Until(() => game.hasBall >= 5 && game.kickoff == 0));
		Stick before = Controlled;
		// LeftControl switches control on defence.
		Press(KeyCode.LeftControl);
		Stick now = Controlled;
		Assert.NotSame(before, now);
		// The new stick may be at most BLOCKX farther from the ball than any other team 1 stick.
		Assert.All(sticks.Take(5).Where(s => s != before), s => Assert.True(game.distToBall(now) <= game.distToBall(s) + Game.BLOCKX));

		// Alone against team 2: run at the ball, '.' when at the carrier.
		foreach(Stick s in sticks.Take(5).Where(s => s != now))
			s.active = false;
		Assert.True(Until(() => { Stick carrier = game.HasBall(); Steer(now.pos3d, new Vector3(ball.x, 0, ball.z));
			// '.' is pressed only against a team 2 carrier that is not shooting or dunking, and
			// only within 0.7 of the ball.
			Input.SetKey(KeyCode.Period, carrier != null && carrier.team == Game.Team.Team2 && carrier.shot + carrier.dunk == 0 && game.distToBall(now) < 0.7f);
			return game.stat_steal[1] > 0; }, 20));
		Assert.NotEqual(0, now.steal);
		Assert.Equal(-1, game.hasBall);
	}

	[Fact]
	public void Keyboard_OnDefence_BlocksAShot()
	{
		Play(null);
		Assert.True(Until(() => game.hasBall >= 5 && game.kickoff == 0));
		Stick me = Controlled;
		foreach(Stick s in sticks.Take(5).Where(s => s != me))
			s.active = false;
		// Between the carrier and the basket it attacks, '.' as it shoots.
		Vector3 basket = new Vector3(-Game.BASKETX, 0, 0);
		Assert.True(Until(() => { Stick carrier = game.HasBall(); bool theirs = carrier != null && carrier.team == Game.Team.Team2;
			// The blocker stands on the line from the defended basket to the carrier, 1.1 short of
			// the carrier but never closer than 1.5 to the basket. A carrier 6 from the basket
			// gives 4.9; a carrier 2 away gives 1.5.
			Steer(me.pos3d, theirs ? basket + (carrier.pos3d - basket).normalized * Mathf.Max(1.5f, Vector3.Distance(carrier.pos3d, basket) - 1.1f) : me.pos3d);
			Input.SetKey(KeyCode.Period, theirs && carrier.shot != 0);
			// Ends once the blocker is jumping while the carrier shoots.
			return theirs && carrier.shot != 0 && me.blockJump != 0; }, 30));
		Assert.True(Until(() => game.hasBall == -1, 1));
		// After the ball is knocked loose, the blocker itself must gain possession.
		Assert.True(Until(() => game.hasBall != -1, 2));
		Assert.Equal(me.KI, game.hasBall);
		Assert.Equal(1, game.stat_block[1]);
	}

	/// <summary>A tap on the screen where the main camera shows that place of the court.</summary>
	void Tap(Vector3 at)
	{
		Transform view = game.mainCamera.transform;
		// Moves the point into camera space, where z is the depth along the view.
		Vector3 v = Quaternion.Inverse(view.rotation) * (at - view.position);
		float tan = Mathf.Tan(game.mainCamera.fieldOfView * Mathf.Deg2Rad / 2);
		// A perspective projection with the vertical field of view: x is also scaled by height
		// over width for the aspect. A point straight ahead maps to the screen centre.
		Vector2 screen = new Vector2((v.x / v.z / tan * Screen.height / Screen.width + 1) * Screen.width / 2, (v.y / v.z / tan + 1) * Screen.height / 2);
		Assert.True(screen.x > 0 && screen.x < Screen.width && screen.y > 0 && screen.y < Screen.height);
		// Began and Ended fall on separate frames, then the touches are cleared so no touch
		// lingers.
		Input.SetTouches(new Touch(0, screen, TouchPhase.Began));
		EngineHost.Frame();
		Input.SetTouches(new Touch(0, screen, TouchPhase.Ended));
		EngineHost.Frame();
		Input.SetTouches();
	}

	[Fact]
	public void AutoRun_TapOnATeamMatePasses_TapBeyondTheBasketShoots()
	{
		// Set before Play so the match starts in auto-run mode.
		Profile.autoRun = true;
		Play("QuickGame", level: 2);
		EngineHost.Run(1.1f);
		Press(KeyCode.Comma);
		Assert.True(Until(() => game.intro == 0));
		FindSticks();
		BenchTeam2();
		// The auto-run hint pauses the game until OK.
		Assert.True(Until(() => menus.CurrentMenu != null) && Game.IsPause());
		// Submit is held for 0.6 seconds to confirm the hint.
		Input.SetButton("Submit", true);
		EngineHost.Run(0.6f);
		Input.SetButton("Submit", false);
		Assert.False(Game.IsPause());

		// A tap jumps for the ball; the carrier then runs by itself.
		Assert.True(Until(() => game.kickoff == 3));
		// Tapping the court centre makes the jump for the ball.
		Tap(Vector3.zero);
		Assert.True(Until(() => game.hasBall != -1 && game.HasBall().canRun() && game.isGameRunning));
		Stick carrier = game.HasBall();
		// The last team 1 stick other than the carrier is the one tapped.
		Vector3 touched = sticks.Take(5).Last(s => s != carrier).pos3d;
		Tap(touched);
		Assert.True(Until(() => game.hasBall != -1 && game.hasBall != carrier.KI, 3));
		// The receiver may have moved since the tap, so up to 2 BLOCKX is allowed.
		Assert.True(Vector3.Distance(touched, game.HasBall().pos3d) < 2 * Game.BLOCKX);
		Assert.Same(game.HasBall(), Controlled);

		Assert.True(Until(() => game.HasBall().pos3d.x > 4 && game.HasBall().canRun()));
		Stick shooter = game.HasBall();
		// A tap beyond the attacked basket triggers either a shot or a dunk.
		Tap(new Vector3(Game.BASKETX + 2, 0, 0));
		Assert.True(shooter.shot != 0 || shooter.dunk != 0);
	}

	[Fact]
	public void Hud_ShowsScoreClockShotClockAndPeriod_ButtonsFollowThePossession()
	{
		Play(null);
		Hud hud = game.hud;
		Text[] score = { GameObject.Find("Score (1)").GetComponent<Text>(), GameObject.Find("Score (2)").GetComponent<Text>() };
		// Before the tip: 0 to 0, a full 12:00, a shot clock of 24 and the first period.
		Assert.Equal(new[] { "0", "0", "12:00", "24", "1st" }, new[] { score[0].text, score[1].text, hud.timeText.text, hud.timeShotText.text, hud.periodText.text });
		// The clock starts with the tip: 12 seconds of the 4 minute match a second.
		Assert.True(Until(() => game.kickoff == 0));
		// 62/60 of a second at 12 match seconds per second is about 12.4 seconds, so 12:00 reads
		// 11:47.
		EngineHost.Run(62f / 60);
		Assert.Equal("11:47", hud.timeText.text);
		// The shot clock is shown rounded to the nearest second; 22.6 shows "23".
		Assert.Equal(((int)(game.timeShot + 0.5f)).ToString(), hud.timeShotText.text);
		Assert.NotEqual("24", hud.timeShotText.text);

		Assert.True(Until(() => game.hasBall >= 5));
		// On defence, the two buttons show defend and slide.
		Assert.Equal(new[] { hud.buttonDefend, hud.buttonSlide }, new[] { hud.button1.sprite, hud.button2.sprite });
		Assert.True(Until(() => game.goal == 2, 30));
		// One more frame lets the HUD pick up the new score.
		EngineHost.Frame();
		Assert.Equal(game.stat_score[2].ToString(), score[1].text);
		Assert.True(Until(() => game.hasBall != -1, 5));
		Assert.Equal(new[] { hud.buttonPass, hud.buttonShoot }, new[] { hud.button1.sprite, hud.button2.sprite });
	}

	[Fact]
	public void PauseKey_OpensAndClosesThePauseMenu_GamePausedWithTheStats_CameraButtonCyclesTheView()
	{
		Play(null);
		Assert.True(Until(() => game.isGameRunning));
		Input.SetButton("Pause", true);
		// The button is held for one frame only, so it is one press.
		EngineHost.Frame();
		Input.SetButton("Pause", false);
		MenuPause pause = (MenuPause)game.hud.menuPause;
		Assert.Same(pause, menus.CurrentMenu);
		float clock = game.time;
		Vector3 at = sticks[8].pos3d;
		EngineHost.Run(1);
		// During a second of pause, neither the clock nor a stick moves.
		Assert.True(Game.IsPause() && game.time == clock && sticks[8].pos3d == at);
		Assert.Equal("PAUSE", pause.labelTitle.text);
		Assert.Contains(string.Format("{0,-14}{1,8}{2,8}", "Passes", game.stat_passes[1], game.stat_passes[2]), pause.labelStats.text);

		Input.SetButton("Pause", true);
		EngineHost.Frame();
		Input.SetButton("Pause", false);
		EngineHost.Run(0.2f);
		Assert.Null(menus.CurrentMenu);
		// After unpausing, the clock runs down again.
		Assert.True(!Game.IsPause() && game.time < clock);

		Button camera = GameObject.Find("ButtonCamera").GetComponent<Button>();
		var views = new List<float>();
		for(int i = 0; i < 4; i++)
		{
			camera.onClick.Invoke();
			views.Add(game.mainCamera.fieldOfView);
		}
		// Four clicks step the field of view through 13, 15, 9 and 11.
		Assert.Equal(new[] { 13f, 15f, 9f, 11f }, views);
	}

	[Fact]
	public void IdleState_HoldingPoseWithTheBall_DefendingPoseOnDefence_ElseARandomIdle()
	{
		Play(null);
		// Waits for a moment that has a team 2 carrier holding the ball and at least one team 1
		// defender, so that all three poses can be sampled.
		Assert.True(Until(() => game.hasBall >= 5 && game.HasBall().holdingBall && sticks.Any(s => s.defend && s.team == Game.Team.Team1)));
		IdleStateMachineBehaviour idle = ScriptableObject.CreateInstance<IdleStateMachineBehaviour>();
		idle.parameterName = "idle";
		idle.states = new[] { 2, 4, 6 };
		// Runs the behaviour's enter hook on a stick's Animator and reads back the chosen "idle"
		// integer.
		Func<Stick, int> pose = s => { Animator animator = s.GetComponent<Animator>(); idle.OnStateMachineEnter(animator, 0); return animator.GetInteger("idle"); };
		Assert.Equal((int)TypeState.holdingBasketball, pose(game.HasBall()));
		Assert.Equal((int)TypeState.idleDefending, pose(sticks.First(s => s.defend && s.team == Game.Team.Team1)));
		Stick idler = sticks.First(s => !s.defend && !s.holdingBall);
		// Thirty draws for a stick that is neither defending nor holding the ball must produce
		// exactly 2, 4 and 6, and no other value.
		Assert.Equal(idle.states, Enumerable.Range(0, 30).Select(i => pose(idler)).Distinct().OrderBy(i => i));
	}
}
