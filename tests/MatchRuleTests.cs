/*
 * Checks the match rules by driving Game through the MatchTest helpers and reading its public
 * fields after each step. Keys and buttons are set through Input, frames are advanced with
 * EngineHost.Run or polled with Until, and results are read from out_, throwin, timeShot, hasCtrl,
 * goal, freethrow and the stat arrays. Every test starts with Play, which fills sticks and ball.
 * Most then bench team 2 and win the jump ball, so that team 1 holds the ball unopposed. Sticks 0
 * to 4 are team 1 and sticks 5 to 9 are team 2, which is what the Take(5) and Skip(5) calls rely
 * on.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of the match that the jobs rest on: outs and throw-ins, the shot clock, the controller
/// slots and the automatic switch, goal points by distance and free throws.
/// </summary>
public class MatchRuleTests : MatchTest
{
	[Fact]
	public void CarrierOverTheSideline_IsOut_TheOtherTeamThrowsInThereToATeamMate()
	{
		Play(null);
		WinJumpBall();
		// Holding S steers the carrier towards negative z. The key stays down until the out is
		// seen, so the stick is sure to cross the line.
		Input.SetKey(KeyCode.S, true);
		Assert.True(Until(() => game.out_ != 0, 3));
		Input.SetKey(KeyCode.S, false);
		// Throwin2 gives the throw-in to team 2, because team 1's carrier went out.
		Assert.Equal((int)Game.Out.Throwin2, game.out_);
		// The expected resting spot keeps the carrier's x at ball height and lies 5% beyond the
		// negative-z sideline.
		Vector3 spot = new Vector3(ball.x, Game.BALL_R, -Game.HALFZ * 1.05f);

		// The ball goes 5% beyond the line; the nearest of team 2 throws it to a team mate.
		Assert.True(Until(() => game.throwin != 0, 3));
		Assert.True(Vector3.Distance(spot, Position(ball)) < 0.01f);
		Stick thrower = game.HasBall();
		// The thrower's run target must be at least as close to outPos as every team 2 stick's
		// target; the <= allows ties.
		Assert.All(sticks.Skip(5), s => Assert.True(Vector3.Distance(thrower.runTo, game.outPos) <= Vector3.Distance(s.runTo, game.outPos)));
		Assert.True(Until(() => game.throwin == (int)Game.Out.ThrowinDone, 5));
		// After ThrowinDone, hadBall is the thrower and getBall the receiver, and both must be on
		// team 2.
		Assert.Equal(Game.Team.Team2, sticks[game.hadBall].team);
		Assert.Equal(Game.Team.Team2, sticks[game.getBall].team);
	}

	[Fact]
	public void ShotClock_RunsOutWhileTheCarrierHolds_WhistleAndThrowInFromTheOtherTeamsEndLine()
	{
		Play(null);
		BenchTeam2();
		WinJumpBall();
		float clock = game.timeShot;
		EngineHost.Run(1);
		// One second of EngineHost.Run takes about two seconds off timeShot, within 0.05 either
		// way.
		Assert.InRange(clock - game.timeShot, 1.95f, 2.05f);
		// With team 2 benched and no key held, nothing ends the possession before the shot clock
		// does.
		Assert.True(Until(() => game.out_ != 0, 12));
		Assert.Equal((int)Game.Out.Throwin2, game.out_);
		Assert.Contains(AudioSource.clipsPlayedAtPoint.Last(), game.audioClipWhistle);
		// From the end line, out of the lane.
		Assert.True(Until(() => game.throwin != 0, 3));
		Assert.True(Vector3.Distance(new Vector3(Game.HALFX * 1.05f, Game.BALL_R, -Game.BLOCKZ * 2.6f), Position(ball)) < 0.01f);
		// The throw-in starts with a full shot clock of 24.
		Assert.Equal(24, game.timeShot);
	}

	[Fact]
	public void InterventionWhistle_IsAnyOfTheClips_TheLastToo()
	{
		Play(null);
		// PlayWhistle is private, so it is found by reflection with its exact Game.Whistle
		// parameter. The 60 calls give every clip a chance to be picked.
		MethodInfo whistle = typeof(Game).GetMethod("PlayWhistle", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Game.Whistle) }, null);
		for(int i = 0; i < 60; i++)
			whistle.Invoke(game, new object[] { Game.Whistle.Intervention });
		// The distinct clips, sorted by name, must equal audioClipWhistle element by element, so
		// that array has to be in name order for the test to pass.
		Assert.Equal(game.audioClipWhistle, AudioSource.clipsPlayedAtPoint.Distinct().OrderBy(c => c.name));
	}

	[Fact]
	public void TwoHumansATeam_GetAStickEach()
	{
		Play("QuickGame", players: 4);
		// With four humans, slots 0 and 2 take team 1's sticks 3 and 4, and slots 1 and 3 take
		// team 2's sticks 8 and 9, so the slots alternate teams.
		Assert.Equal(new[] { 3, 8, 4, 9 }, game.hasCtrl.Take(4));
	}

	[Fact]
	public void JumpBall_TeamTwosPlayer_TipsToTheTeamMateItAimsAt()
	{
		Play("QuickGame", players: 2);
		Assert.True(Until(() => game.kickoff >= 3, 40));
		// The sticks are found again after the intro, because they were hidden when Play ran.
		FindSticks();
		Stick mate = sticks[9];
		// The aim runs from stick 8 to its team mate 9 in the xz plane and is fed to player 2's
		// axes.
		Vector3 aim = (mate.pos3d - sticks[8].pos3d).normalized;
		Input.SetAxis("Horizontal_P2", aim.x);
		Input.SetAxis("Vertical_P2", aim.z);
		Input.SetButton("Fire1_P2", true);
		Assert.True(Until(() => game.kickoff == 0, 5));
		Input.SetButton("Fire1_P2", false);
		Assert.Equal(mate.KI, game.getBall);
	}

	[Fact]
	public void OnDefence_ControlMovesByItselfToTheStickNearestTheBall()
	{
		Play(null);
		// No key is pressed: while team 2 holds the ball only the automatic switch moves the control.
		int ctrl = game.hasCtrl[0];
		bool switched = false;
		// switched latches true on the first frame that slot 0's stick changes while a team 2
		// stick (index 5 or more) holds the ball. ctrl carries the previous frame's value, so
		// changes during team 1's possession are not counted.
		Assert.True(Until(() => { switched |= game.hasCtrl[0] != ctrl && game.hasBall >= 5; ctrl = game.hasCtrl[0]; return switched; }, 15));
		Assert.All(sticks.Take(5), s => Assert.True(game.distToBall(Controlled) <= game.distToBall(s)));
	}

	[Fact]
	public void JumpShotFromBeyondTheLine_CountsThree()
	{
		Play(null);
		BenchTeam2();
		WinJumpBall();
		Assert.True(RunTo(new Vector3(Game.BASKETX - 7.2f, 0, 0)));
		// The carrier must stand between DIST3POINTER and half a unit beyond it from the basket.
		Assert.InRange(game.distToBasket(game.hasBall), Game.DIST3POINTER, Game.DIST3POINTER + 0.5f);
		JumpShot(0.63f);
		Assert.True(Until(() => game.goal != 0, 3));
		// stat_score is indexed by team number with slot 0 unused, so this reads 3 points for team
		// 1 only.
		Assert.Equal(new[] { 0, 3, 0 }, game.stat_score);
		Assert.Equal(1, game.stat_3points[1]);
	}

	[Fact]
	public void Foul_GivesAsManyFreeThrowsAsTheShotWasWorth_FromTheSpot_EachGoalCountsOne()
	{
		Play(null);
		Assert.True(Until(() => game.hasBall >= 5 && game.isGameRunning));
		Stick fouled = game.HasBall();
		game.TestFreethrow();
		Assert.True(Until(() => game.freethrow != 0, 4));
		// Two free throws are given here, the worth of the fouled shot.
		Assert.Equal(2, game.freethrow);
		Assert.Same(fouled, game.HasBall());
		// The shooter's run target and the ball's spot are both on the negative-x side, with the
		// ball 0.2 BLOCKX further out.
		Assert.Equal(new Vector3(-Game.BLOCKX * 5.25f, 0, 0), fouled.runTo);
		Assert.True(Vector3.Distance(new Vector3(-Game.BLOCKX * 5.45f, Game.BALL_R, 0), Position(ball)) < 0.01f);

		int shots = 0, goals = 0, shot = 0;
		bool goal = false;
		// Counts rising edges: a shot when fouled.shot first becomes 2, and a goal when
		// ball.isGoal first becomes true. The loop ends once neither free throws nor a goal are
		// pending, or when a throw-in begins.
		Assert.True(Until(() => { shots += shot != 2 && fouled.shot == 2 ? 1 : 0; shot = fouled.shot; goals += !goal && ball.isGoal ? 1 : 0; goal = ball.isGoal;
			return game.freethrow == 0 && game.goal == 0 || game.throwin != 0; }, 15));
		Assert.Equal(2, shots);
		// Each made free throw adds exactly one point to team 2.
		Assert.Equal(goals, game.stat_score[2]);
	}
}
