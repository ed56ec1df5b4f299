/*
 * Runs one basketball match as a single Unity component. Start builds the court tiles, ten
 * players, cheerleaders, one referee and the ball, then each Update runs a fixed chain of steps.
 * Integer fields such as intro, kickoff, throwin, freethrow, foul, goal, out_ and end act as phase
 * flags. One step raises a flag, for example checkBall setting goal or out_, and a later step
 * consumes it, for example gameStarters calling prepareThrowin or prepareFreethrow. Possession is
 * tracked by stick indices in hasBall, hadBall and getBall, where -1 means nobody, indices 0–4 are
 * Team1 and 5–9 are Team2. Per-team stats are indexed by the Team value, so slot 0 is unused.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Game : MonoBehaviour
{
	public GameObject BackGround1;
	public static Recorder recorder;
	/// <summary>
	/// Indexed by the Team value (1 or 2, slot 0 unused) and filled in Start from the team ratings
	/// divided by 100, so a rating of 80 becomes 0.8. These values scale AI speed, dunk and shot
	/// chances, and pass accuracy.
	/// </summary>
	private float[] pref_defense;
	private float[] pref_offense;
	/// <summary>
	/// The ten players: indices 0–4 belong to Team1 and 5–9 to Team2. Many loops rely on this split
	/// through the rolepeak offset of 0 or 5.
	/// </summary>
	private Stick[] stick;
	/// <summary>
	/// Seven cheerleaders, cloned from stick[0] and given KI values from 100 upward.
	/// setChearleadersForGame uses the KI value to decide which of them stay visible.
	/// </summary>
	private Stick[] chearleader;
	/// <summary>
	/// Referee clones with KI from 200 upward. The code only ever moves referee[0].
	/// </summary>
	private Stick[] referee;
	private Ball ball;
	private PlayerProfile pp;
	public Hud hud;
    
	/// <summary>
	/// preparePeriod increments this, so the first call in Start turns the initial 0 into period 1.
	/// Periods above 4 are overtime and get a shorter clock.
	/// </summary>
	public int period;
	public bool overtime;
	/// <summary>
	/// Game clock in abstract ticks, not seconds. preparePeriod sets 43200 for periods 1–4 and
	/// 18000 for overtime, and updateTime subtracts timeStep × deltaTimeFactor per frame.
	/// </summary>
	public float time;
	/// <summary>
	/// Equals 48 divided by the chosen match length in minutes. With 4 minutes it is 12, so 43200 /
	/// 12 = 3600 normalized frames, which is 60 s per period at 60 fps and 4 minutes over four
	/// periods.
	/// </summary>
	public float timeStep;
	/// <summary>
	/// Shot clock. It is reset to 24 and drained by updateTime at 2 per real second, so a
	/// possession lasts 12 s. Below 0.1 while a stick holds the ball, checkBall awards the ball to
	/// the other team.
	/// </summary>
	public float timeShot;
	/// <summary>
	/// 0 means no basket; otherwise the Team value (1 or 2) of the side that scored. It is set by
	/// checkBall from the ball's x sign.
	/// </summary>
	public int goal;
	/// <summary>
	/// 0 means play on; otherwise an Out value that names the team taking the next goal kick or
	/// throw-in.
	/// </summary>
	public int out_;
	public int start;
	/// <summary>
	/// 0 while the period runs and 1 when time has run out but a shot may still be in flight. From
	/// 2 upward it counts frames of the break between periods.
	/// </summary>
	public int end;
	/// <summary>
	/// 0 while the match continues, 1 when the final result is due, 2 after it has been processed
	/// and 3 after the stats screen was shown.
	/// </summary>
	public int endMatch;
	public Team won;
	/// <summary>
	/// Spot where the ball left play. prepareThrowin clamps it into a throw-in position.
	/// </summary>
	public Vector3 outPos;
	/// <summary>
	/// Points of the current attempt: 1 for a free throw, and 2 or 3 for a field goal depending on
	/// distance.
	/// </summary>
	public int shotPoints;
	/// <summary>
	/// General phase timer in seconds. Most transitions reset it, so each phase measures its own
	/// waits from zero.
	/// </summary>
	public float timer;
	public float timerSound;
	public float life;
	/// <summary>
	/// Reset by prepareKickoff. recording() waits until it reaches 1 s.
	/// </summary>
	public float timeSincePrepareKickoff;
	public float timeSinceLastCrowdOverlay;
	/// <summary>
	/// Team values double as array indices for the stats and pref arrays.
	/// </summary>
	public enum Team
	{
		NotSet = 0,
		Team1 = 1,
		Team2 = 2,
	}
	public enum Role
	{
		NotSet = 0,
		Def = 1,
		Mid = 2,
		Off = 3,
		Chearleader = 4,
		Referee = 5,
	}
	/// <summary>
	/// Values for out_ and throwin. The 1/2 suffix names the team that gets the ball, as
	/// gameStarters maps Goalkick1/Throwin1 to Team1. ThrowinDone marks a throw-in whose ball is
	/// still outside the court.
	/// </summary>
	public enum Out
	{
		Goalkick1 = 1,
		Goalkick2 = 2,
		Throwin1 = 20,
		Throwin2 = 21,
		ThrowinDone = 24,
		Foul1 = 100,
		Foul2 = 200,
	}
	public enum Whistle
	{
		KickOff = 0,
		Out = 1,
		Intervention = 2,
		PeriodEnd = 3,
		GameEnd = 4,
	}

	/// <summary>
	/// Set by the no-menu test fallback and by tutorial mode. When set, Start places everyone
	/// directly instead of playing the cheerleader intro.
	/// </summary>
	private bool skipIntro;
	
	/// <summary>
	/// Step index for doIntro; 0 means the intro is over and normal play updates run.
	/// </summary>
	public int intro;
	/// <summary>
	/// Kickoff phase: 1 waits for the referee's throw, 2 is the throw itself, and 3 has the ball in
	/// the air awaiting the jump. 0 means no kickoff is in progress.
	/// </summary>
	public int kickoff;
	/// <summary>
	/// Random reaction delays of up to ±0.25 s for the two AI jumpers. After a jump they are set to
	/// 999 so the same stick cannot jump again. ReboundJump reuses them for rebound timing.
	/// </summary>
	public float kickoffdelay1;
	public float kickoffdelay2;
	/// <summary>
	/// Random offset added to the shooter's animation timer before the AI releases a shot. A
	/// negative value releases later.
	/// </summary>
	public float shotDelay;
	public int throwin;
	/// <summary>
	/// 1 while Team1 (sticks 0–4) shoots free throws, 2 while Team2 does, and 0 otherwise.
	/// </summary>
	public int freethrow;
	/// <summary>
	/// Free throws left in the current series. It starts at shotPoints of the fouled attempt.
	/// </summary>
	public int freethrowCnt;
	/// <summary>
	/// Team value of the stick that committed the foul; fouled holds the index of the victim.
	/// </summary>
	public int foul;
	public int fouled;
	/// <summary>
	/// Maps each controller slot to the stick it drives, with -1 meaning none. The loops here read
	/// slots 0–3.
	/// </summary>
	public int[] hasCtrl;
	private int sticks = 10;
	private int chearleaders = 7;
	private int referees = 1;
	/// <summary>
	/// hasBall is the holder, hadBall the last holder or passer, getBall the intended receiver of a
	/// flying pass. Each is a stick index, or -1 for none.
	/// </summary>
	public int hasBall = -1;
	public int hadBall = -1;
	public int getBall = -1;
	public int lastTouch = -1;
	public int lastPass = -1;
	public int passTarget = -1;
	/// <summary>
	/// Per-controller run target kept after the stick is released, so the player keeps moving a
	/// little. Vector2.zero means no stored target.
	/// </summary>
	private Vector2[] joyRunTo = new Vector2[5];
	/// <summary>
	/// Countdown in seconds before the ball carrier's AI picks a new action. evalCtrl counts
	/// seconds since the last control switch.
	/// </summary>
	public float evalRun;
	public float evalCtrl;
	/// <summary>
	/// Seconds the current holder has had the ball. It raises AI pass force and affects defence
	/// timing.
	/// </summary>
	public float timeBall;
	/// <summary>
	/// Achievement queued during play. It is unlocked only when prepareThrowin runs next, then
	/// cleared back to Nothing.
	/// </summary>
	private Defs.Achievements unlockAchievementAtNextThrowin = Defs.Achievements.Nothing;
	/// <summary>
	/// 0 makes scoring players cheer at random. Any other value is passed to doChear once they
	/// reach their celebration spot.
	/// </summary>
	public int goalChearType;
	
	public bool isTutor;
	public bool isFastGame;
	public bool isGraveyard;
	public bool isSeason;
	public bool isParty;
	public bool isMultiplayer;
	public bool isRecordingSupported;
	public bool isCheerleaderChanting;

	private int testBall = 5;
	private int testInx;
	
	/// <summary>
	/// World point of the last autorun touch, where zero means no pending touch. touchEndPassTo is
	/// the Team1 stick touched near that point, or -1.
	/// </summary>
	private Vector3 touchEndNodeSpace;
	private int touchEndPassTo;
	/// <summary>
	/// 0 until the throw-in button is released, then 1 if button 1 ended and 2 otherwise. It
	/// latches the throw-in so the release code keeps running until the ball leaves the hand.
	/// </summary>
	private int lastButtonPushed;
	private float lastButtonTime;
	private float throwinPassX;
	private float throwinPassZ;
	private int throwinPassTo;
	
	/// <summary>
	/// Sum and count of frame times while the clock runs. endPeriodAndGame turns them into an
	/// average FPS for analytics.
	/// </summary>
	private float deltaTimeForAnalyticsSum;
	private int deltaTimeForAnalyticsCount;
	
	/// <summary>
	/// All stat arrays have three slots, indexed by the Team value.
	/// </summary>
	[HideInInspector]
	public int[] stat_score;
	[HideInInspector]
	public int[] stat_fieldgoals;
	[HideInInspector]
	public int[] stat_3points;
	[HideInInspector]
	public int[] stat_ball;
	[HideInInspector]
	public int[] stat_shots;
	[HideInInspector]
	public int[] stat_passes;
	[HideInInspector]
	public int[] stat_passok;
	[HideInInspector]
	public int[] stat_steal;
	[HideInInspector]
	public int[] stat_foul;
	[HideInInspector]
	public int[] stat_rebound;
	[HideInInspector]
	public int[] stat_block;
	[HideInInspector]
	public int[] stat_dunk;
	
	//fixed global variables
	public const float HALFX = 14f;
	/// <summary>
	/// Court half extents: the playing area runs from -14 to 14 in x and from -7.5 to 7.5 in z.
	/// Positions elsewhere are mostly expressed in BLOCKX and BLOCKZ grid units.
	/// </summary>
	public const float HALFZ = 7.5f;
	public const float BLOCKX = 1.55555f;
	public const float BLOCKZ = 1.5f;
	public const float MAXX = 19f;
	public const float MAXZ = 10f;
	public const float BALLD = 0.44f;
	public const float BALL_R = 0.22f;
	/// <summary>
	/// Team1 attacks the basket at +BASKETX and Team2 the one at -BASKETX. Shot, dunk and distance
	/// code pick the side from the team.
	/// </summary>
	public const float BASKETX = 12.4f;
	public const float BASKETY = 3.1f;
	public const float BASKETRING_R = 0.37f;
	public const float BASKETNET_DY = 0.6f;
	public const float HEADY = 1.25f;
	public const float HEAD_R = 0.3f;
	public const float BALLBESTSHOT_Y = 2.9f;
	public const int DANCEANIMATIONS = 4;
	public const float DUNKFLYTIME = 1f;
	public const float DUNKHANGTIME = 0.75f;
	/// <summary>
	/// A shot from at least this distance to the basket counts three points.
	/// </summary>
	public const float DIST3POINTER = 6.15f;
	public const float DISTDUNK = 3f;
	
	//ball.out values
	private static int PASS_          = 1;
	/// <summary>
	/// Return codes of RunWithBall, consumed by DoShotPass; 0 means neither a pass nor a shot.
	/// </summary>
	private static int SHOT_          = 2;
	
	public SpriteRenderer logoField;
	public Camera mainCamera;
	public Camera cameraChearleader;
	public Camera cameraChearleader2;
	public Camera cameraKickoff;
	public Camera cameraGoal1;
	public Camera cameraGoal2;
	
	public Joypad joypad;   
    
	private CameraMove cameraMove;
	private float cameraShiftX;
    
	public Basket basket1;
	public Basket basket2;
    
	//Distance lookup for faster distance calculations
	private float[,] distanceTable;
	/// <summary>
	/// 280 × 280 cells at 0.1 spacing cover axis gaps of 0 to 27.9 units, which is the full 28-unit
	/// court length.
	/// </summary>
	public const int distanceTableSize = 280;
    
	// Helper for played sounds
	private float timeSinceLastShoeSound;
	/// <summary>
	/// Records the clip with the recorder when the selected mode supports recording, so replays
	/// have sound. It then plays the clip once at the world origin.
	/// </summary>
	public static void PlayRecordableAudioClip (AudioClip clip, Vector3 pos, float volume = 1)
	{
		PlayerProfile pp = GameEngineSingleton<PlayerProfile>.Instance as PlayerProfile;
		
		if(pp.selectedGameModeDefinition.recordingSupported)
			recorder.RecordAudioClip (clip, volume);
		AudioSource.PlayClipAtPoint(clip, Vector3.zero, volume);
	}
    
	[Header("Audio Clips")]
	public AudioClip audioClipCrowdExcite;
	public AudioClip[] audioClipWhistle;
	public AudioClip audioClipWhistleEnd;
	public AudioClip audioClipCrowdFew;
	public AudioClip audioClipCrowdGoal;
	public AudioClip audioClipCrowdAuuu;
	public AudioClip audioClipCrowdDrums;
	public AudioClip[] audioClipsShoes;
	public AudioClip[] audioClipsShoesSkeleton;
	public AudioClip[] audioClipsCrowdOverlays;
	public AudioClip[] audioClipsGraveyardOverlays;
	public AudioClip audioClipCheerleaders;
	public AudioClip audioClipHorn;
	public AudioClip audioClipNightAmbience;
	
	public AudioSource audioSourceDance;
	public AudioSource audioSourceSlomo;
	public AudioSource audioSourceShoes;
	public AudioSource audioSourceCrowdOverays;
	public AudioSource audioSourceAmbience;
    //Currently recorded values
	public static bool playbackModeActive;
	/// <summary>
	/// Set by recording() so LateUpdate asks the recorder for exactly one frame per recorded
	/// Update.
	/// </summary>
	private bool recordedFrame;
	/// <summary>
	/// Static, so it survives scene reloads and keeps the test fallback in Start active on later
	/// matches. RemoveDelegates clears it.
	/// </summary>
	private static bool selectedGameModeDefinitionWasNull;
    
	/// <summary>
	/// Undoes the four subscriptions made in Start. Without this, the static events would keep
	/// calling into this component after its scene is gone.
	/// </summary>
	public void RemoveDelegates()
	{
		GameEngineAds.OnShowInterstitial -= OnShowInterstitial;
		GameEngineAds.OnHideInterstitial -= OnHideInterstitial;

		GameEngineInput.onControllerDisconnected -= OnControllerDisconnected;

		RewardManager.OnRewardItemUnlocked -= OnRewardItemUnlocked;

		selectedGameModeDefinitionWasNull = false;
	}

	public void OnShowInterstitial ()
	{
		hud.ShowPauseMenu(true);
	}

	public void OnHideInterstitial ()
	{
		TryShowProDialog();
	}

	/// <summary>
	/// Counts interstitial closings in persistent storage and shows the upgrade dialog every Nth
	/// time. N comes from app config and defaults to 5. For example, a stored 4 becomes 5, and 5 %
	/// 5 == 0 shows the dialog. The new count is saved either way.
	/// </summary>
	void TryShowProDialog ()
	{
		int noAdsShowCalls = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(Defs.kNoAdsShowCalls, 0) + 1;
		int noAdsShowCallsAsk = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getInt("Ads/AskBecomeAProDialogSkips", 5);

		if(noAdsShowCalls % noAdsShowCallsAsk == 0)
		{
			Dialog dialog = Instantiate(hud.prefabDialog.gameObject).GetComponent<Dialog>();

			dialog.labelHeader.text = "成为一个职业";
			dialog.labelButtonLeft.text = "不";
			dialog.labelButtonRight.text = "是的";
			dialog.labelTitle.text = "解锁所有的奖励";

			// The remove-ads line is only appended for installs that are not of the paid type.
			if(GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType != GameEngineStorage.InstallType.PAID)
				dialog.labelTitle.text += "移除广告";

			dialog.labelText.text = string.Empty;
			dialog.onRightButton = OnPurchase;
			dialog.initialSelectedGameObject = dialog.panelButtonRight;
			dialog.onCloseIsLeft = true;

			// The dialog is pushed through the scene object named MenuManager, so that object must
			// exist while a match runs.
			MenuManager menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
			menuManager.PushMenu(dialog);
		}

		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(Defs.kNoAdsShowCalls, noAdsShowCalls);
	}
	
	public void OnPurchase ()
	{
		GameEngineSingleton<GameEngineInAppPurchase>.Instance.PurchaseProduct (0);
	}
	
	public void OnControllerDisconnected ()
	{
		hud.ShowTutorDialog("CONTROLLER DISCONNECTED", "Please reconnect the controller and continue with OK.", false);
	}
		
	/// <summary>
	/// Dunk rewards are added to every player's rewardedDunks list, so any stick can perform a
	/// newly unlocked dunk.
	/// </summary>
	public void OnRewardItemUnlocked (RewardItem rewardItem)
	{
		hud.ShowRewardBubble(rewardItem);
		
		if(rewardItem is DunkDefinition)
		{
			foreach(Stick stick in stick)
				stick.rewardedDunks.Add(rewardItem as DunkDefinition);
		}
	}
	
	/// <summary>
	/// Pausing is done purely through Time.timeScale. IsPause therefore treats any scale other than
	/// exactly 0 as running.
	/// </summary>
	public static void SetPause (bool pause)
	{
		Time.timeScale = pause ? 0 : 1;
	}
	
	public static bool IsPause ()
	{
		return Time.timeScale == 0;
	}
	
	public bool IsDunking ()
	{
		// A stick is dunking while it holds the ball and its dunk state is non-zero. updateTime
		// stops the clock and moveCamera switches to a basket camera during this time.
		return hasBall != -1 && stick[hasBall].dunk != 0;
	}

	/// <summary>
	/// Frees unused assets and forces a collection before the match objects are created.
	/// </summary>
	void Awake ()
	{
		recordedFrame = false;
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	/// <summary>
	/// Builds the match in a fixed order. Singletons and event hooks come first, then mode flags
	/// and analytics, the court and its tiles, the sticks, the ball and camera, and the stats.
	/// preparePeriod and prepareKickoff then set positions, and the recorder is registered last.
	/// preparePeriod must run before prepareKickoff because it assigns the roles and base positions
	/// that kickoff placement reads.
	/// </summary>
	void Start ()
	{
		// Match lengths in minutes, indexed by pp.time. Index 4 is the 2-minute option.
		float[] minutes = new float[] {4, 6, 8, 16, 2};

		GameEngineSingleton<RewardManager>.Instance.StartNewGame();

		recorder = GameObject.Find("Recorder").GetComponent<Recorder>();
		joypad = GameObject.Find("Hud").GetComponent<Joypad>();

		GameEngineSingleton<GameEngine>.Initialize ();
		GameEngineSingleton<GameEngineAudio>.Instance.StopBackgroundMusic();

		GameEngineAds.OnShowInterstitial += OnShowInterstitial;
		GameEngineAds.OnHideInterstitial += OnHideInterstitial;

		GameEngineInput.onControllerDisconnected += OnControllerDisconnected;

		RewardManager.OnRewardItemUnlocked += OnRewardItemUnlocked;
		
		pp = GameEngineSingleton<PlayerProfile>.Instance;
		
		GameEngineSingleton<GameEngine>.Instance.location = "Game";
		
		hasCtrl = new int[] {-1, -1, -1, -1, -1};

		// Without a chosen game mode, for example when the scene is started directly, a Quick Game
		// with fixed settings is set up: one human on Team1 and no intro.
		if(pp.selectedGameModeDefinition == null || selectedGameModeDefinitionWasNull)
		{
			//for testing : choose quickGame without menu
			Debug.Log("*** test without menu ***");
			
			selectedGameModeDefinitionWasNull = true;
			pp.selectedGameModeDefinition = pp.gameModeDefinitions.Find(x => x.name.Contains("QuickGame"));
			pp.level = 2;
			pp.autoRun = false;
			pp.time = 0;
			pp.homeMatch = true;
			skipIntro = true;
			pp.demo = false;
			if(!pp.demo)
			{
				pp.players = 1;
				pp.playersTeam[0] = Team.Team1;
			}
		}
		
		// Default teams come from the first and thirtieth team definitions, so the list needs at
		// least 30 entries.
		if(pp.selectedTeam1 == null)
		{
			pp.selectedTeam1 = pp.teamDefinitions[0];
			pp.selectedTeam2 = pp.teamDefinitions[29];
			pp.teamColors[0] = 0;
			pp.teamColors[1] = 1;
		}

		isTutor = pp.selectedGameModeDefinition.gameMode == GameMode.Tutorial;
		isFastGame = pp.selectedGameModeDefinition.gameMode == GameMode.QuickGame;
		isGraveyard = pp.selectedGameModeDefinition.gameMode == GameMode.Graveyard;
		isSeason = pp.selectedGameModeDefinition.gameMode == GameMode.Season;
		isParty = pp.selectedGameModeDefinition.partyMode;
		isMultiplayer = pp.players > 1;
		isRecordingSupported = pp.selectedGameModeDefinition.recordingSupported;
		audioSourceAmbience.volume = 1;

		if(isFastGame)
		{
			if(isParty)
			{
				GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play",
				                                                           new Dictionary<string, object>(){ {"Type", "Quick Game Party"} }, "Play", "Quick Game Party");
			}
			else if(isMultiplayer)
			{
				GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play",
				                                                           new Dictionary<string, object>(){ {"Type", "Quick Game Multiplayer"} }, "Play", "Quick Game Multiplayer");
			}
			else
			{
				GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play",
				                                                           new Dictionary<string, object>(){ {"Type", "Quick Game"} }, "Play", "Quick Game");
			}
		}
		else if(isTutor)
		{
			GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play",
			                                                           new Dictionary<string, object>(){ {"Type", "Tutorial"} }, "Play", "Tutorial");
		}
		else if(isGraveyard)
		{
			GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play",
			                                                           new Dictionary<string, object>(){ {"Type", "Graveyard"} }, "Play", "Graveyard");

			audioSourceAmbience.Stop();
			audioSourceAmbience.clip = audioClipNightAmbience;
			audioSourceAmbience.volume = 0.425f;
		}

		if(isSeason)
		{
			if(!pp.selectedGameModeDefinition.seasonDefinition.isSeason)
			{
				GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play",
				                                                           new Dictionary<string, object>(){ {"Type", "Cup"} }, "Play", "Cup");
			}

			if(pp.selectedGameModeDefinition.seasonDefinition.isSeason)
			{
				GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play",
				                                                           new Dictionary<string, object>(){ {"Type", "Season"} }, "Play", "Season");
			}

			if(pp.selectedGameModeDefinition.seasonDefinition.isWBCBL)
			{
				GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play",
				                                                           new Dictionary<string, object>(){ {"Type", "WBCBL"} }, "Play", "WBCBL");
			}
		}

		// pp.level maps 0–3 to Easy, Normal, Hard and Pro. Any other value keeps "Easy".
		if(isFastGame || isTutor || isSeason)
		{
			string difficulty = "Easy";

			switch(pp.level)
			{
				case 1:
				{
					difficulty = "Normal";
					break;
				}
				case 2:
				{
					difficulty = "Hard";
					break;
				}
				case 3:
				{
					difficulty = "Pro";
					break;
				}
			}

			GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Settings",
			                                                           new Dictionary<string, object>
			                                                           {
				{"Running", pp.autoRun ? "Automatic": "Manual"},
				{"Time", ((int)minutes[pp.time]).ToString() + " min"},
				{"Difficulty", difficulty},
				{"Players", string.Empty + GameEngineSingleton<PlayerProfile>.Instance.players.ToString() + " players"},
			});
		}
		
		if(isTutor)
			skipIntro = true;
		
		// Location number 1 is the normal arena and 2 the graveyard. The graveyard also forces
		// difficulty level 1.
		var stadiumNo = 1;
		
		if(isGraveyard)
		{
			stadiumNo = 2;
			pp.level = 1;
		}

		GameObject locations = GameObject.Find("Locations");
		Location[] locationsWithField = locations.transform.GetComponentsInChildren<Location>(true);
		Transform field = null;
		
		// Only the matching location's FieldObjects, baskets and optional camera are enabled. Its
		// own object is disabled, so the court drawn is the tile grid built below, not the
		// location sprite.
		foreach(Location locationWithField in locationsWithField)
		{
			if(locationWithField.no == stadiumNo)
			{
				field = locationWithField.transform;

				locationWithField.gameObject.SetActive(false);
				locationWithField.FieldObjects.gameObject.SetActive(true);

				basket1 = locationWithField.BasketLeft.GetComponent<Basket>();
				basket2 = locationWithField.BasketRight.GetComponent<Basket>();
				
				if(locationWithField.camera != null)
				{
					mainCamera.gameObject.SetActive(false);
					locationWithField.camera.gameObject.SetActive(true);
					mainCamera = locationWithField.camera;
				}
			}
			else
			{
				locationWithField.gameObject.SetActive(false);
				locationWithField.FieldObjects.gameObject.SetActive(false);
			}
		}

		// Cuts the court sprite into a 20 × 10 grid of separate sprites laid flat on the floor.
		// Each tile is scaled 0.01 larger so neighbours overlap. For example, a 28-unit-wide field
		// gives 1.4-unit tiles, and tile x=0 is centred at -14 + 0.7 = -13.3.
		int gridX = 20;
		int gridY = 10;
		SpriteRenderer fieldSpriteRenderer = field.GetComponent<SpriteRenderer>();
		float fieldWidth = fieldSpriteRenderer.sprite.bounds.size.x * field.localScale.x;
		float fieldWidthSub = fieldWidth / gridX;
		float fieldHeight = fieldSpriteRenderer.sprite.bounds.size.y * field.localScale.y;
		float fieldHeightSub = fieldHeight / gridY;

		for(int x=0 ; x<gridX ; x++)
		{
			for(int y=0 ; y<gridY ; y++)
			{
				var fieldGO = new GameObject("Field." + x + "." + y);
				fieldGO.transform.SetParent(locations.transform);
				fieldGO.transform.position = new Vector3(-fieldWidth * 0.5f + fieldWidthSub * 0.5f + x * fieldWidthSub, field.position.y, -fieldHeight * 0.5f + fieldHeightSub * 0.5f + y * fieldHeightSub);
				fieldGO.transform.rotation = Quaternion.Euler(90, 0, 0);
				fieldGO.transform.localScale = new Vector3(field.localScale.x + 0.01f, field.localScale.y + 0.01f, field.localScale.z + 0.01f);
				fieldGO.AddComponent<SpriteRenderer>();
				SpriteRenderer fieldGO_SpriteRenderer = fieldGO.GetComponent<SpriteRenderer>();
				fieldGO_SpriteRenderer.sortingOrder = fieldSpriteRenderer.sortingOrder; 
				// Each tile takes the matching sub-rectangle of the source texture in pixels, so
				// tile (x, y) shows the part of the image at the same grid cell.
				float texSizeX = fieldSpriteRenderer.sprite.rect.width / gridX;
				float texSizeY = fieldSpriteRenderer.sprite.rect.height / gridY;
				Rect rect = new Rect(x * texSizeX, y * texSizeY, texSizeX, texSizeY);
				fieldGO_SpriteRenderer.sprite = Sprite.Create(fieldSpriteRenderer.sprite.texture, rect, new Vector2(0.5f, 0.5f));
				fieldGO_SpriteRenderer.material = fieldSpriteRenderer.material;
			}
		}
			
		// stick[0] is the scene's Stickman and the other nine are clones of it. life and
		// timerEvalRun are staggered by 0.015 s per index so AI evaluations do not all fire on the
		// same frame.
		stick = new Stick[sticks];
		stick[0] = GameObject.Find("Stickman").GetComponent<Stick>();
		for(var i = 0; i < sticks; i ++) 
		{
			if(i != 0)
				stick[i] = (Stick)Stick.Instantiate(stick[0]);
			stick[i].KI = i;
			stick[i].life = i * 0.015f;
			stick[i].timerEvalRun = i * 0.015f;
			// Indices above 4 join Team2 and are rotated 180 degrees to face the other way.
			stick[i].team = i > 4 ? Team.Team2 : Team.Team1;
			stick[i].rot3d = stick[i].team != Team.Team1 ? 180 : 0;
			
			stick[i].active = !isTutor;
			// In the tutorial only Team1 and opponents 5 and 8 take part. The rest stay inactive
			// and are parked off court by updateSticks.
			if(isTutor)
			{
				if(stick[i].team == Team.Team1 || i == 5 || i == 8)
					stick[i].active = true;
			}
			
			stick[i].name = "Stickman/" + stick[i].team + "/KI:" + stick[i].KI;
			stick[i].doStand();
		}
		
		chearleader = new Stick[chearleaders];
		for(var i = 0; i < chearleaders; i ++) 
		{
			chearleader[i] = (Stick)Stick.Instantiate(stick[0]);
			chearleader[i].KI = 100 + i;
			// Cheerleaders take the home team's side.
			chearleader[i].team = pp.homeMatch ? Team.Team1 : Team.Team2;
			chearleader[i].active = false;
			chearleader[i].role = Role.Chearleader;
			chearleader[i].name = "Chearleader/" + i;
		}

		referee = new Stick[referees];
		for(var i = 0; i < referees; i ++) 
		{
			referee[i] = (Stick) Stick.Instantiate (stick [0]);
			referee [i].KI = 200 + i;
			referee [i].team = Team.NotSet;
			referee [i].active = false;
			referee [i].role = Role.Referee;
			referee [i].name = "Referee/" + i;
		}

		ball = GameObject.Find("Ball").GetComponent<Ball>();
		ball.reset(0, 0, 0);
		cameraMove = mainCamera.GetComponent<CameraMove>();
        // The camera starts 1.4 times farther out than its base offset.
        cameraMove.transform.position = new Vector3(0, cameraMove.basePos.y * 1.4f, cameraMove.basePos.z * 1.4f);
		cameraGoal1.gameObject.SetActive(false);
		cameraGoal2.gameObject.SetActive(false);
		
		pref_defense = new float[3];
		pref_offense = new float[3];
		pref_defense[1] = pp.selectedTeam1.defense / 100f;
		pref_offense[1] = pp.selectedTeam1.offense / 100f;

		pref_defense[2] = pp.selectedTeam2.defense / 100f;
		pref_offense[2] = pp.selectedTeam2.offense / 100f;

		if(pp.homeMatch)
			logoField.sprite = pp.selectedTeam1.logo;
		else
			logoField.sprite = pp.selectedTeam2.logo;

		GameEngineSingleton<GameEngineAudio>.Instance.audioListener = GetComponent<AudioListener>();
		GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.volume = 1;

		logText = string.Empty;

		// Three slots per stat so that index 1 is Team1 and 2 is Team2.
		stat_score = new int[3];
		stat_fieldgoals = new int[3];
		stat_3points = new int[3];
		stat_ball = new int[3];
		stat_shots = new int[3];
		stat_passes = new int[3];
		stat_passok = new int[3];
		stat_steal = new int[3];
		stat_foul = new int[3];
		stat_rebound = new int[3];
		stat_block = new int[3];
		stat_dunk = new int[3];
		
		//reset
		intro = 1;
		// The distance table must exist before preparePeriod and prepareKickoff, because the AI
		// and placement code call distance().
		timeStep = 48f / minutes[pp.time];
		InitDistanceTable();

		preparePeriod();
		prepareKickoff();
		
		// Without an intro, players and referee jump straight to their kickoff spots and the
		// cheerleaders take their sideline places at once.
		if(skipIntro)
		{
			intro = 0;
			foreach(Stick stick in stick)
			{
				stick.pos3d = stick.runTo;
				stick.doStand();
			}
			foreach(Stick stick in referee)
            {
                stick.pos3d = stick.runTo;
                stick.doStand();
            }
			setChearleadersForGame();
		}
        
		//recording prep
		if(isRecordingSupported)
		{
			for(var i=0 ; i<sticks ; i++)
			{
				recorder.AddObject(stick[i].transform, RecordObject.RecordFlags.RecordDefaults);
				recorder.AddObject(stick[i].visualParts, RecordObject.RecordFlags.RecordDefaults);
				recorder.AddObject(stick[i].arrow, RecordObject.RecordFlags.RecordPrefabDefaults);
				recorder.AddObject(stick[i].control, RecordObject.RecordFlags.RecordPrefabDefaults);
				
				foreach(var bodyPart in stick[i].animatedCharacter.ragdollBodyParts)
					recorder.AddObject(bodyPart.transform, RecordObject.RecordFlags.RecordDefaults);
			}

			for(var i=0 ; i<chearleaders ; i++)
			{
				foreach(var bodyPart in chearleader[i].animatedCharacter.ragdollBodyParts)
					recorder.AddObject(bodyPart.transform, RecordObject.RecordFlags.RecordDefaults);
			}
            
			for(var i=0 ; i<referees ; i++)
			{
				recorder.AddObject(referee[i].transform, RecordObject.RecordFlags.RecordDefaults);
				recorder.AddObject(referee[i].visualParts, RecordObject.RecordFlags.RecordDefaults);
				
				foreach(var bodyPart in referee[i].animatedCharacter.ragdollBodyParts)
					recorder.AddObject(bodyPart.transform, RecordObject.RecordFlags.RecordDefaults);
			}

			recorder.AddObject(ball.transform, RecordObject.RecordFlags.RecordPosition | RecordObject.RecordFlags.RecordOrientation | RecordObject.RecordFlags.RecordScale);
			recorder.AddObject(ball.shadow.transform, RecordObject.RecordFlags.RecordDefaults);
			
			recorder.AddObject(mainCamera.transform, RecordObject.RecordFlags.RecordDefaults);
            
			recorder.AddObject(basket1.basketTop.transform, RecordObject.RecordFlags.RecordDefaults);
			recorder.AddObject(basket2.basketTop.transform, RecordObject.RecordFlags.RecordDefaults);
		}

		if(isTutor)
			GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.TutorialStarted);
		else if(isFastGame && !pp.demo)
			GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.QuickgameStarted);
	}
	
	public bool isSpecial
	{
		get
		{
			// True during a kickoff, throw-in or free-throw series. SpecialAI runs instead of
			// GameAI and normal-play checks are skipped.
			return kickoff != 0 || throwin != 0 || freethrow != 0;
		}
	}
	
	public bool isGameRunning
	{
		get
		{
			// end < 2 keeps the game running while end is 1, so a shot released before the horn
			// can still score.
			return !isSpecial && start != 0 && end < 2 && out_ == 0 && goal == 0 && foul == 0;
		}
	}
	
	public Team hasBallTeam
	{
		get
		{
			// Team of the current holder, or NotSet when the ball is loose.
			if(hasBall == -1)
				return Team.NotSet;
			return stick[hasBall].team;
		}
	}
	
	/// <summary>
	/// Advances all timers, then either plays the intro or runs one play step. In that step,
	/// gameStarters and freeThrow consume flags set last frame, and checkBall raises new ones.
	/// changeControl and updateSticks move players, updateTime and endPeriodAndGame run the clock,
	/// and recording() captures the result last. Nothing but timers runs while a replay is active.
	/// </summary>
	void Update()
	{
		timer += deltaTime;
		timerSound += deltaTime;
		life += deltaTime;
		timeSincePrepareKickoff += deltaTime;
		timeSinceLastShoeSound += deltaTime;
		timeSinceLastCrowdOverlay += deltaTime;
		
		// Autorun hides the on-screen controls and turns taps into touch targets read by the AI.
		if(pp.autoRun)
		{
			joypad.showControls = false;
			getAutoRunTouch();
		}
		
		if(intro != 0)
			doIntro();
		else if(!playbackModeActive)
		{
			if(isTutor)
			{
				ShowTutor();
			}
			else if(pp.autoRun)
			{
				ShowAutorunInfo();
			}
			else if(pp.level == 0)
			{
				ShowEasyGameInfo();
			}

			moveCamera();
			gameStarters();
			freeThrow();
			checkBall();
			changeControl();
			updateSticks();
			updateReferee();
			updateChearleaders();
			updateTime();
			endPeriodAndGame();
			recording ();
		}
	}

	public void LateUpdate ()
	{
		// Records at most one frame after each Update that requested it, after all animation for
		// that frame has been applied.
		if(recordedFrame && isRecordingSupported)
		{
			recordedFrame = false;
			recorder.RecordNextFrame();
		}
	}
	
	/// <summary>
	/// Simulates a foul on the current holder. foul becomes the other team, the holder falls and
	/// the ball is knocked up, so the normal foul path leads to two free throws.
	/// </summary>
	public void TestFreethrow()
	{
		if(hasBall != -1)
		{
			foul = stick[hasBall].team != Team.Team1 ? 1 : 2;
			fouled = stick[hasBall].KI;
			shotPoints = 2;
			freethrowCnt = shotPoints;
			getBall = -1;
			hadBall = hasBall;
			hasBall = -1;
			timer = 0;
			stick[hadBall].doFaint();
			ball.setAcceleration(rnd(-8f, 8f), MAXZ, rnd(-8f, 8f));
		}
	}
	
	Ball[] balls;
	/// <summary>
	/// Shot test: spawns 30 balls in three columns of ten and shoots one toward the right basket
	/// once per second, with the camera following it. Each shot advances testBall by 10, so balls
	/// 0, 10 and 20 are the ones shot.
	/// </summary>
	private void Tests()
	{
		cameraMove.Follow(ball.gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);
		
		if(balls == null)
		{
			balls = new Ball[30];
			balls[0] = ball;
			for(var i=1 ; i<30 ; i++)
			{
				balls[i] = (Ball)Ball.Instantiate(ball); 
				balls[i].shadow = (Transform)Transform.Instantiate(balls[0].shadow);
			}
			
			ball.reset(-8.5f, 0, 0);
			
			for(var i=1 ; i<10 ; i++)
				balls[i].reset(-11, 0, -8 + i * 1.6f);
			for(var i=10 ; i<20 ; i++)
				balls[i].reset(-8, 0, -8 + (i - 10) * 1.6f);
			for(var i=20 ; i<30 ; i++)
				balls[i].reset(-5, 0, -8 + (i - 20) * 1.6f);
			
			testBall = 0;
		}
		
		if(life >= 1 && testBall < 30)
		{
			hasBall = -1;
			cameraMove.Follow(balls[testBall].gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);
			balls[testBall].y = BALLBESTSHOT_Y;
			balls[testBall++].shotTo(-1, 0);	//shot to right goal (from left)
			life = 0;
			
			testBall = testBall + 9;
		}
	}
	
	public void recording()
	{
		// Records only while unpaused and from 1 s after prepareKickoff, which resets the
		// recorder. Recording stops altogether when the mode does not support it.
		if(isRecordingSupported && !IsPause() && timeSincePrepareKickoff >= 1.0f)
		{
			recordedFrame = true;
			recorder.Record(time, deltaTime);
		}
	}
	
	public void OnPlayback(bool playbackMode)
	{
		// Entering playback saves the live object state before the recorder moves things. Leaving
		// it restores that state, then every stick and the ball are told about the mode change.
		if(playbackMode)
		{
			recorder.SaveObjects();
			audioSourceDance.Stop();
		}
		else
			recorder.RestoreObjects();
		
		foreach(Stick stick in stick)
			stick.OnPlayback(playbackMode);
		foreach(Stick stick in chearleader)
			stick.OnPlayback(playbackMode);
		foreach(Stick stick in referee)
			stick.OnPlayback(playbackMode);
		
		ball.OnPlayback(playbackMode);
		
		playbackModeActive = playbackMode;
	}
	
	/// <summary>
	/// Chooses the camera target by priority: the winner's first stick, the basket camera during a
	/// dunk or after a goal, the ball during free throws, and otherwise the ball offset by
	/// cameraShiftX.
	/// </summary>
	private void moveCamera()
	{
		//move camera a little bit in running direction
		if(kickoff != 0 || throwin != 0)
		{
			// At kickoff the shift shrinks by a factor 4 per frame toward 0. During a throw-in it
			// drifts 0.25 per frame toward +x for Throwin1 (out value 20) and toward -x otherwise.
			if(kickoff != 0)
			{
				cameraShiftX *= 0.25f;
			}
			else
			{
				cameraShiftX += (throwin != 20 ? -0.25f : 0.25f);
			}
			cameraMove.Follow(ball.gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);
		}
		else if(hadBall != -1)
		{
			// In play the shift drifts toward the last holder's attacking side. A Team1 holder
			// running back toward -x collapses it instead.
			if(stick[hadBall].team == Team.Team1 && stick[hadBall].runDir.x < 0f)
				cameraShiftX *= 0.25f;
			else
				cameraShiftX += (stick[hadBall].team != Team.Team1 ? -0.25f : 0.25f);
		}
		
		// The shift is clamped to ±5 for a wide field of view (over 10) and ±4 otherwise.
		var mCam = mainCamera.fov > MAXZ ? 5f : 4f; 
		cameraShiftX = Mathf.Clamp(cameraShiftX, -mCam, mCam);
		
		if(won != Team.NotSet && timer > 2)
		{
			cameraMove.Follow(won != Team.Team1 ? stick[5].gameObject : stick[0].gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);
		}
		else if(IsDunking())
		{
			if(cameraMove.follow != null)
			{
				Camera dunkCamera = stick[hasBall].team != Team.Team1 ? cameraGoal1 : cameraGoal2; 
				cameraMove.TransformTo(dunkCamera.transform, 0.5f, 1);
			}
		}
		else if(freethrow != 0 || won != Team.NotSet)
		{
			cameraMove.Follow(ball.gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);
		}
		else if(goal != 0)
		{
			if(cameraMove.follow != null)
			{
				Camera dunkCamera = goal != 1 ? cameraGoal1 : cameraGoal2;
				cameraMove.TransformTo(dunkCamera.transform, 0, 1);
			}
		}
		else
		{
			cameraMove.Follow(ball.gameObject, cameraShiftX, cameraMove.basePos.y, cameraMove.basePos.z);
		}
	}
	
	/// <summary>
	/// Detects goals, outs, shot-clock violations and fouls while play runs, and freezes play when
	/// one occurs. It also handles free-throw baskets and ring hits, which may happen outside
	/// normal play.
	/// </summary>
	private void checkBall()
	{
		if(isGameRunning)
		{
			// lastTouch remembers who touched the ball last, so an out can be awarded against that
			// team. It defaults to stick 0.
			if(hadBall != -1)
				lastTouch = hadBall;
			if(lastTouch == -1)
				lastTouch = 0;
			
			if(ball.isGoal)
			{
				// A ball scored at or left of centre went into the -x basket, so Team2 scored.
				goal = ball.x <= 0 ? 2 : 1;
			}
			if(ball.x > HALFX || ball.x < -HALFX || ball.z > HALFZ || ball.z < -HALFZ)
			{
				// The ball must have been airborne for more than 0.2 s beyond the line before the
				// out counts.
				if(ball.flyTime > 0.2f)	//ball already out for more than 12 frames
					out_ = stick[lastTouch].team != Team.Team1 ? (int)Out.Throwin1 : (int)Out.Throwin2;
			}
			
			
			var intervention = false;
			// When the shot clock ends with the ball held, the other team gets a throw-in on the
			// holder's own baseline, x = ±HALFX.
			if(timeShot < 0.1f && hasBall != -1)
			{
				out_ = stick[hasBall].team != Team.Team1 ? (int)Out.Throwin1 : (int)Out.Throwin2;
				outPos = new Vector3(stick[hasBall].team != Team.Team1 ? -HALFX : HALFX, 0, 0);
				intervention = true;
				PlayWhistle(Whistle.Intervention);
			}
			else if(out_ != 0)
			{
				PlayWhistle(Whistle.KickOff);
			}
			if(foul != 0)
			{
				if(foul == 1)
					foul = (int)Out.Foul1;
				else if(foul == 2)
					foul = (int)Out.Foul2;
			}
			
			// Any stoppage freezes all sticks and clears the holder. outPos is taken from the ball
			// unless the violation above already chose it.
			if(out_ != 0 || goal != 0 || foul != 0)
			{
				timer = 0;
				
				if(!intervention)
					outPos = new Vector3(ball.x, 0, ball.z);
				
				for(var i=0 ; i<sticks ; i++)
					stick[i].dontRun = true;
				
				if(goal != 0)
				{
					stat_score[goal] += shotPoints;
					// A two-pointer that is not a dunk counts as a field goal; dunks and
					// three-pointers have their own counters.
					stat_fieldgoals[goal] += shotPoints == 2 && !ball.dunking ? 1 : 0;
					stat_dunk[goal] += ball.dunking ? 1 : 0;
					stat_3points[goal] += shotPoints == 3 ? 1 : 0;

					if(goal == 1 && !pp.demo && !isTutor && !isParty && !isMultiplayer)
					{
						if(shotPoints == 2)
						{
							unlockAchievementAtNextThrowin = Defs.Achievements.FieldGoalInGame_1;
						}
						else if(shotPoints == 3)
						{
							unlockAchievementAtNextThrowin = Defs.Achievements.ThreePointerInGame;
						}

						// Team1 can gain at most 3 points per basket, so the windows 10–13 and
						// 20–23 are met on the basket that first crosses 10 or 20.
						if(stat_score[1] >= 10 && stat_score[1] <= 13)
						{
							unlockAchievementAtNextThrowin = Defs.Achievements.PointsInGame_10;
						}
						else if(stat_score[1] >= 20 && stat_score[1] <= 23)
						{
							unlockAchievementAtNextThrowin = Defs.Achievements.PointsInGame_20;
						}
					}

					if(isParty)
					{
						if(goal == 1)
						{
							pp.partyPlayer.goalsSelfRound += shotPoints;
							pp.partyPlayer.goalsSelfTotal += shotPoints;
						}
						else if(goal == 2)
						{
							pp.partyPlayer.goalsOtherRound += shotPoints;
							pp.partyPlayer.goalsOtherTotal += shotPoints;
						}

						GameEngineSingleton<GameEngineStorage>.Instance.Save();
					}

					if(isGraveyard)
						PlayRecordableAudioClip (audioClipCrowdFew, Vector3.zero);
					PlayRecordableAudioClip (audioClipCrowdGoal, Vector3.zero);

					if(HasPlayers((Team)goal) && !isTutor)
					{
						if(shotPoints == 1)
						{
							GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.FreeThrowsCompleted);
						}

						for(var i=0 ; i<shotPoints ; i++)
						{
							GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.Points);
						}
						
						if(shotPoints == 3)
						{
							GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.ThreePointers);
						}
					}
					
					if(!isTutor && !isGraveyard)
						((CameraMove)mainCamera.GetComponent<CameraMove>()).Shake(2f);
				}
                
				hadBall = hasBall;
				hasBall = -1;
				timer = 0;
			}
		}
		
		// Free throws run while isSpecial holds, so isGameRunning is false and the basket must be
		// detected here. Each free-throw basket adds one point.
		if(freethrow != 0 && goal == 0 && ball.isGoal)
		{
			goal = ball.x <= 0 ? 2 : 1;
			stat_score[goal]++;

			if(HasPlayers((Team)goal) && !isTutor)
			{
				GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.FreeThrowsCompleted);
				GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.Points);
			}

			PlayRecordableAudioClip (audioClipCrowdGoal, Vector3.zero);
		}
		
		// A ring hit clears all possession so both teams can contest the rebound. The shooter is
		// kept as lastTouch.
		if(ball.hitRing && hadBall != -1)
		{
			if(!isTutor && !isGraveyard)
				PlayRecordableAudioClip (audioClipCrowdAuuu, Vector3.zero);
			if(hadBall != -1)
				lastTouch = hadBall;
			
			getBall = -1;
			hasBall = -1;
			hadBall = -1;
		}
	}
	
	/// <summary>
	/// Turns pending stoppages into restarts after a wait, and manages the button lock and
	/// auto-release during kickoff, throw-in and free throws.
	/// </summary>
	private void gameStarters()
	{
		HasCtrl(hasBall);

		// After a basket, and once any free throws are done, the conceding team gets a goal kick.
		// This happens after 2 s, or after 1 s on a button press. When both teams are human, only
		// the scorer's controller may press.
		if(goal != 0 && freethrowCnt == 0)
		{
			Team unlockForTeam = Team.NotSet;
			if(HasPlayers(Team.Team1) && HasPlayers(Team.Team2))
				unlockForTeam = (Team)goal;
			if(timer > 2 || (timer > 1 && joypad.ButtonPush(0, true, unlockForTeam)))
			{
				if(goal == 1)
				{
					out_ = (int)Out.Goalkick2;
				}
				else if(goal == 2)
				{
					out_ = (int)Out.Goalkick1;
				}
				
				prepareGoalkick();
			}
		}
        
		// Throw-ins start after the same 2 s, or 1 s plus a button. Goal kicks never reach here
		// because prepareGoalkick already cleared out_.
		if(out_ != 0 && end == 0)
		{
			Team team;
			if(out_ == (int)Out.Goalkick1 || out_ == (int)Out.Throwin1)
				team = Team.Team1;
			else
				team = Team.Team2;

			if(timer > 2 || (timer > 1 && joypad.ButtonPush(0, true, team)))
			{
				if(out_ == (int)Out.Throwin1 || out_ == (int)Out.Throwin2)
					prepareThrowin();
			}
		}
        
		// While timer is between 0.25 s and DUNKHANGTIME, 0.5 is added and the whistle sounds.
		// From 0.26 s the timer jumps to 0.76 s, so it whistles once. After 2.5 s, foul 2 gives
		// Team1 the free throws and foul 1 gives them to Team2.
		if(foul != 0 && end == 0)
		{
			if(timer > 0.25f && timer < DUNKHANGTIME)
			{
				timer += 0.5f;
				PlayWhistle(Whistle.Intervention);
			}

			if(timer > 2.5f)
			{
				freethrow = foul != 1 ? 1 : 2;
				// The number of free throws equals the points of the attempt that was fouled.
				freethrowCnt = shotPoints;
				prepareFreethrow();
			}
		}

		// Stick 9's distance to its spot gates the kickoff. While it is still moving the timer
		// keeps being reset to 0–0.5 s. Once timer lands in [1, 1.5) it is set to 1.5 so the
		// whistle and start fire only once.
		if(kickoff != 0 && start == 0)
		{
			//check if player are in right position
			if(distToRunTo(9) > BLOCKX * 0.1)
			{
				timer = rnd(0f, 0.5f);
			}
			if(timer >= 1 && timer < BLOCKZ)	//start after ... seconds
			{
				timer = BLOCKZ;
				start = 1;
				joypad.ButtonReset(0);
				PlayWhistle(Whistle.KickOff);
			}
		}
		
		// From the second period a button press snaps every stick to its kickoff spot.
		if(period > 1 && kickoff != 0 && start == 0 && joypad.ButtonPush(0, true))
		{
			foreach(Stick stick in stick)
			{
				if(distToRunTo(stick) > 0.1f)
					stick.pos3d = stick.runTo;    
			}
		}
		
		if(kickoff != 0 || throwin != 0 || freethrow != 0)
		{
			// The special-phase timer stays at 0 until a holder exists and stands at its target.
			// Waits therefore begin only when everyone is in place.
			if((throwin != 0 || freethrow != 0) && hasBall == -1)
			{
				timer = 0;
			}
			else if(distToRunTo(hasBall) > BLOCKX * 0.1f)
			{
				timer = 0;
			}
			// The action button stays locked during the first 0.5 s for human games, during the
			// first second for AI holders, and before the kickoff starts.
			if((!pp.demo && timer <= 0.5f) || (!HasCtrl(hasBall) && timer <= 1) || (start == 0 && freethrow == 0))
			{
				joypad.ButtonReset(0, false);
				if(kickoff == 0)
			        touchEndNodeSpace = Vector3.zero;
			}
			else
			{
				// After 10 s, or for AI or demo holders, the button is forced. For a throw-in it
				// is released (-1); for a free throw it is pressed (1).
				if(pp.demo || !HasCtrl(hasBall) || timer > MAXZ)
					joypad.button1 = freethrow == 0 ? -1 : 1;
			}
		}
	}
	
	/// <summary>
	/// Counts down the free-throw series while the ball is loose. The last throw ends as soon as it
	/// scores, hits the ring, leaves the court or bounces. Earlier throws end after 3 s of flight
	/// and set up the next one.
	/// </summary>
	private void freeThrow()
	{
		if(freethrow != 0 && hasBall == -1)
		{
			if(freethrowCnt == 1 && (ball.isGoal || ball.hitRing || Mathf.Abs(ball.x) > HALFX || ball.bounce))
			{
				freethrowCnt--;
			}
			else if(ball.flyTime > 3)
			{
				freethrowCnt--;
				prepareFreethrow();
			}
			
			// When the series ends, freethrow is cleared. A made last throw then runs the normal
			// goal path in gameStarters.
			if(freethrowCnt == 0)
			{
				joypad.ButtonReset(0, false);
				freethrow = 0;
			}
		}
	}

	public void TryPlayShoeSound()
	{
		// Shoe squeaks are spaced at least 0.2 s apart and also pass a GetRandomBool(20) check.
		// Graveyard matches use the skeleton set, and pitch and volume are varied a little.
		if(timeSinceLastShoeSound > 0.2f && GameEngineMath.GetRandomBool (20))
		{
			AudioClip audioClip = null;

			if(isGraveyard)
			{
				int clipIndex = UnityEngine.Random.Range(0, audioClipsShoesSkeleton.Length);
				audioClip = audioClipsShoesSkeleton[clipIndex];
			}
			else
			{
				int clipIndex = UnityEngine.Random.Range(0, audioClipsShoes.Length);
				audioClip = audioClipsShoes[clipIndex];
			}

			audioSourceShoes.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
			audioSourceShoes.volume = UnityEngine.Random.Range(0.4f, 0.4f + 0.2f);
			audioSourceShoes.PlayOneShot(audioClip);

			timeSinceLastShoeSound = 0;
		}
	}
	
	/// <summary>
	/// The referee follows the ball along the near sideline. x is 0.9 × ball.x clamped to ±9.8. z
	/// is 7.5 + ball.z × 0.4, clamped to [0, 9]. For example, ball.z = -7.5 gives z = 4.5. The
	/// target only moves when it differs by more than BLOCKX, which avoids constant retargeting.
	/// </summary>
	private void updateReferee()
	{
		if(kickoff == 0)
		{
			referee[0].dontMove = false;
			var refX = Mathf.Clamp(ball.x * 0.9f, -9.8f, 9.8f);
			var refZ = Mathf.Clamp(HALFZ + ball.z / HALFZ * BLOCKZ * 2, 0, HALFZ + BLOCKZ);
			if(distance(referee[0].runTo.x, referee[0].runTo.z, refX, refZ) > BLOCKX)
			{
				referee[0].runTo.x = refX;
				referee[0].runTo.z = refZ;
			}
			referee[0].rotationFixed = false;
		}
		else
		{
			// During a kickoff, once the swipe image has passed the middle of the screen, the
			// referee is placed once at centre court facing 90 degrees and holds the ball until
			// the start.
			if(hud.swipeImage.transform.position.y > 0 && !referee[0].rotationFixed)
			{
				referee[0].doStand();
				referee[0].pos3d.Set(0, 0, BLOCKZ * 0.6f);
				referee[0].runTo = referee[0].pos3d;
				referee[0].rot3d = referee[0].rot3dnow = 90;
				referee[0].rotationFixed = true;
			}
			if(start == 0 && referee[0].rotationFixed)
				referee[0].holdingBall = true;
		}
		// After a period ends the referee walks to the sideline on its current side, dances there,
		// and the camera follows it.
		if(end > 1 && timer > 1)
		{
			referee[0].runTo.Set((referee[0].pos3d.x >= 0 ? BLOCKX : -BLOCKX), 0, BLOCKZ * 3);	//goto sideline
			referee[0].dontRun = false;
			if(distToRunTo(referee[0]) < BLOCKX)
			{
				referee[0].doDance(rnd(0, 4));
			}
			cameraMove.Follow(referee[0].gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);
			ball.fixedPos = Vector3.zero;
		}
		else
		{
			// The referee stops running once it is more than three blocks from centre.
			referee[0].dontRun = Mathf.Abs(referee[0].pos3d.x) > 3 * BLOCKX;
		}
	}
	
	private void updateChearleaders()
	{
		// Only visible cheerleaders dance; the graveyard uses dance style 4.
		foreach(Stick stick in chearleader)
		{
			if(stick.gameObject.activeSelf)
				stick.doDance(!isGraveyard ? 1 : 4);
		}
	}
	
	/// <summary>
	/// Whistles always play at the origin.
	/// </summary>
	private void PlayWhistle (Whistle whistle)
	{
		PlayWhistle (whistle, Vector3.zero);
	}

	private void PlayWhistle (Whistle whistle, Vector3 point)
	{
		switch(whistle)
		{
			case Whistle.KickOff:
			case Whistle.Out:
			{
				PlayRecordableAudioClip (audioClipWhistle [0], point);
				break;
			}
			case Whistle.Intervention:
			{
				int clipAdvance = 0;
				if(GameEngineMath.GetRandomBool (90))
				{
					// Intervention whistles draw a random clip from index 1 up. When the
					// GetRandomBool(90) check fails, clip 0 is used.
					int maxCount = audioClipWhistle.Length;
					// The int Range excludes its maximum, so the intervention whistle is one of
					// clips 1..Length-1 (90% of the time) or clip 0.
					clipAdvance = UnityEngine.Random.Range(1, maxCount);
				}
				AudioClip audioClip = audioClipWhistle[clipAdvance];
				PlayRecordableAudioClip(audioClip, point);
				break;
			}
			case Whistle.PeriodEnd:
			{
				PlayRecordableAudioClip (audioClipHorn, point);
				break;
			}
			case Whistle.GameEnd:
			{
				PlayRecordableAudioClip (audioClipWhistleEnd, point);
				break;
			}
		}
	}
	
	/// <summary>
	/// For each human controller, picks which teammate it drives. The closest active stick to the
	/// ball wins, with distance penalties for poor positions. The check runs on a tap of button 1
	/// or after 2 s without a switch. It skips controllers that already drive the holder or the
	/// intended receiver, and free throws.
	/// </summary>
	private void changeControl()
	{
		evalCtrl += deltaTime;
		if(kickoff != 0)
			return;
		
		for(var ctrl = 0; ctrl < pp.players; ctrl++)
		{
			if(pp.playersTeam[ctrl] == Team.NotSet)
				continue;
			if(hasCtrl[ctrl] == getBall)
				continue;
			
			joypad.currentJoypad = ctrl;
			
			//check switch change by user
			var doSwitch = false;
			// A tap lasting between 0.0333 s and 0.5 s counts as a switch request. Longer presses
			// are ignored here.
			if(start != 0 && joypad.ButtonPushEnd(1))
			{
				doSwitch = joypad.buttonPressTime > 0.0333f && joypad.buttonPressTime < 0.5f;
			}
			if(hasBall == hasCtrl[ctrl])
				continue;
			if(evalCtrl < 2.0f && !doSwitch)
				continue;
			
			if(freethrow != 0)
				continue;
			
			var dir = 1f;	//team 1
			// dir is +1 for Team1, whose target basket is at +x, and -1 for Team2, so x × dir
			// grows toward the target basket.
			if(pp.playersTeam[ctrl] == Team.Team2)
				dir = -1;	//team 2
			float bestPointX = 9999;
			var bestKI = -1;
			int stmin = pp.playersTeam[ctrl] != Team.Team1 ? 5: 0;
			for(var i = stmin; i < 5 + stmin; i++)
			{
				if(!stick[i].active)
					continue;
				// On a manual switch, sticks already driven by some controller are skipped, so the
				// tap moves to a different stick.
				if(doSwitch && HasCtrl(i, false))	// don't switch again
					continue;
				
				float d = distToBall(i);
				if(hasBall != -1)
				{
					// When defending, a stick on the far side of the ball from its own basket is
					// penalised one block. When attacking, a stick not at least one block ahead of
					// the ball is penalised instead.
					if(stick[hasBall].team != pp.playersTeam[ctrl])	//player got defended
					{
						//check for block position
						if(stick[i].pos3d.x * dir > ball.x * dir && d > BLOCKX)
							d += BLOCKX;
					}
					else if(stick[i].pos3d.x * dir < (ball.x * dir) + BLOCKX)		//check for position right or left of ball
						d += BLOCKX;
				}
				
				// A stick farther from the centre line than the ball is penalised by the z gap,
				// which favours sticks nearer the middle.
				if(Math.Abs(stick[i].pos3d.z) > Math.Abs(ball.z))
					d += Math.Abs(stick[i].pos3d.z - ball.z);
				
				if(d < bestPointX)
				{
					bestPointX = d;
					bestKI = i;
				}
			}
			if(bestKI != -1)
				SetCtrl(bestKI, ctrl);
			if(!pp.autoRun)
				if(doSwitch)
					joypad.ButtonReset(0, false);
		}
	}
	
	/// <summary>
	/// Runs the per-stick AI for the frame, then the team-wide loose-ball and defence logic.
	/// passTarget is the teammate the human holder is currently aiming at.
	/// </summary>
	private void updateSticks()
	{
		passTarget = -1;
		if(HasCtrl(hasBall) && freethrow == 0)
		{
			passTarget = StickOnUserPassline(hasBall);
		}
		
		if(ball.fixedPos != Vector3.zero && out_ != 0)	//reset to normal gravity
			ball.setAcceleration(ball.dir.x * 8, -8, ball.dir.z * 8);
		
		for(var who=0 ; who<sticks ; who++)
        {
            // Inactive sticks are parked in a row beyond the z = 7.5 sideline at x = -14 + 1.4 ×
            // index, with a small z offset from the table.
            if(!stick[who].active)
            {
                int[] ypos = new int[] { 8, 3, 6, 3, 7, 9, 5, 4, 8, 3, 7, 1, 4, 6, 2, 9, 5, 2, 3, 0, 0, 0};
                stick[who].pos3d.x = - HALFX + who * 1.4f;
                stick[who].pos3d.z = 8f + ypos[who] * BLOCKZ * 0.02f;
                stick[who].runTo = stick[who].pos3d;
                continue;
            }
            
            if(intro != 0)
                continue;
            
            // After a basket the scoring team celebrates near the scored side while the others
            // walk to their defence base. A crowd sound plays at most every 4 s, driven by stick
            // 0's iteration.
            if(goal != 0 && freethrowCnt == 0)
			{
				if(!isTutor)
				{
					if(who == 0 && timerSound > 4.0f)
					{
						timerSound = 0;

						if(isGraveyard)
						{
							PlayRecordableAudioClip(audioClipCrowdFew, Vector3.zero);
						}
						else
						{
							PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero);
						}
					}
					stick[who].dontRun = false;
					
					if((Team)goal == stick[who].team)
					{
						if(stick[who].life > 1)
						{
							stick[who].life = 0;
							
							// Celebration spot: about 11.7 units from centre on the ball's side,
							// shifted by sin(KI) so each stick stands in a different place. It is
							// re-picked once per second of the stick's life.
							stick[who].runTo.Set(((ball.x >= 0 ? 1 : -1) * (HALFX - BLOCKX * 1.5f)) + Mathf.Sin(stick[who].KI) * BLOCKX, 0, (-0.4f * HALFZ) + Mathf.Sin(stick[who].KI * 1.2f) * BLOCKZ * 0.5f);
							if(goalChearType != 0 && distToRunTo(who) < BLOCKX)
								stick[who].doChear(goalChearType);
						}
						if(goalChearType == 0 && CCRANDOM_0_1() < 0.035f)
							stick[who].doChear(0);
					}
					else
					{
						stick[who].dontRun = true;
						stick[who].defend = false;
						RunToBase(who, 0, false);
					}
				}
				else
				{
					stick[who].dontRun = true;
					stick[who].defend = false;
					RunToBase(who, 0, false);
				}
			}
			else if(end == 0 && foul == 0)
			{
				// Special phases use SpecialAI; normal play uses GameAI unless the ball is out.
				if(isSpecial)
				{
					SpecialAI(who);
				}
				else if(out_ == 0)
				{
					GameAI(who);
				}
				
				if(hasBall == -1 && isGameRunning && ball.hitRing && stick[who].blockJump == 0)
					ReboundJump(who);
				
				if(isGameRunning && stick[who].canRun())
					Intercept(who);
				
				if(isGameRunning && kickoff == 0 && hasBall == -1 && stick[who].blockJump != 0)
					JumpCatch(who);
			}
		}

		// Loose-ball chasing only runs while nobody holds the ball; Defend handles the holder case
		// itself.
		if(isGameRunning && hasBall == -1)
			GoForBall();
		
		if(isGameRunning)
			Defend();
	}
	
	/// <summary>
	/// Counts possession frames per team, runs the clock and shot clock, and resets the shot clock
	/// on a change of possession or a shot at goal.
	/// </summary>
	private void updateTime()
	{
		if(hadBall != -1)
		{
			if(isGameRunning)
				stat_ball[(int)stick[hadBall].team]++;
		}

		// During a throw-in the clock drains at 1 per normalized frame instead of timeStep.
		if(throwin != 0 && !isTutor)
		{
			time -= 1 * deltaTimeFactor;
		}
		else if(!isGameRunning || IsPause() || IsDunking())
		{
			time = time;
		}
		else if(time > 0)
		{
			if(!isTutor)
				time -= timeStep * deltaTimeFactor;
			// The shot clock drains at 2 per real second, independent of the chosen match length.
			timeShot -= 2 * deltaTime;
			if(timeShot < 0)
				timeShot = 0;
			deltaTimeForAnalyticsSum += deltaTime;
			deltaTimeForAnalyticsCount++;
		}

		// The shot clock resets when the holder's team differs from the last toucher's, or when a
		// shot is on its way to the basket.
		if((isGameRunning && lastTouch != -1 && hasBall != -1 && stick[lastTouch].team != stick[hasBall].team) || ball.isShotOnGoal)
			timeShot = 24;
	}
	
	/// <summary>
	/// Steps the end-of-period sequence through end and the end-of-match sequence through endMatch.
	/// It also sends sticks off court and restarts the next period after a wait.
	/// </summary>
	private void endPeriodAndGame()
	{
		if(time <= 0 && end == 0)
		{
			time = 0;
			end = 1;
			timer = 0;

			if(isGraveyard)
			{
				PlayWhistle(Whistle.KickOff);
			}
			else
			{
				PlayWhistle(Whistle.PeriodEnd);
			}
		}
		
		// Time up only finishes the period once no shot is flying, and all phase flags are then
		// cleared. After period 4 the match ends only on unequal scores; a tie leads to an
		// overtime period.
		if(end == 1 && !ball.isShotOnGoal)
		{
			end = 2;
			timer = 0;
			timerSound = 0;
			goal = 0;
			freethrow = 0;
			foul = 0;
			throwin = 0;
			kickoff = 0;
			
			if(period >= 4)
			{
				if(stat_score[1] != stat_score[2])
					endMatch = 1;
			}
			audioSourceDance.Play();
		}

		if(end == 0 && !isTutor)
		{
			CheckCrowdOverlays();
		}
		
		// Runs once when endMatch is 1. It decides the winner, submits scores, rewards, trophies
		// and season results, and logs the average FPS.
		if(endMatch == 1)
		{
			endMatch++;

			PlayRecordableAudioClip(audioClipCrowdGoal, Vector3.zero);

			if(stat_score[1] > stat_score[2])
				won = Team.Team1;
			else if(stat_score[2] > stat_score[1])
				won = Team.Team2;
			else
				won = Team.NotSet;
            
			if(won == Team.Team1 && !pp.demo && !isTutor && !isParty && !isMultiplayer)
			{
				GameEngineSingleton<SeasonManager>.Instance.submitScoreAndAchievement(pp.selectedTeam1, pp.selectedTeam2, stat_score[1] - stat_score[2], pp.level);
			}

			if(!pp.demo && !isTutor)
			{
				GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.GamesPlayed);
			}

			if(HasPlayers (won))
			{
				GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.GamesWon);
			}

			if(isFastGame || isGraveyard)
			{
				if(!isMultiplayer)
				{
					GameEngineSingleton<SeasonManager>.Instance.saveTrophy(pp.selectedGameModeDefinition, pp.selectedTeam1, won != Team.Team1 ? SeasonManager.Trophy.Lose : SeasonManager.Trophy.Win);
				}
			}
            
			if(isSeason)
			{
				GameEngineSingleton<SeasonManager>.Instance.simuRound(pp.selectedGameModeDefinition.seasonDefinition, pp.selectedTeam1, pp.selectedTeam2, won, stat_score[1], stat_score[2]);
			}
			
			if(deltaTimeForAnalyticsCount > 0)
			{				
				// Average FPS from the frame times summed in updateTime, rounded down to a
				// multiple of 5. For example, an average of 0.0175 s gives 57, which is reported
				// as 55.
				int sendApproxFPS = (int) ((1.0f / (deltaTimeForAnalyticsSum / deltaTimeForAnalyticsCount)));
				
				sendApproxFPS /= 5; 
				sendApproxFPS *= 5;

				GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Quality", new Dictionary<string, object>() { { "AvgFPS", sendApproxFPS.ToString () + " FPS" }, { "Quality", "Quality " + GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevel() }});
			}
		}
		
		// The stats screen appears 3 s after the result was processed.
		if(endMatch == 2 && timer > 3)
		{
			endMatch++;

			hud.ShowStatsAfterGame();
		}
		
		// From end = 2 this block adds one to end every frame. The interstitial requests fire when
		// end reaches 30, with an extra halftime one after period 2.
		if(end > 1)
		{
			if(end == 30)
			{
				GameEngineSingleton<GameEngineAds>.Instance.ShowInterstitial("Period" + period.ToString());
				if(period == 2)
				{
					GameEngineSingleton<GameEngineAds>.Instance.ShowInterstitial("HalfTime");
				}
			}

			// A stick still holding the ball after 0.5 s throws it up. After that, possession is
			// cleared so the break starts with a loose ball.
			if(hasBall != -1 || ball.fixedPos != Vector3.zero)
			{
				if(timer > 0.5f)
				{
					if(hasBall != -1)
					    if(stick[hasBall].canRun())
					    {
    						stick[hasBall].doRefThrowUp();
    						ball.setAcceleration(rnd(-5f, 5f), rnd(MAXZ, 15), rnd(-5f, 5f));
					    }
					
					hasBall = -1;
					hadBall = -1;
					getBall = -1;
				}
			}
			end++;

			if(timerSound > 3)
			{
				timerSound = 0;

				if(isGraveyard)
				{
					PlayRecordableAudioClip(audioClipCrowdFew, Vector3.zero);
				}
				else
				{
					PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero);
				}
			}
		}
        
		// The next period starts after 59 s (10 s in demo), or on a button press after 2 s. This
		// never happens once the match result is in.
		if(period >= 1 && end != 0 && endMatch == 0)
		{
			if(timer > (!pp.demo ? 59 : MAXZ) || (timer > 2 && joypad.ButtonPush(0)))	//continue
			{
				preparePeriod();
				prepareKickoff();
				end = 0;
				start = 0;
			}
		}

		if(end == 0)
			return;
		
		for(var i=0 ; i<sticks ; i++)
		{
			if(!stick[i].active)
				continue;
			
			stick[i].defend = false;
			// The sticks leave in a staggered way: stick i starts after 15 + role × 10 + i × 10
			// frames of end. For example, stick 3 with role Mid (2) leaves at frame 65. Sticks
			// near centre go to a deeper sideline spot.
			if(period < 4 || stick[i].team != won)
			{
				stick[i].dontRun = true;
				if(end > 15 + (int)stick[i].role * 10 + i * 10)
				{
					if(Mathf.Abs(stick[i].pos3d.x) < BLOCKX )
					{
						stick[i].runTo.Set(0, 0, -2 * HALFZ - i * BLOCKZ * 0.25f);
						continue;
					}
					stick[i].runTo.Set(0, 0, -(HALFZ + BLOCKZ * 0.5f) - i * BLOCKZ * 0.25f);	//goto sideline
				}
			}
			else
			{
				if(won == Team.NotSet)
					continue;
				// After the final period the winning team celebrates around centre court. Spots
				// are re-picked every second and cheers trigger at random.
				stick[i].dontRun = false;
				if(stick[i].team == won)
				{
					if(stick[i].life > 1)
					{
						stick[i].life = 0;
						stick[i].runTo.Set(Mathf.Sin(stick[i].KI) * BLOCKX * DUNKHANGTIME, 0, -BLOCKZ + Mathf.Sin(stick[i].KI * 1.2f) * BLOCKZ * DUNKHANGTIME);
					}
					if(CCRANDOM_0_1() < 0.035f)
						stick[i].doChear(0);
				}
			}
		}
	}

	/// <summary>
	/// While a cheerleader chant plays, its volume eases 5% per frame toward a target. The target
	/// comes from ScaleValueInvertedWithSourceClamped over a holder-to-cheerleader distance of 7–25
	/// and volumes 0.75–0.2. Otherwise, at least 5 s after the last overlay, each frame has a
	/// 1-in-1650 chance to start one, and a 1-in-50 share of those starts the chant outside the
	/// graveyard.
	/// </summary>
	private void CheckCrowdOverlays ()
	{
		if(isCheerleaderChanting)
		{
			if(audioSourceCrowdOverays.isPlaying == false)
			{
				isCheerleaderChanting = false;
			}
			else if(hasBall != -1 && stick.Length > hasBall
				&& stick[hasBall] != null && chearleader.Length > 0
				&& chearleader[0] != null)
			{
				var ballOwner = stick[hasBall];
				var cheerLeader = chearleader[0];
				var dist = Vector3.Distance(ballOwner.transform.position, cheerLeader.transform.position);
				var newVol = GameEngineMath.ScaleValueInvertedWithSourceClamped(dist, 7, 25, 0.75f, 0.2f);
				audioSourceCrowdOverays.volume = audioSourceCrowdOverays.volume * 0.95f + newVol * 0.05f;
			}
		}
		else if(end == 0 && !isTutor && timeSinceLastCrowdOverlay > 5 && UnityEngine.Random.Range(0, 1650) == 1 && audioSourceCrowdOverays.isPlaying == false)
		{
			if(!isGraveyard && UnityEngine.Random.Range(0, 50) == 1)
			{
				audioSourceCrowdOverays.PlayOneShot(audioClipCheerleaders);
				audioSourceCrowdOverays.volume = 0.3f;
				isCheerleaderChanting = true;
			}
			else if(isGraveyard)
			{
				int clipIndex = UnityEngine.Random.Range(0, audioClipsGraveyardOverlays.Length);

				audioSourceCrowdOverays.volume = 1;
				audioSourceCrowdOverays.PlayOneShot(audioClipsGraveyardOverlays[clipIndex]);
			}
			else
			{
				int clipIndex = UnityEngine.Random.Range(0, audioClipsCrowdOverlays.Length);

				audioSourceCrowdOverays.volume = 1;
				audioSourceCrowdOverays.PlayOneShot(audioClipsCrowdOverlays[clipIndex]);
			}
		}
	}

	/// <summary>
	/// Starts a period. It sets the clock, assigns roles and base formations, and sets speeds from
	/// team ratings and difficulty. The intro plays only before the first period, and never in the
	/// tutorial.
	/// </summary>
	private void preparePeriod()
	{
		intro = isTutor ? 0:1;
		
		if(period != 0)
			intro = 0;
		
		// Pairs of (x, z) base spots for Team1 indices 0–4. Team2 uses the same spots with x
		// negated, so the formations mirror each other.
		var defense = new float[] {-BLOCKX * 7.5f, -BLOCKZ, -BLOCKX * 7.5f, BLOCKZ, -BLOCKX * 6, -BLOCKZ * 2.5f, -BLOCKX * 5, 0, -BLOCKX * 6, BLOCKZ * 2.5f};
		var offense = new float[] {BLOCKX * 5.5f, -BLOCKZ * 3.8f, BLOCKX * 5.5f, BLOCKZ * 3.8f, BLOCKX * 7, -BLOCKZ * 2, BLOCKX * 3.1f, 0, BLOCKX * 7, BLOCKZ * 2};
		
		var roles = new Role[] {Role.Def, Role.Def, Role.Off, Role.Mid, Role.Off};
		
		period++;
		joypad.Reset();
		
		// Periods 1–4 get 43200 ticks and overtime gets 18000.
		if(period <= 4)
			time = (int)(60 * (2 * 6 * 60));
		else
			time = 5 * 60 * 60;

		for(var i=0 ; i<5 ; i++)
		{
			// Roles are only assigned while still NotSet, so a role set earlier is kept across
			// periods.
			if(stick[i].role == Role.NotSet)
				stick[i].role = roles[i];
			if(stick[i + 5].role == Role.NotSet)
				stick[i + 5].role = roles[i];
            
			stick[i].basePosDef.Set(defense[i * 2], 0, defense[i * 2 + 1]);
			stick[i + 5].basePosDef.Set(-defense[i * 2], 0, defense[i * 2 + 1]);
			stick[i].basePosOff.Set(offense[i * 2], 0, offense[i * 2 + 1]);
			stick[i + 5].basePosOff.Set(-offense[i * 2], 0, offense[i * 2 + 1]);
		}
		
		for(var i=0 ; i<sticks ; i++)
		{
			// Speed is 0.8 + 0.2 × the team's average rating, plus a difficulty term from -0.1 to
			// +0.15. For example, ratings 80/60 give 0.94, and Hard adds 0.1 for 1.04.
			var level = (pref_defense[(int)stick[i].team] + pref_offense[(int)stick[i].team]) * 0.5f;
			
			//err[0.8..1.0] + add/sub from level [0, 1, 2, 3 sub]
			stick[i].speed = (0.8f + level * 0.2f);
			float[] strLevelRef = new float[] { -0.1f,  0f, 0.1f, 0.15f};
			stick[i].speed += strLevelRef[pp.level];
			
			stick[i].doStand();
		}
		
		foreach(Stick stick in referee)
			stick.speed = 0.8f;
        
		referee[0].doStand();
		referee[0].pos3d.Set(0, 0, BLOCKZ * 0.6f);
		referee[0].runTo = referee[0].pos3d;

		timeSinceLastCrowdOverlay = 0;
		isCheerleaderChanting = false;
	}
	
	/// <summary>
	/// Sets everyone up for a centre-court jump ball. It resets the recorder and possession,
	/// spreads the kickoff spots, and gives each human a starting stick.
	/// </summary>
	private void prepareKickoff()
	{
		audioSourceDance.Stop ();

		timeSincePrepareKickoff = 0;
		recorder.Reset();
		
		float[] offense = new float[] { -BLOCKX * 2.5f, -BLOCKZ * 1.1f, -BLOCKX * 2.5f, BLOCKZ * 1.1f, -BLOCKX * 0.5f, -BLOCKZ * 1.3f, -BLOCKX * 0.4f, 0, -BLOCKX * 0.5f, BLOCKZ * 1.3f};
		
		for(var i=0 ; i<sticks / 2 ; i++)
		{
			// Kickoff spots get up to ±0.25 blocks of random x jitter, except the Mid stick, which
			// stands exactly at its spot for the jump.
			var range = 0.25f * BLOCKX;
			if(stick[i].role == Role.Mid)
				range = 0;
			stick[i].runTo.Set(offense[i * 2] + CCRANDOM_MINUS1_1() * range, 0, offense[i * 2 + 1]);
			stick[i + 5].runTo.Set(-offense[i * 2] + CCRANDOM_MINUS1_1() * range, 0, offense[i * 2 + 1]);
		}
		
		for(var i=0 ; i<sticks ; i++)
		{
			stick[i].dontRun = false;
			stick[i].defend = false;
        }
        hasBall = -1;
        hadBall = -1;
        getBall = -1;
        kickoff = 1;
        hasCtrl = new int[]{ -1, -1, -1, -1, -1};
        // Each human controller first gets the team's jump stick (3 or 8), then the listed
        // fall-backs. With two humans on one team, they get sticks 3 and 4.
        SetCtrls(new int[]{ 3, 4, 2, 1});	// 1
        SetCtrls(new int[]{ 8, 9, 7, 6});	// 2
        goal = 0;
        out_ = 0;
        throwin = 0;
        freethrow = 0;
        timer = 0;
        timeShot = 24;
        goalChearType = 0;

		kickoffdelay1 = CCRANDOM_MINUS1_1() * 0.25f;
		kickoffdelay2 = CCRANDOM_MINUS1_1() * 0.25f;
        
		timeSinceLastShoeSound = 0;

		// The screen swipe covers the repositioning for later periods and for starts without an
		// intro.
		if(period > 1 || skipIntro)
		{
			SwipeOverScreenBottomToTop(0.5f, hud.swipeImage);
		}
	}

	public void background1()
	{
		Time.timeScale = 1;
		BackGround1.SetActive(false);
	}
	
	/// <summary>
	/// A goal kick is taken from the baseline of the team that receives it: Goalkick1 uses x =
	/// -HALFX, Goalkick2 uses x = +HALFX, with z fixed at -BLOCKZ. It then continues as a throw-in.
	/// </summary>
	private void prepareGoalkick()
	{
		outPos.z = -BLOCKZ;
		if(out_ == 1)
		{
			outPos.x = -HALFX;
		}
		else if(out_ == 2)
		{
			outPos.x = HALFX;
		}
		
		foreach(Stick stick in stick)
			stick.doStand();
		
		prepareThrowin();
	}
	
	/// <summary>
	/// Turns the pending out or goal kick into a throw-in. It pays any queued achievement, clamps
	/// the spot, sends both teams to base, picks the nearest active stick of the receiving team as
	/// thrower and puts the ball at the spot.
	/// </summary>
	private void prepareThrowin()
	{
		if(unlockAchievementAtNextThrowin != Defs.Achievements.Nothing)
		{
			GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement((int)unlockAchievementAtNextThrowin);
			unlockAchievementAtNextThrowin = Defs.Achievements.Nothing;
		}
		
		// In the tutorial every restart becomes a Team1 throw-in from the sideline at x = BLOCKX.
		if(isTutor)	//TUTOR
		{
			goal = 0;
			out_ = (int)Out.Throwin1;
			outPos = new Vector3(BLOCKX, 0, outPos.z >= 0 ? HALFZ : -HALFZ);
		}
		
		if(out_ == (int)Out.Throwin1 || out_ == (int)Out.Throwin2)
		{
			// Sideline throw-ins are moved at least 2.6 blocks from the centre line. Then all
			// coordinates are clamped to the court edge.
			if(Math.Abs(outPos.z) < BLOCKZ * 2.6f)
				outPos.z = outPos.z <= 0 ? -BLOCKZ * 2.6f : BLOCKZ * 2.8f;
        }
        if(outPos.z > HALFZ)
            outPos.z = HALFZ;
        if(outPos.z < -HALFZ)
            outPos.z = -HALFZ;
        if(outPos.x > HALFX)
            outPos.x = HALFX;
        if(outPos.x < -HALFX)
            outPos.x = -HALFX;
		
		if(out_ == (int)Out.Goalkick1)
			out_ = (int)Out.Throwin1;
		if(out_ == (int)Out.Goalkick2)
			out_ = (int)Out.Throwin2;
		
		for(var i=0 ; i<sticks ; i++)
		{
			stick[i].dontRun = false;
			stick[i].defend = false;
			RunToBase(i, out_ != (int)Out.Throwin1 ? 2 : 1, true);
		}
		
		int rolepeak = out_ != (int)Out.Throwin1 ? 5: 0;
		var clipA = 9999f;
		var min = -1;
		for(int i = rolepeak; i < rolepeak + 5; i++)
		{
			if(!stick[i].active)
				continue;
			var tmp = distance(outPos.x, outPos.z, stick[i].runTo.x, stick[i].runTo.z);
			if(tmp < clipA)
			{
				clipA = tmp;
				min = i;
			}
		}
		
		// The ball is pushed 5% outward across the line it lies on, just outside the court. For
		// example, x = 14 becomes 14.7.
		if(Mathf.Abs(outPos.x) >= HALFX - 0.014f)
			outPos.x *= 1.05f;
		else
			outPos.z *= 1.05f;
		ball.reset(outPos.x, 0, outPos.z);
		getBall = -1;
		hasBall = min;
		hadBall = min;
		SetCtrl(hasBall);
		joypad.ButtonReset(0);
		
		// throwin takes the Out value, so SpecialAI knows which team is throwing, and the shot
		// clock restarts at 24.
		throwin = out_;
		goal = 0;
		out_ = 0;
		foul = 0;
		freethrow = 0;
		timer = 0;
		
		timeShot = 24;
	}
	
	/// <summary>
	/// Lines both teams up for free throws at the basket of the shooting team. freethrow 1 puts
	/// Team1 at +x; freethrow 2 mirrors it with dir = -1 and uses sticks 5–9. The local end only
	/// indexes the defending sticks.
	/// </summary>
	private void prepareFreethrow()
	{
		float dir = 1;
		var play = 0;
		int end = 5;
		int stic = fouled;
		
		int refactor = fouled;
		if(freethrow == 2)
		{
			dir = -1;
			play = 5;
			end = 0;
			refactor -= 5;
		}

		// refactor is the fouled stick's position within its team, 0–4. For example, fouled 7 in
		// freethrow 2 gives 2.
		refactor = 
			// set position in [0..4]
			Mathf.Clamp(refactor, 0, 4);
		
		ball.reset(BLOCKX * 5.45f * dir, 0, 0);
		
		float[] ppos = new float[] {
			BLOCKX *  3.5f, -BLOCKZ * 1.5f,
			BLOCKX *  5.0f,  BLOCKZ * 3.5f ,
			BLOCKX *  7.3f, -BLOCKZ * 1.8f,
			BLOCKX *  5.25f,  0,
			BLOCKX *  7.3f,  BLOCKZ * 1.6f};
		
		// Slot 3 in ppos is the line spot at 5.25 blocks. Swapping it with the fouled stick's slot
		// lets the fouled stick shoot while the others fill the remaining spots.
		if(refactor != 3)	//swap player [refactor] and 3
		{
			float tmp = ppos[6];
			var tmpr = ppos[7];
			ppos[6] = ppos[refactor * 2];
			ppos[7] = ppos[refactor * 2 + 1];
			ppos[refactor * 2] = tmp;
			ppos[refactor * 2 + 1] = tmpr;				
		}
		else	//4th player is kicker
		{
			stic = freethrow == 1 ? 3 : 8;
		}
		
		for(int involvedCount = 0; involvedCount < 5; involvedCount++)
			stick[play++].runTo.Set(ppos[involvedCount * 2] * dir, 0, ppos[involvedCount * 2 + 1]);
		
		float[] epos = new float[] {
			BLOCKX *  4.0f, -BLOCKZ * 2.8f,
			BLOCKX *  3.5f,  BLOCKZ * 3.0f,
			BLOCKX *  8.0f, -BLOCKZ * 1.8f,
			BLOCKX *  6.5f, -BLOCKZ * 1.8f,
			BLOCKX *  8.0f,  BLOCKZ * 1.6f};
		for(int i=0 ; i<5 ; i++)
			stick[end++].runTo.Set(epos[i * 2] * dir, 0, epos[i * 2 + 1]);
		
		for(int i = 0; i < sticks; i++)
		{
			stick[i].dontRun = false;
			stick[i].defend = false;
		}
		getBall = -1;
		hasBall = stic;
		hadBall = stic;
		SetCtrl(hasBall);
		joypad.ButtonReset(0);
		
		goal = 0;
		out_ = 0;
		throwin = 0;
		foul = 0;
		timer = 0;
	}

	/// <summary>
	/// Returns the first teammate found along the joystick direction, or -1. In autorun the touch
	/// target is returned instead. The search walks 9 points outward from the holder, each
	/// 0.52–0.68 blocks further. It accepts a teammate within a radius that grows per step, first
	/// narrowly (0.2 + 0.2·i blocks) and then more widely (0.5·i blocks).
	/// </summary>
	private int StickOnUserPassline(int who)
	{
		if(pp.autoRun)
			return touchEndPassTo;
		
		Vector2 dir = joypad.joy;
		// A zero joystick stays zero after Normalize, so every probe sits on the holder. Only
		// teammates within the growing radius around the holder can then be found.
		dir.Normalize();
		float runTargetOffsetX = 0.5f * BLOCKX;
		var runTargetOffsetXStep = 0.02f * BLOCKX;
		var distToPassAnyTeam = 0.2f * BLOCKX;
		var distToPassOwnTeam = 0.5f * BLOCKX;
		for(var doAnyTeam = 0; doAnyTeam < 2; doAnyTeam++)
		{
			var tmpX = stick[who].pos3d.x;
			var tmpZ = stick[who].pos3d.z;
			
			for(int i = 1; i < 10; i++)
			{
				tmpX += dir.x * (runTargetOffsetX + (i * runTargetOffsetXStep));
				tmpZ += dir.y * (runTargetOffsetX + (i * runTargetOffsetXStep));
				
				var throughDist = doAnyTeam != 0 ? distToPassOwnTeam * i : distToPassAnyTeam + (distToPassAnyTeam * i);
				
				var rolepeak = stick[who].team != Team.Team1 ? 5: 0;
				for (int j = rolepeak; j < 5 + rolepeak; j++)
				{
					int drole = j;
					if(drole == who)
						continue;
					if(!stick[drole].canRun())
						continue;
					
					var tmpI = distance(tmpX, tmpZ, stick[drole].pos3d.x, stick[drole].pos3d.z);
					if(tmpI < throughDist)
					{
						return drole;
					}
				}
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Sets a stick's target to its offence base when its team equals OffensiveTeam, and to its
	/// defence base otherwise. Passing 0 sends everyone to defence. Random jitter keeps the
	/// formation uneven, and correctThrowin adapts the spots to a goal kick or throw-in.
	/// </summary>
	private void RunToBase(int who, int OffensiveTeam, bool correctThrowin)
	{
		bool thisOne = (int)stick[who].team == OffensiveTeam;
		var maxOffset = BLOCKX * 0.3f;
		float runTo = thisOne ? stick[who].basePosOff.x : stick[who].basePosDef.x;
		// x is pulled back by up to 0.3 blocks; z is pushed outward from the centre line by up to
		// the same amount.
		runTo -= CCRANDOM_0_1() * maxOffset;
        //z
        float Tz = thisOne ? stick[who].basePosOff.z : stick[who].basePosDef.z;
        Tz += CCRANDOM_0_1() * maxOffset * (Tz >= 0 ? 1 : -1);
        //z end

        if(correctThrowin)
        {
            if(goal != 0 && thisOne)	//throwin
            {
                if(stick[who].role == Role.Off)
                {
                    // After a basket, attacking Off players halve their x. The others move to the
                    // other half at 1.2 times the distance, shrunk by 10% steps until within
                    // 10.88885, which is 7 × BLOCKX.
                    runTo *= 0.5f;
                }
                else
                {
                    runTo *= -1.2f;
					while(Mathf.Abs(runTo) > 10.88885f)
					{
						runTo *= 0.9f;
					}
                }
            }
            else if(goal == 0 && thisOne)	//throwin
            {
                // For sideline throw-ins not deep in the attacking half, the attackers' x is
                // blended 1:3 toward the throw-in spot.
                if((stick[who].team == Team.Team1 && outPos.x < BLOCKX * 4) || (stick[who].team == Team.Team2 && outPos.x > -BLOCKX * 4))
                    runTo = (runTo + outPos.x * 3f) / 4f;
            }
            // On a goal kick, sticks 1 and 6 stand at -BLOCKZ, 10 blocks out on their team's own
            // side, as release receivers. Other defenders close in to a quarter of their z.
            if(goal != 0 && thisOne && (who == 1 || who == 6))		//goalkick release
            {
                Tz = -BLOCKZ;
                runTo = stick[who].team != Team.Team1 ? BLOCKX * 10 : -BLOCKX * 10;
            }
            else if(goal != 0 && thisOne && stick[who].role == Role.Def)
            {
                Tz *= 0.25f;
            }
        }
        
        // In the tutorial, Team1 sticks going to defence are moved 9 blocks toward +x.
        if(isTutor && !thisOne && stick[who].team == Team.Team1)
            runTo += BLOCKX * 9;
        
        // The target only changes when it differs by more than a block in x or z, so repeated
        // calls do not make sticks jitter.
        if(Mathf.Abs(stick[who].runTo.x - runTo) > BLOCKX || Mathf.Abs(stick[who].runTo.z - Tz) > BLOCKZ)
            stick[who].runTo.Set(runTo, 0, Tz);
	}
	
	/// <summary>
	/// For each new touch, raycasts from the camera to find the touched floor point. It records the
	/// first active Team1 stick (0–4) within two blocks of that point as the pass target, skipping
	/// the stick controller 0 already drives.
	/// </summary>
	private void getAutoRunTouch()
	{
		foreach(Touch touch in GameEngineSingleton<GameEngineInput>.Instance.touches)
		{
			if(touch.phase == TouchPhase.Began)
			{
				Vector2 loc = touch.position;
				
				touchEndPassTo = -1;
				
				Camera camera = cameraMove.GetComponent<Camera>();
				Ray ray = camera.ScreenPointToRay (loc);
				RaycastHit hit;
				Physics.Raycast(ray, out hit);
				touchEndNodeSpace = hit.point;
				
				for(var i = 0; i < 5; i++)
				{
					if(!stick[i].active)
						continue;
					if(i == hasCtrl[0])
						continue;
					if(distance(stick[i].pos3d.x, stick[i].pos3d.z, touchEndNodeSpace.x, touchEndNodeSpace.z) < BLOCKX * 2)
					{
						touchEndPassTo = i;
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// AI for kickoff, throw-in and free throws, called once per stick per frame. It returns early
	/// inside the kickoff and throw-in branches so they do not fall through to the free-throw code.
	/// </summary>
	void SpecialAI(int who)
	{
		var ctrl = HasCtrl(who);
		var team = (int)stick[who].team;
		int rolepeak = team == (int)Team.Team1 ? 0 : 5;
		int rolepeakpartner = team == (int)Team.Team1 ? 5 : 0;
		
		//#region Set autorun touch values
		if(pp.autoRun)
		{
			// In autorun a pending touch becomes a button action for the holder or controlled
			// stick: press for kickoff and free throw, release otherwise. The touch is then
			// consumed.
			if(who == hasBall || ctrl)
			{
				if(touchEndNodeSpace.x != 0 || touchEndNodeSpace.y != 0)
				{
					if(kickoff != 0 || freethrow != 0)
					{
						joypad.button1 = 1;
					}
					else
					{
						joypad.button1 = -1;	//release button
					}
					touchEndNodeSpace = Vector2.zero;
				}
			}
		}
		//#endregion
		
		if(kickoff != 0 && start != 0)
		{
			// Before the jump, any stick still away from its spot holds the timer back. The
			// referee throws after 3.5 s, or 1 s in a tutorial whose info screen was shown. The
			// ball is released upward 0.3 s (HEAD_R) later.
			if(kickoff <= 2)
			{
				foreach(Stick stick in stick)
				{
					if(distToRunTo(stick) > BLOCKX * 0.1f)
						timer = rnd(0f, 0.5f);
				}
				if(start == 1 && kickoff == 1)
				{
					if(timer > (isTutor && tutorShown[3] ? 1 : 3.5f))	//throw the ball up
					{
						referee[0].doRefThrowUp();
						kickoff++;
						timer = 0;
					}
				}
				else if(start == 1 && kickoff == 2)
				{
					if(timer > HEAD_R)
					{
						referee[0].holdingBall = false;
						ball.setAcceleration(0, HALFX + CCRANDOM_0_1() * 1f, 0);
						ball.setKickOffRotation();
						kickoff++;
						timer = 0;
					}
				}
			}
			else
			{
				// Jumpers 3 and 8 jump on their human's button press, or after 0.5 s plus their
				// random delay when AI-controlled. Setting the delay to 999 blocks a second jump.
				if((who == 3 && ctrl && joypad.ButtonPushStart(0)) ||
					(who == 3 && !ctrl && timer > 0.5f + kickoffdelay1)||
					(who == 8 && ctrl && joypad.ButtonPushStart(0)) ||
					(who == 8 && !ctrl && timer > 0.5f + kickoffdelay2))
				{
					if(who == 3)
						kickoffdelay1 = 999;	//dont allow add
					else if(who == 8)
						kickoffdelay2 = 999;
					stick[who].runTo.x *= 0.5f;
					stick[who].doKickoffJump();
				}
				
				else if(who == 3 || who == 8)
				{
					// While the ball still rises and reaches a jumper's hand height within the
					// ball radius, the ball is tipped. It goes to the human's aimed teammate, or
					// otherwise to the team's stick 0 or 1. Team2's choice is shifted by 5, and
					// the tutorial opponent always tips to 5.
					if(ball.accY < 0)	//still rising
					{
						if(Mathf.Abs(stick[who].animatedCharacter.transformRightHand.position.y - ball.y) < BALL_R)
						{
							int pass = -1;
							if(ctrl)
							{
								pass = StickOnUserPassline(who);
							}
							
							if(pass == -1)
								pass = UnityEngine.Random.Range(0, 2);				//1
							if(team == (int)Team.Team2 && pass < 5)
								pass += 5;				//2
							
							if(isTutor && team == (int)Team.Team2)
								pass = 5;
							
							// The tip ends the kickoff. The target becomes the receiver and the
							// referee walks off to z 8.67.
							ball.passTo(stick[pass].pos3d.x, stick[pass].pos3d.z, 0.5f);
							stat_passes[(int)stick[who].team]++;
							joypad.ButtonReset(0, false);
							kickoff = 0;
							getBall = pass;
							hadBall = -1;
							hasBall = -1;
							referee[0].runTo.z = 8.67f;
						}
					}
				}
			}
			return;
		}
		
		if(who == hasBall && throwin != 0 && throwin != (int)Out.ThrowinDone)
		{
			// Until the pass starts, the thrower walks to the spot. The ball is reset there while
			// the thrower is more than half a block away, then held.
			if(stick[hasBall].pass == 0)
			{
				if(distToBall(hasBall) > BLOCKX * 0.5f)
				{
					ball.reset(outPos.x, BALL_R, outPos.z);
				}
				else
				{
					stick[hasBall].holdingBall = true;
				}
				
				stick[hasBall].runTo = outPos;
			}
		}
		
		if(who == hasBall && throwin != 0)
		{
			if(joypad.ButtonPushEnd(0) || lastButtonPushed != 0)
			{
				// The first release of the button fixes the target once. Humans aim with the
				// stick. The AI draws random active teammates until one is within BLOCKZ ×
				// distToPass, which starts at 6 units and grows 0.15 per draw. For example, a
				// first teammate 8 units away is rejected and a later draw or the grown limit
				// accepts one.
				if(lastButtonPushed == 0)
				{
					lastButtonPushed = (joypad.ButtonPushEnd(1)) ? 1 : 2;
					lastButtonTime = joypad.buttonPressTime;
					
					throwinPassTo = 0;
					if(HasCtrl(hasBall))
						throwinPassTo = StickOnUserPassline(who);
					else
					{
						for(float dist = 999.0f, distToPass = 4.0f; dist > BLOCKZ * distToPass; distToPass += 0.1f)
						{
							throwinPassTo = hasBall;
							while(throwinPassTo == hasBall || !stick[throwinPassTo].active)
							{
								// Picks from the thrower's team: indices 5..9 unless this is a
								// Throwin1.
								throwinPassTo = UnityEngine.Random.Range(0, 5) + (throwin != (int)Out.Throwin1 ? 5 : 0);
							}
							
							dist = dist2Sticks(hasBall, throwinPassTo);
						}
					}
					
					// Without a teammate on the aim line, the throw goes 3 blocks along the
					// joystick. A coordinate that would leave the court is set to 0.
					if(throwinPassTo != -1)
					{
						throwinPassX = stick[throwinPassTo].pos3d.x;
						throwinPassZ = stick[throwinPassTo].pos3d.z;
					}
					else
					{
						throwinPassX = stick[hasBall].pos3d.x + joypad.joy.x * BLOCKX * 3;
						throwinPassZ = stick[hasBall].pos3d.z + joypad.joy.y * BLOCKZ * 3;
						if(Math.Abs(throwinPassX) > HALFX)
							throwinPassX = 0;
						else if(Math.Abs(throwinPassZ) > HALFZ)
							throwinPassZ = 0;
					}
					
					stick[hasBall].doThrowin();
				}
				
				// The ball leaves the hand 0.1 s into the throw animation with force 0.7–0.9.
				// Control moves to the receiver, and throwin becomes ThrowinDone.
				if(stick[hasBall].timer > 0.1f)
				{
					stick[hasBall].holdingBall = false;
					ball.passTo(throwinPassX, throwinPassZ, 0.7f + CCRANDOM_0_1() * 0.2f);
					stat_passes[(int)stick[hasBall].team]++;
					getBall = throwinPassTo;
					hadBall = hasBall;
					hasBall = -1;
					throwin = (int)Out.ThrowinDone;
					timer = 0;
					
					//change control
					SetCtrl(getBall, joypad.currentJoypad);
				}
				return;
			}
		}
		
		// While ThrowinDone, nothing else runs until the ball is back inside the court; then the
		// throw-in ends and the button latch clears.
		if(throwin == (int)Out.ThrowinDone)
		{
			if(Math.Abs(ball.x) < HALFX && Math.Abs(ball.z) < HALFZ)
			{
				throwin = 0;
				lastButtonPushed = 0;
			}
			return;
		}
		
		if(freethrow != 0)
		{
			if(timer < 0.5f)
				joypad.ButtonReset(0, false);
		}
		
		if(who != hasBall)
			return;
		
		if(freethrow == 0)
			return;
		
		// Freethrow
		
		if(joypad.ButtonPushStart(0) && stick[hasBall].shot == 0)
		{
			stick[hasBall].doShot(false);
			if(!ctrl || pp.autoRun)
				shotDelay = (CCRANDOM_MINUS1_1()) * (1.5f - pref_offense[team]) * (0.1f + (3 - pp.level) * 0.05f);
			return;
		}
		
		if(stick[hasBall].shot != 0)
		{
			var shot = false;
			if(ctrl && !pp.autoRun)
			{
				if(joypad.ButtonPushEnd(0) || stick[hasBall].timer > 1)
					shot = true;
			}
			else
			{
				shot = stick[hasBall].timer + shotDelay > 0.65f;
			}
			
			if(shot)
			{
				stick[hasBall].doShotRelease();
				
				if(HasPlayers(stick[hasBall].team) && !isTutor)
				{
					GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.FreeThrowsTries);
				}

				// distY is how far the ball's height at release is from BALLBESTSHOT_Y, clamped to
				// 0–1 and passed to shotTo. Humans on Easy get it scaled by 0.33, on Normal by
				// 0.66.
				float distY = Math.Abs(ball.y - BALLBESTSHOT_Y);
				
				distY = Mathf.Clamp01(distY);
				
				if(ctrl && pp.level <= 1)	//special : lower user control on easy [0]/normal game [1]
					distY *= 0.33f + pp.level * 0.33f;
				
				ball.shotTo(stick[hasBall].team != Team.Team1 ? -1 : 1, distY);
				shotPoints = 1;
				throwin = 0;
				getBall = -1;
				hadBall = hasBall;
				hasBall = -1;
			}
		}
	}
	
	/// <summary>
	/// Splits play by role this frame: sticks without the ball take positions, the holder decides
	/// and executes a pass or shot, and the intended receiver runs to meet the pass.
	/// </summary>
	private void GameAI(int who)
	{
		var doPass = 0;
		
		if(who != hasBall && who != getBall)
			RunNoBall(who);
		
		if(who == hasBall)
			doPass = RunWithBall(who);
		
		if(who == hasBall)
			DoShotPass(who, doPass);
		
		if(who == getBall)
			RunReceive(who);
	}
	
	/// <summary>
	/// Moves a stick without the ball toward its base, shifted with the ball's progress. It
	/// re-evaluates every 0.5, 0.3, 0.2 or 0.1 s from Easy to Pro. Human-controlled sticks follow
	/// the joystick instead.
	/// </summary>
	private void RunNoBall(int who)
	{
		int dir = stick[who].team != Team.Team1 ? -1 : 1;
		int team = (int)stick[who].team;
		
		int rolepeak = team == (int)Team.Team1 ? 0 : 5;
		int rolepartnerpeak = team == (int)Team.Team1 ? 5 : 0;
		
		float xdist = stick[who].pos3d.x * dir;
		float ydist = stick[who].pos3d.z;
		
		if(hasBall == -1 || stick[hasBall].team == stick[who].team)
			stick[who].defend = false;
		
		float[] evaltime = new float[] { 0.5f, 0.3f, 0.2f, 0.1f};
		if(stick[who].timerEvalRun > evaltime[pp.level] && !stick[who].defend)
		{
			stick[who].timerEvalRun -= evaltime[pp.level];
			
			// evaluate running action
			bool attackTeam = false;
			bool defendTeam = false;
			
			if(hadBall != -1)
			{
				attackTeam = stick[who].team == stick[hadBall].team;
				defendTeam = !attackTeam;
			}
			
			stick[who].dontWalk = false;
			
			if(defendTeam || attackTeam)
			{
				float runTargetX = (!defendTeam ? stick[who].basePosOff.x : stick[who].basePosDef.x);
				float runTargetZ = (!defendTeam ? stick[who].basePosOff.z : stick[who].basePosDef.z);
				
				// blockPart is the ball's position along the team's attack direction as a fraction
				// of the court: 0 at the own baseline, 1 at the target one.
				float blockPart = Mathf.Abs((HALFX + ball.x * dir) / 28f);
				float maxOffset = CCRANDOM_0_1() * BLOCKX * dir;
				runTargetX -= maxOffset;
				
				// Defenders move toward the target basket by up to 5 blocks once the ball passes
				// midcourt. With blockPart 0.75 the shift is 0.25 × 10 blocks ≈ 3.9 units.
				// Attackers drop back by the same rule while the ball is in their own half.
				if(defendTeam)
				{
					blockPart = Mathf.Clamp(blockPart - 0.5f, 0, 0.5f);
					runTargetX += blockPart * BLOCKX * 10 * dir;
				}
				else if(attackTeam)
				{
					blockPart = 0.5f - Mathf.Clamp(blockPart, 0, 0.5f);
					runTargetX -= blockPart * BLOCKX * 10 * dir;
				}
				
				float nowX = stick[who].runTo.x;
				
				// Asymmetric tolerance bands keep targets stable. Attackers accept from 1 block
				// behind to 2 blocks ahead, defenders the reverse.
				if(attackTeam && (nowX < runTargetX - BLOCKX || nowX > runTargetX + BLOCKX * 2f) || defendTeam && (nowX < runTargetX - BLOCKX * 2f || nowX > runTargetX + BLOCKX))
					stick[who].runTo.x = runTargetX;
				
				runTargetZ += CCRANDOM_MINUS1_1() * BLOCKZ * 0.5f;
				
				float nowZ = stick[who].runTo.z;

				if(nowZ < runTargetZ - BLOCKZ * 0.5f || nowZ > runTargetZ + BLOCKZ * 0.5f)
					stick[who].runTo.z = runTargetZ;
			}
		}
		
		// check joypad for touch
		if(HasCtrl(who) && kickoff == 0 && !pp.autoRun)
		{
			// The human's stick runs 2.5 blocks along the joystick. A short target a quarter block
			// ahead is stored so it stops just ahead after release.
			if(joypad.joy.x != 0 || joypad.joy.y != 0)
			{
				var runX = stick[who].pos3d.x + joypad.joy.x * BLOCKX * 2.5f;
				var runZ = stick[who].pos3d.z + joypad.joy.y * BLOCKZ * 2.5f;
				
				stick[who].runTo.Set(runX, 0, runZ);
				// save 1 and some more frames as targets
				joyRunTo[joypad.currentJoypad] = new Vector2(stick[who].pos3d.x + (joypad.joy.x * (BLOCKX * 0.25f)), stick[who].pos3d.z + (joypad.joy.y * (BLOCKZ * 0.25f)));
			}
			else if(joyRunTo[joypad.currentJoypad].x != 0 || joyRunTo[joypad.currentJoypad].y != 0)
			{
				stick[who].runTo.Set(joyRunTo[joypad.currentJoypad].x, 0, joyRunTo[joypad.currentJoypad].y);
				stick[who].dontWalk = false;
			}
			else
			{
				stick[who].runTo = stick[who].pos3d;
			}
		}
	}
	
	/// <summary>
	/// Decides the AI holder's next action and steers the run, returning PASS_, SHOT_ or 0 for
	/// DoShotPass. Random rolls set per frame include dunk, shot, 3-pointer pass and run. The
	/// decision chain only fires when the evalRun countdown has expired. Human holders only steer
	/// with the joystick here.
	/// </summary>
	private int RunWithBall(int who)
	{
		int dir = stick[who].team != Team.Team1 ? -1 : 1;
		int team = (int)stick[who].team;
		
		int rolepeak = team == (int)Team.Team1 ? 0 : 5;
		int rolepartnerpeak = team == (int)Team.Team1 ? 5 : 0;
		
		float xdist = stick[who].pos3d.x * dir;
		float ydist = stick[who].pos3d.z;
		
		var doPass = 0;
		
		if(stick[hasBall].receive == 0 && stick[hasBall].shot == 0 && stick[hasBall].dunk == 0 && stick[hasBall].kickoffJump == 0)
		{
			timeBall += deltaTime;
			
			stick[hasBall].dontWalk = true;
			
			evalRun -= deltaTime;
			
			float baskDist = distToBasket(hasBall);
			var doDunk = CCRANDOM_0_1() <= pref_offense[team] * 0.75f;
			var doShot = CCRANDOM_0_1() <= (baskDist >= BLOCKX * 3 && !doDunk ? 0.2f : 0.5f)
				&& Mathf.Abs(ball.x) < BASKETX + BALLD;
			var doPass3Pointer = CCRANDOM_0_1() <= 0.5f && baskDist > DIST3POINTER
				&& baskDist < DIST3POINTER + BLOCKX;
			var doRun = CCRANDOM_0_1() <= 0.2f;
			// Fast break: the holder is within 7 blocks of centre, no teammate is ahead and at
			// most two opponents are ahead. In that case it only runs, shooting inside DISTDUNK,
			// and re-evaluates within 0.15 s.
			var isPlayerInFrontOfRunHimOff = Mathf.Abs(stick[who].pos3d.x) < BLOCKX * 7;
			for(int role = rolepeak; role < rolepeak + 5 && isPlayerInFrontOfRunHimOff; role++)
				if(stick[role].pos3d.x * dir > xdist)
					isPlayerInFrontOfRunHimOff = false;
			var opoforce = 0;
			for(int role = rolepartnerpeak; role < rolepartnerpeak + 5 && isPlayerInFrontOfRunHimOff; role++)	//check if opponent tries to get into position -- may switch to pressing play style
				if(stick[role].pos3d.x * dir > xdist)
					opoforce++;
			if(opoforce > 2)	//opo more than 2 --> normal game
				isPlayerInFrontOfRunHimOff = false;
			if(isPlayerInFrontOfRunHimOff)
			{
				doRun = doPass3Pointer = doShot = doDunk = false;
				if(evalRun > 0.15f)	//wait max 0.15f
					evalRun = 0.15f;
				if(baskDist < DISTDUNK)
					doShot = true;
			}
			
			if(doDunk && evalRun > 0.15f)
				evalRun = 0.15f;
			
			//don't let run past partner, slow player down
			bool isWaitForPartner = false;
			// After holding for DUNKHANGTIME minus 0.1 s per level in its own half, the holder
			// passes if a running teammate is at least a block ahead and within 4 blocks.
			if(timeBall > DUNKHANGTIME - pp.level * 0.1f && xdist < 0)
				for(int partner = rolepeak; partner < rolepeak + 5; partner++)
					if(partner != who && stick[partner].active)
						if(stick[partner].canRun() && stick[partner].pos3d.x * dir > xdist + BLOCKX && dist2Sticks(who, partner) < BLOCKX * 4)
							isWaitForPartner = true;
			
			if(isTutor && team == (int)Team.Team2 && CCRANDOM_0_1() < 0.25f && xdist > 0)
			{
				doPass3Pointer = true;
				isWaitForPartner = false;
				isPlayerInFrontOfRunHimOff = false;
				evalRun = 0;
			}
			
			bool user = HasCtrl(who);
			
			if(!user || pp.autoRun)
			{
				if(isWaitForPartner == true)
				{
					doPass = PASS_;
				}
				else if(evalRun <= 0 && doPass3Pointer && !isPlayerInFrontOfRunHimOff)
				{
					//wait for pass partner and so on
					evalRun = 0.6f - pp.level * 0.1f;
				}
				else
				{
					// A shot needs a roll and a distance under 3 blocks, or up to the 3-point band
					// plus a block for a dunk roll. With more than 12 on the shot clock it may
					// still pass, depending on the team's offense rating.
					if(evalRun <= 0 && doShot && baskDist < (!doDunk ? BLOCKX * 3 : DIST3POINTER + BLOCKX))
					{
						if(!isPlayerInFrontOfRunHimOff && timeShot > 12 && CCRANDOM_0_1() >= pref_offense[team] * 0.75f)	//doesnt shot
						{
							doPass = PASS_;
						}
						else
						{
							doPass = SHOT_;
						}
					}
					else if(evalRun <= 0 && time < timeStep * 140 && CCRANDOM_0_1() < 0.5f && baskDist < BLOCKX * 6)
					{
						doPass = SHOT_;	//end -> shot hard
					}
					else if(evalRun <= 0 && !user && 0.5f + CCRANDOM_0_1() * (int)stick[hasBall].role < timeBall && !isPlayerInFrontOfRunHimOff)
					{
						if(baskDist > DIST3POINTER - BLOCKX && baskDist < DIST3POINTER + BLOCKX)	//only for pass dunkers
						{
							for(int i = rolepeak; i < rolepeak + 5; i++)	//offence partner
							{
								if(i != who && stick[i].active)
								{
									float baskem = distToBasket(i);
									if(baskem > DIST3POINTER && baskem < DIST3POINTER + BLOCKX)
									{
										doPass = PASS_;
										break;
									}
								}
							}//offence partner
						}
						else
						{
							for(int i = rolepeak; i < rolepeak + 5; i++)
							{
								if(i != who && stick[i].active && stick[i].pos3d.x * dir > xdist)
								{
									doPass = PASS_;
									break;
								}
							}
						}
					}
					else if(evalRun <= 0)
					{
						//get run action
						evalRun = 0.333f;
						
						// Pairs of direction offsets ended by the 999 sentinel. Each is scaled by
						// 0.033 blocks to test a spot and by 0.05 blocks to set the run target.
						// For example, (30, 0) tests 1.54 units ahead and runs 2.33 ahead.
						int[] goto_ = new int[] {	30, 0, 29, 5, 29, -5, 26, 10, 26, -10, 22, 15, 22,
							-15, 17, 21, 17, -21, 10, 27, 10, -27, 0, 30, 0, -30, -22, 15,
							-22, -15, -30, 0, 999, 999};	//16 dirs + [stop] for range
						
						
						// Past 5 blocks the offsets are mixed by the cosine and sine of 0.5 or 1
						// rad, with the sign depending on the side of the court. Nearer centre
						// they are shifted by the current run direction and mirrored for the upper
						// half.
						if(xdist > BLOCKX * 5)	//change dir if more than halfway to left or right goal
						{
							float angle = 0.5f;
							if(xdist > BLOCKX * 7)
								angle = 1;
							if(ydist > 0)
								angle *= -1;
							
							for(int i = 0; goto_[i] != 999; i += 2)
							{
								int x = goto_[i];
								int y = goto_[i + 1];
								
								goto_[i] = (int)(Mathf.Cos(angle) * x + Mathf.Sin(angle) * y);
								goto_[i + 1] = (int)(Mathf.Sin(angle) * x + Mathf.Cos(angle) * y);
							}
						}
						else	//change dir if x axis near to center
						{
							int xlc = (int)(stick[hasBall].runDir.y * BLOCKZ * 0.25f);
							
							for(int i = 0; goto_[i] != 999; i += 2)
							{
								if(ydist > 0)
								{
									goto_[i + 1] -= xlc;
									goto_[i + 1] *= -1;
								}
								else
								{
									goto_[i + 1] += xlc;
								}
							}
						}
						
						var doit = -1;
						for(int i = 0; goto_[i] != 999; i += 2)
						{
							// A direction is rejected when its spot leaves the x range of 8.5
							// blocks or z of 6.75. It is also rejected when an opponent closer
							// than the holder to that spot is within 0.7 blocks. The first free
							// direction wins.
							float toX = goto_[i] * BLOCKX * 0.033f, toY = goto_[i + 1] * BLOCKZ * 0.033f;
							//boundaries
							if(Mathf.Abs(xdist + toX) > BLOCKX * 8.5f || Mathf.Abs(ydist + toY) > 6.75f)
								continue;
							
							var minHisSprayRadiusX = 9999.0f;
							for(int i2 = rolepartnerpeak; i2 < rolepartnerpeak + 5; i2++)
							{
								float m2 = distance(xdist + toX, ydist + toY, stick[i2].pos3d.x * dir, stick[i2].pos3d.z);
								if(m2 < minHisSprayRadiusX && dist2Sticks(hasBall, i2) > m2)
									minHisSprayRadiusX = m2;
							}
							
							if(minHisSprayRadiusX > BLOCKX * 0.7f)
							{
								doit = i;
								break;
							}
						}
						
						if(doit != -1)
						{
							float offset = 0;
							// Above Easy, an opponent up to half a block ahead makes the holder
							// sidestep by 1.5, away from the nearer side. Normal scales this by
							// 0.5 and Hard by 0.75.
							if(pp.level != 0)
							{
								float maxR = 9999;
								float maxL = 9999;
								for(int partner = rolepartnerpeak + 1; partner < rolepartnerpeak + 5; partner++)
								{
									float dist = stick[partner].pos3d.x * dir - xdist;
									if(dist > 0 && dist < BLOCKX * 0.5f)
									{
										float cur = stick[hasBall].pos3d.z - stick[partner].pos3d.z;
										
										if(cur < 0 && Mathf.Abs(cur) < maxR)
											maxR = Mathf.Abs(cur);
										
										if(cur > 0 && cur < maxL)
											maxL = cur;
									}
								}
								if(maxR < maxL && maxR < BLOCKZ)
									offset = -1.5f;
								else if(maxL < maxR && maxL < BLOCKZ)
									offset = 1.5f;
								
								if(pp.level == 1)	//medium
									offset *= 0.5f;
								else if(pp.level == 2)	//hard
									offset *= 0.75f;
							}
							
							stick[hasBall].runTo.Set(stick[hasBall].pos3d.x + (goto_[doit] * dir * BLOCKX * 0.05f), 0, stick[hasBall].pos3d.z + (goto_[doit + 1] * BLOCKZ * 0.05f + offset));
							stick[hasBall].dontRun = doRun;
							if(doRun)
								evalRun = 0.4f - pp.level * 0.1f;
						}
						else	//nope : pass action
						{
							doPass = PASS_;
						}
					}
				}
			}
		}
		
		//#region Player set running position with joypad
		if(!pp.autoRun)
			if(stick[hasBall].receive == 0 && stick[hasBall].shot == 0 && stick[hasBall].dunk == 0)
				if(HasCtrl(who))
				{
					// Human steering: a held button 0 stores a target 28 units away, so the stick
					// keeps running. Otherwise the stored target is half a block ahead.
					if((joypad.joy.x != 0 || joypad.joy.y != 0 || joypad.ButtonPushStart(0)) && !joypad.ButtonPushAfterStart(0))
					{
						float runX = stick[who].pos3d.x + joypad.joy.x * BLOCKX * 2.5f;
						float runZ = stick[who].pos3d.z + joypad.joy.y * BLOCKZ * 2.5f;
						
						stick[who].runTo.Set(runX, 0, runZ);
						// save 1 and some more frames as targets
						float dist = (joypad.ButtonPush(0, false)) ? 28f : BLOCKX * 0.5f;
						joyRunTo[joypad.currentJoypad] = new Vector2(stick[who].pos3d.x + (joypad.joy.x * dist), stick[who].pos3d.z + (joypad.joy.y * dist));
					}
					else if(joyRunTo[joypad.currentJoypad].x != 0 || joyRunTo[joypad.currentJoypad].y != 0)
					{
						stick[who].runTo.Set(joyRunTo[joypad.currentJoypad].x, 0, joyRunTo[joypad.currentJoypad].y);
						stick[who].dontWalk = false;
					}
					else
					{
						stick[who].runTo = stick[who].pos3d;
					}
				}
		//#endregion
		
		return doPass;
	}
	
	/// <summary>
	/// Executes shots and passes for the holder. Humans use buttons (or touches in autorun) and the
	/// AI uses doPass. It also starts dunks, releases shots with an accuracy value, and picks and
	/// throws passes.
	/// </summary>
	private void DoShotPass(int who, int doPass)
	{
		int dir = stick[who].team != Team.Team1 ? -1 : 1;
		int team = (int)stick[who].team;
		
		int rolepeak = team == (int)Team.Team1 ? 0 : 5;
		int rolepartnerpeak = team == (int)Team.Team1 ? 5 : 0;
		
		float xdist = stick[who].pos3d.x * dir;
		float ydist = stick[who].pos3d.z;
		
		var ctrl = HasCtrl(hasBall);
		
		if(ctrl)
		{
			doPass = 0;
			if(!pp.autoRun)
			{
				// Within the first 0.5 s of a fresh shot clock in the own half, button 2 is reset,
				// so a shot press carried over from before cannot fire.
				if(timeShot > 23 && xdist < -BLOCKX * 2)
					joypad.ButtonReset(2, false);
				if(joypad.ButtonPushStart(2) && stick[hasBall].canRun())
				{
					doPass = SHOT_;
				}
				if(joypad.ButtonPushEnd(0) && stick[hasBall].canRun())
				{
					if(joypad.ButtonPushEnd(1))
					{
						doPass = PASS_;
					}
					else if(joypad.ButtonPushEnd(2))
					{
						doPass = SHOT_;
					}
					joypad.ButtonReset(0, false);
				}
			}
			else
			{
				if(touchEndNodeSpace.x != 0 || touchEndNodeSpace.y != 0)
				{
					// In autorun a touch beyond the target baseline means shoot. A touch on a
					// teammate means pass.
					if(	(dir == 1 && touchEndNodeSpace.x > HALFX) ||
						(dir == -1 && touchEndNodeSpace.x < -HALFX))
					{
						doPass = SHOT_;
					}
					else if(touchEndPassTo != -1)
					{
						doPass = PASS_;
					}
					touchEndNodeSpace = Vector2.zero;
				}
			}
		}
		
		if(doPass == SHOT_ && stick[who].canRun() && time > 0)
		{
			float baskDist = distToBasket(who);
			// A dunk needs a distance to the basket between 0.39 and 3 and the holder inside the
			// rim's x. Any opponent nearer the basket within 45 degrees of the shot line cancels
			// it.
			bool dunk = (baskDist < 3) && (baskDist > BLOCKX * 0.25f)
				&& Math.Abs(stick[hasBall].pos3d.x) < BASKETX;
			
			for(int i = rolepartnerpeak; i < rolepartnerpeak + 5 && dunk; i++)		//dist from my shot direction
			{
				float othDist = distance(stick[i].pos3d.x, stick[i].pos3d.z, BASKETX * dir, 0);
				if(othDist < baskDist)
				{
					float thisShot = angle(stick[who], BASKETX * dir, 0);
					float othShot = angle(stick[i], BASKETX * dir, 0);
					if(Math.Abs(thisShot - othShot) < 45)
						dunk = false;
				}
			}
			
			shotPoints = 2;
			if(dunk)
			{
				stick[hasBall].runTo.Set(BASKETX * dir, 0, 0);
				stick[hasBall].doDunk();

				if(HasPlayers(stick[hasBall].team) && !isTutor)
				{
					GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.Dunks);
				}

				if(stick[hasBall].team == Team.Team1 && !pp.demo && !isTutor && !isParty && !isMultiplayer)
				{
					unlockAchievementAtNextThrowin = Defs.Achievements.SlamDunk;
				}
			}
			else
			{
				var force = false;
				// Within a block of the basket a normal shot first steps the holder to one block
				// in front of it.
				if(baskDist < BLOCKX)
				{
					stick[hasBall].runTo = new Vector3((BASKETX - BLOCKX) * dir, 0, stick[hasBall].pos3d.z * 2);
					force = true;
				}
				stick[hasBall].doShot(force);
			}
			if(!ctrl || pp.autoRun)
				shotDelay = CCRANDOM_MINUS1_1() * (1.5f - pref_offense[team]) * (0.2f + (3 - pp.level) * 0.05f);
		}
		
		var shot = false;
		
		if(stick[hasBall].shot != 0)
		{
			if(ctrl && !pp.autoRun)
			{
				if(joypad.ButtonPushEnd(0))
					shot = true;
			}
			else
			{
				shot = stick[hasBall].timer + shotDelay > 0.65f;
			}
			
		}
		
		if(shot && time > 0)
		{
			stick[hasBall].doShotRelease();
			float baskDist = distToBasket(hasBall);
			// distY is how far the ball's height at release is from BALLBESTSHOT_Y. A team
			// trailing by 3 or more gets 0.1 subtracted.
			float distY = Math.Abs(ball.y - BALLBESTSHOT_Y);
			
			//dynamic difficulty / handicap
			if((stick[hasBall].team == Team.Team1 && stat_score[2] - stat_score[1] >= 3) || (stick[hasBall].team == Team.Team2 && stat_score[1] - stat_score[2] >= 3) )
				distY -= 0.1f;
			
			distY = Mathf.Clamp01(distY);
			
			if(ctrl && pp.level == 0 && baskDist < DIST3POINTER)	//special : lower user control on easy
				distY *= 0.5f;
			
			// Beyond the 3-point distance, distY grows by the excess over 5 blocks. For example,
			// 7.71 units adds 0.2.
			float yoffset = (baskDist - DIST3POINTER) / (BLOCKX * 5);
			if(yoffset > 0)
				distY += yoffset;
			
			ball.shotTo(stick[hasBall].team != Team.Team1 ? -1 : 1, distY);	//shot to right goal (from left)
			shotPoints = baskDist < DIST3POINTER ? 2 : 3;
			
			stat_shots[(int)stick[who].team]++;

			if(HasPlayers(stick[who].team) && !isTutor)
			{
				GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.ThrowsOnBasket);
			}

			if(!isTutor && !isGraveyard)
				PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero);
			getBall = -1;
			hadBall = hasBall;
			hasBall = -1;
		}
		
		if(doPass == PASS_ && stick[who].canRun())
		{
			int pass = -1;
			
			// Humans pass along the aim line. The AI prefers the nearest teammate in the 3-point
			// band, then a teammate further ahead. That is the nearest beyond 0.75 blocks, or with
			// showOff the farthest within 8 blocks. Past 5 blocks any teammate with a role at most
			// one above its own counts. With no target the AI keeps the ball.
			if(ctrl)
			{
				pass = StickOnUserPassline(who);
			}
			else
			{
				var maxdist = 9999.0f;
				for(int i = rolepeak; i < rolepeak + 5; i++)
				{
					if(i == who)
						continue;
					if(!stick[i].active)
						continue;
					float im = distToBasket(i);
					if(im > DIST3POINTER && im < DIST3POINTER + BLOCKX)
					{
						float cur = dist2Sticks(who, i);
						if(cur < maxdist)
						{
							maxdist = cur;
							pass = i;
						}
					}
				}
				if(pass == -1)
				{
					maxdist = 9999.0f;
					float maxx = 0.0f;
					bool showOff = CCRANDOM_0_1() <= pref_offense[team] * 0.5f && !(stick[hasBall].role == Role.Off);	//show yourself
					for(int i = rolepeak; i < rolepeak + 5; i++)	//offence
					{
						if(i == who)
							continue;
						if(!stick[i].active)
							continue;
						if(stick[i].pos3d.x * dir <= xdist + BLOCKX)
							continue;
						
						float cur = dist2Sticks(who, i);
						if(!showOff && cur < maxdist && cur > BLOCKX * 0.75f)
						{
							maxdist = cur;
							pass = i;
						}
						else if(showOff && cur > maxx && cur < BLOCKX * 8)
						{
							maxx = cur;
							pass = i;
						}
					}
				}
				
				if(pass == -1 && xdist > BLOCKX * 5)
				{
					maxdist = 9999.0f;
					for(var i = rolepeak; i < rolepeak + 5; i++)	//offence
						if(i != who && stick[i].active && stick[i].role <= stick[hasBall].role + 1)
						{
							var cur = dist2Sticks(who, i);
							if(cur < maxdist)
							{
								maxdist = cur;
								pass = i;
							}
						}
				}
				
				if(pass == -1)
				{
					return;
				}
			}
			
			stick[hasBall].doPass();
			
			// Human pass force grows with press time up to DUNKHANGTIME: a 0.666 s press gives the
			// full 0.75.
			float passForce = Mathf.Min(DUNKHANGTIME, joypad.buttonPressTime / 0.666f * DUNKHANGTIME);
			
			if(pass != -1)
			{
				float dist2pass = dist2Sticks(hasBall, pass);
				dist2pass *= 0.25f;
				
				// AI force is 0.4 + held time, capped at 0.4 + offense × 0.5. The target is
				// scattered by ±dist/4 × (1.5 - offense), or ×0.5 for humans. For example, 8 units
				// with offense 0.8 scatters by ±1.4.
				float force = 0.4f + timeBall * 1;
				float forceMax = 0.4f + pref_offense[team] * 0.5f;
				if(force > forceMax)
					force = forceMax;
				
				float pofs = 1.5f - pref_offense[team];
				if(ctrl && !pp.autoRun)
				{
					pofs = 0.5f;
					force += passForce;
				}
				else
					force += Mathf.Clamp(timeBall * 0.25f, 0, 0.5f);
				
				float toX = stick[pass].pos3d.x + CCRANDOM_MINUS1_1() * dist2pass * pofs;
				float toZ = stick[pass].pos3d.z + CCRANDOM_MINUS1_1() * dist2pass * pofs;
				
				ball.passTo(toX, toZ, force);
				
				stat_passes[(int)stick[hasBall].team]++;
			}
			else	//no target, just kick it
			{
				// Only humans reach this branch. The ball goes 3 blocks along the joystick, or
				// straight toward the target basket when the stick is centred.
				float force = 0.5f + CCRANDOM_0_1() * 0.2f;
				
				float toX, toZ;
				if(ctrl)
				{
					if(joypad.joy.x == 0 && joypad.joy.y == 0)
					{
						//just kick in shot direction
						joypad.joy = new Vector2(dir, 0);
					}
					
					toX = ball.x + joypad.joy.x * BLOCKX * 3;
					toZ = ball.z + joypad.joy.y * BLOCKZ * 3;
					force += passForce;
				}
				else
				{
					toX = stick[hasBall].pos3d.x + BLOCKX * dir;
					toZ = CCRANDOM_MINUS1_1() * BLOCKZ * 0.25f;
				}
				
				ball.passTo(toX, toZ, force);
			}
			
			getBall = pass;
			hadBall = hasBall;
			hasBall = -1;
			
			//change control
			SetCtrl(getBall, joypad.currentJoypad);
		}
	}
	
	/// <summary>
	/// Moves the intended receiver to where the ball's predicted path passes closest. It starts the
	/// catch animation when the ball is about to arrive and hands over possession on the catch.
	/// </summary>
	private void RunReceive(int who)
	{
		int dir = stick[who].team != Team.Team1 ? -1 : 1;
		int team = (int)stick[who].team;
		
		int rolepeak = team == (int)Team.Team1 ? 0 : 5;
		int rolepartnerpeak = team == (int)Team.Team1 ? 5 : 0;
		
		float xdist = stick[who].pos3d.x * dir;
		float ydist = stick[who].pos3d.z;
		
		if(out_ == 0)	//dont bother when out
		{
			float minrun = 999;
			int min = -1;
			// Only every fifth preview sample (0–55) is checked.
			for(int i = 0; i < 60; i += 5)	//preview time is stepped by 5
			{
				float predistx = distance(stick[getBall].pos3d.x, stick[getBall].pos3d.z, ball.preview[i].x, ball.preview[i].z);
				if(predistx < minrun)
				{
					minrun = predistx;
					min = i;
				}
			}
			
			if(stick[who].timerEvalRun > 0.1F)	//10 times per second
			{
				stick[who].timerEvalRun -= 0.1f;
				
				// When the ball travels mostly along x (|dir.z| < 0.3) only z is corrected, which
				// keeps the receiver on the line.
				if(Mathf.Abs(ball.dir.z) < HEAD_R)
				{
					stick[getBall].runTo.z = ball.preview[min].z;
				}
				else
				{
					stick[getBall].runTo.Set(ball.preview[min].x, 0, ball.preview[min].z);
				}
				
				stick[getBall].dontWalk = (min < 20);
			}
			
			if(stick[getBall].receive == 0 && stick[getBall].shot == 0)
			{
				// The catch animation starts when preview sample 6 or 3 lies within 0.2 blocks of
				// the receiver.
				for(int cur = 6; cur > 0; cur -= 3)
				{
					if(distance(stick[getBall].pos3d.x, stick[getBall].pos3d.z, ball.preview[cur].x, ball.preview[cur].z) < BLOCKX * 0.2f)
					{
						bool extra = ball.y > HEADY * 1.5f;
						stick[getBall].doReceive(extra);
						break;
					}
				}
			}
            
            // The pass completes when the ball is within half a block, lower than 1.875 and the
            // catch animation is running.
            if(distToBall(getBall) < BLOCKX * 0.5f && ball.y < HEADY * 1.5f && stick[getBall].receive > 0)
            {
				stat_passok[(int)stick[getBall].team]++;
				PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
				getBall = -1;
				lastPass = hadBall;
				hasBall = who;
				hadBall = who;
				timeBall = 0;
				evalRun = 0;
				SetCtrl(hasBall);
			}
		}
	}
	
	/// <summary>
	/// A running stick grabs a loose ball that has flown over 0.25 s when within 0.35 blocks and
	/// below 2.5. A stick already in a catch animation only resets its timers.
	/// </summary>
	private void Intercept(int who)
	{
		if(hasBall == who || hasBall != -1 || ball.flyTime <= 0.25f)
			return;
		if(distToBall(who) <= BLOCKX * 0.35f && ball.y < 2.5f)
		{
			if(stick[who].receive == 0)
			{
				bool extra = ball.y > HEADY * 1.5f;
				stick[who].doReceive(extra);
				
				ball.x = Mathf.Clamp(ball.x, -HALFX * 0.99f, HALFX * 0.99f);
				
				getBall = -1;
				hasBall = who;
				hadBall = who;
				stick[who].holdingBall = true;
				SetCtrl(hasBall);
				PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
			}
			timeBall = 0;
			evalRun = 0;
			if(stick[who].defend)
			{
				joypad.ButtonReset(0, false);
				stick[who].defend = false;
			}
		}
	}
	
	/// <summary>
	/// Sends the nearest running stick of each team, other than the pass receiver, to the ball's
	/// first preview position. Targets past 102% of the court length are ignored.
	/// </summary>
	private void GoForBall()
	{
		float dist = 999;
		int Tmin = 0;
		int min = 0;
		for(var i=0 ; i<5 ; i++)
		{
			if((stick[i].canRun() && i != getBall))
			{
				float tmp = distance(stick[i].pos3d.x, stick[i].pos3d.z, ball.preview[Tmin].x, ball.preview[Tmin].z);
				if(tmp < dist)
				{
					dist = tmp;
					min = i;
				}
			}
		}
		
		float dist2 = 999;
		int Tmax = 0;
		int max = 0;
		for(var i=5 ; i<10 ; i++)
		{
			if((stick[i].canRun() && i != getBall))
			{
				float tmp = distance(stick[i].pos3d.x, stick[i].pos3d.z, ball.preview[Tmax].x, ball.preview[Tmax].z);
				if(tmp < dist2)
				{
					dist2 = tmp;
					max = i;
				}
			}
		}
        
        var speed = ball.speed / 70f;
        
		if(min != -1 && min == getBall && speed > stick[min].curSpeed)
			min = -1;
		
		if(max != -1 && max == getBall && speed > stick[max].curSpeed)
			max = -1;
        
		if(min != -1 && Mathf.Abs(ball.preview[Tmin].x) < HALFX * 1.02)
		{
			stick[min].runTo.Set(ball.preview[Tmin].x, 0, ball.preview[Tmin].z);
			stick[min].dontWalk = true;
		}
		
		if(max != -1 && Mathf.Abs(ball.preview[Tmax].x) < HALFX * 1.02)
		{
			if(pp.level == 0 && hasBall != -1 && !HasCtrl(max))
				return;	// opo handling
			stick[max].runTo.Set(ball.preview[Tmax].x, 0, ball.preview[Tmax].z);
			stick[max].dontWalk = true;
		}
	}
	
	/// <summary>
	/// Chooses the opponent nearest the holder as the main defender. An AI defender steps between
	/// the holder and the basket it attacks at an interval that shrinks with difficulty.
	/// interceptCnt builds up while close, leading to a steal or block that humans trigger with
	/// button 2.
	/// </summary>
	private void Defend()
	{
		if(hasBall == -1)
		{
			for(int j=0 ; j<sticks ; j++)
			{
				stick[j].interceptCnt = 0;
				stick[j].defend = false;
			}
			return;
		}
		
		int min = -1;
		
		var tmp = 9999.0f;
		int rolepeak = stick[hasBall].team != Team.Team2 ? 5: 0;
		for(int i = rolepeak; i < rolepeak + 5; i++)
			if(stick[i].canRun())
			{
				float m = distToBall(i);
				if(m < tmp)
				{
					tmp = m;
					min = i;
				}
			}
		
		if(min == -1)
			return;
		
		bool minuser = HasCtrl(min);
		
		float[] evaltime = new float[] {0.3f, 0.2f, 0.15f, 0.1f};
		if(min != -1 && stick[min].timerDefend > evaltime[pp.level] && !minuser)
		{
			stick[min].timerDefend -= evaltime[pp.level];
			
			//reset only defense role
			for(int i = rolepeak; i < rolepeak + 5; i++)
			{
				stick[i].defend = false;
				stick[i].dontRun = false;
			}
			
			// go no base or for ball
			stick[min].defend = true;
			// Unit vector from the holder toward the basket it attacks, so the defender's spot
			// lies between them.
			var dir = new Vector2(BASKETX * (stick[hasBall].team != Team.Team1 ? -1 : 1) - stick[hasBall].pos3d.x, -stick[hasBall].pos3d.z);
			dir.Normalize();
			
			float distFromBlock = BLOCKX;
			
			// Defence tightens to half a block near the 3-point line, whose distance grows by 0.1
			// blocks per level, or after long possession (3 s minus 0.7 s per level).
			if(distToBasket(hasBall) < (DIST3POINTER + pp.level * 0.1f * BLOCKX) || (timeBall > 3.0 - pp.level * 0.7))
			{
				distFromBlock = BLOCKX * 0.5f;
				stick[min].dontWalk = true;
			}
			
			// The AI defender only closes in once the holder has crossed into its attacking half
			// by more than a block, or after 3 s of possession.
			if((stick[hasBall].team == Team.Team1 && ball.x > BLOCKX) || (stick[hasBall].team == Team.Team2 && ball.x < -BLOCKX) || timeBall > 3)
			{
				stick[min].runTo = stick[hasBall].pos3d;
				stick[min].runTo.x += dir.x * distFromBlock;
				stick[min].runTo.z += dir.y * distFromBlock;
			}
		}
		
		//#region Player set intercept/block with joypad
		float blockRange = BLOCKX * 0.5f;
		// interceptCnt counts seconds within half a block and drains when farther away.
		if(distToBall(min) <= blockRange)
		{
			stick[min].interceptCnt += deltaTime;
		}
		else if(stick[min].interceptCnt > 0)
		{
			stick[min].interceptCnt -= deltaTime;
		}
		var buttonPressTriggered = false;
		if(minuser && stick[hasBall].team != stick[min].team)
		{
			if(stick[min].canRun() || stick[min].steal != 0)
			{
				if(joypad.ButtonPush(2, false))
				{
					stick[min].defend = true;
					buttonPressTriggered = true;
				}
				else
				{
					stick[min].defend = false;
				}
			}
		}
		var distToBallVar = distToBall(min);
		float[] evalTime = new float[] {1, 0.8f, 0.6f, 0.4f};
		float[] evalTimeButtonPress = new float[] {1, 0.7f, 0.45f, 0.2f};
		// A steal needs the defender flagged and either a button press or enough close time (1 to
		// 0.4 s by level). A block needs the holder 0.1 s into a shot and a press or 1 to 0.2 s
		// close.
		var isStealExecutable = stick[hasBall].shot == 0 && stick[hasBall].dunk == 0 && stick[min].defend && (buttonPressTriggered || stick[min].interceptCnt > evalTime[pp.level]);
		var isBlockExecutable = stick[hasBall].shot > 0 && stick[hasBall].timer > 0.1f && (buttonPressTriggered || stick[min].interceptCnt > evalTimeButtonPress[pp.level]);
		if(isBlockExecutable || isStealExecutable)
		{
			if(isBlockExecutable)
			{
				stick[min].doBlockJump();
				stick[min].runTo = stick[hasBall].pos3d;
				stick[min].defend = false;
			}
			else	//isStealExecutable
			{
				stick[min].doSteal();
				stick[min].defend = false;
				if(distToBallVar <= blockRange)
				{
					//primitive steal execution
					stick[hasBall].doTrip(true);
					// Only a steal within range knocks the ball loose in a random direction. The
					// holder is tripped and possession cleared; SetCtrl(-1) only resets the press
					// time.
					stick[min].curSpeed = 0;
					ball.setAcceleration(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));	//jump in random direction
					getBall = -1;
					hadBall = hasBall;
					hasBall = -1;
					timeBall = 0;
					evalRun = 0;
					SetCtrl(hasBall);
					stat_steal[(int)stick[min].team]++;
					PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
				}
			}
		}
		//#endregion
	}
	
	/// <summary>
	/// Times rebound jumps after a ring hit. While accY &gt; 0, timer and the two random delays are
	/// reset and a stick within 0.9 blocks gets control.
	/// </summary>
	private void ReboundJump(int who)
	{
		var rolepeak = stick[who].team != Team.Team1 ? 5: 0;
		var dist = distToBall(who);
		
		if(ball.accY > 0)
		{
			kickoffdelay1 = CCRANDOM_0_1() * 0.25f;
			kickoffdelay2 = CCRANDOM_0_1() * 0.25f;
			timer = 0;
			
			if(dist <= BLOCKX * 0.9f && ball.hitRing)	//near rebound
			{
				SetCtrl(who);
			}
		}
		
		// There is no jump for a ball under 1.875 or one above the rim within BALLD of the basket,
		// and only one jump per team within 0.333 s.
		if(ball.y < HEADY * 1.5f)	//don't bother anymore
		{
			return;
		}
		
		if(distance(ball.x, ball.z, ball.x >= 0 ? BASKETX : -BASKETX, 0) < BALLD && ball.y > BASKETY)	//dont jump under high ball its a basket
		{
			return;
		}
		int check = 0;
		for(int i = rolepeak; i < rolepeak + 5; i++)
		{
			if(stick[i].blockJump > 0 && stick[i].timer < 0.333f)
				check++;
		}
		if(check >= 1)
			return;
		
		// Humans jump with button 2; AI sticks within 0.9 blocks jump after their team's random
		// delay.
		if(HasCtrl(who) && joypad.ButtonPushStart(2) ||
			(stick[who].team == Team.Team1 && dist <= BLOCKX * 0.9f && timer > kickoffdelay1)||
			(stick[who].team == Team.Team2 && dist <= BLOCKX * 0.9f && timer > kickoffdelay2))
		{
			stick[who].doBlockJump();
		}
	}
	
	/// <summary>
	/// Resolves a jumping stick meeting the ball away from midcourt. The hand must be within HEADY
	/// × (0.5 - 0.05 × level) of the ball height, for example 0.5 on Hard. A 10% roll against a
	/// nearby shooter near the basket makes a foul; otherwise the ball is blocked and caught.
	/// </summary>
	private void JumpCatch(int who)
	{
		if(distToBall(who) <= BLOCKX * 0.5f)
		{
			if(who != hasBall && Mathf.Abs(ball.x) > BLOCKX * 2)
			{
				if(hasBall == -1 || stick[hasBall].dunk == 0)
				{
					var maxDist = 0.5f - pp.level * 0.05f;
					if(Mathf.Abs(stick[who].animatedCharacter.transformRightHand.position.y - ball.y) < HEADY * maxDist)
					{
						fouled = hasBall == -1 ? hadBall : hasBall;
						var chanceFoul = !isGraveyard && !isTutor && CCRANDOM_0_1() < 0.1f;
						chanceFoul = chanceFoul && fouled != -1 && stick[who].team != stick[fouled].team && stick[fouled].shot > 0 &&
							dist2Sticks(who, fouled) < BLOCKX * 0.6f
							&& distToBasket(fouled) < BLOCKX * 3;
						
						if(chanceFoul)
						{
							stick[fouled].doFaint();
							stat_foul[(int)stick[who].team]++;
							foul = (int)stick[who].team;
							timer = 0;
							ball.setAcceleration(rnd(-4f, 4f), 0, rnd(-4f, 4f));
							
							if(HasPlayers(stick[who].team) && !isTutor)
							{
								GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.FoulsPerformed);
							}

							if(HasPlayers(stick[fouled].team) && !isTutor)
							{
								GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.FoulsReceived);
							}

							getBall = -1;
							hadBall = hasBall;
							hasBall = -1;
						}
						else	//good blocked
						{
							stat_block[(int)stick[who].team]++;
							int test = hasBall == -1 ? hadBall : hasBall;
							if(test != -1)
								stick[test].doFaint();
							getBall = -1;
							hasBall = who;
							hadBall = who;
							stick[who].holdingBall = true;
							stat_rebound[(int)stick[who].team]++;
						}

						timeBall = 0;
						evalRun = 0;
						SetCtrl(hasBall);
						
						PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
						
						for(int i=0 ; i<sticks ; i++)
						{
							stick[i].interceptCnt = 0;
							stick[i].defend = false;
						}
					}
				}
			}
		}
	}
	#region States
	/// <summary>
	/// Advances a step counter and restarts the shared timer, so each step waits from zero.
	/// </summary>
	private void nextStep(ref int state)
	{
		state++;
		timer = 0;
	}

	/// <summary>
	/// Hides players and referee for the intro and places the first four cheerleaders in a front
	/// row and the rest in a second row, with small random jitter.
	/// </summary>
	private void prepareStartup()
	{
		foreach(Stick stick in stick)
			stick.gameObject.SetActive(false);
		foreach(Stick stick in referee)
			stick.gameObject.SetActive(false);
		
		for(var i = 0; i < chearleaders; i ++) 
		{
			int tmp = i;
			int tmp2 = i - 4;
			if(i < 4)
				chearleader[i].pos3d.Set((-1.2f + tmp * 0.8f + CCRANDOM_MINUS1_1() * 0.02f) * BLOCKX, 0, (2.3f + CCRANDOM_MINUS1_1() * 0.03f) * BLOCKZ);
			else
				chearleader[i].pos3d.Set((-0.8f + tmp2 * 0.8f + CCRANDOM_MINUS1_1() * 0.02f) * BLOCKX, 0,(BLOCKZ + CCRANDOM_MINUS1_1() * 0.03f) * BLOCKZ);
			chearleader[i].runTo = chearleader[i].pos3d;
		}
	}
	
	/// <summary>
	/// Plays the intro as numbered steps, one check per step. Step i runs when intro equals it and
	/// its wait has passed. nextStep resets the timer, so no two timed steps fire in one frame. The
	/// steps are the cheerleader camera, the dance start after 0.1 s, a second camera at 3 s, the
	/// dance end at 13 s, the swipe, player activation after 0.25 s, and the finish after 1 s.
	/// </summary>
	private void doIntro()
	{
		int i = 1;
		if(intro == i++)
		{
			cameraMove.TransformTo(cameraChearleader.transform, 0.2f, 0.5f);
			prepareStartup();
			foreach(Stick stick in chearleader)
			{
				stick.rot3d = stick.rot3dnow = 90;
				stick.rotationFixed = true;
			}
			
			AudioSource.PlayClipAtPoint(audioClipCrowdGoal, Vector3.zero);
			nextStep(ref intro);
		}

		if(intro == i++ && timer > 0.1f)	// wait for timing fix
		{
			audioSourceDance.Play();
			recorder.RecordAudioClip(audioSourceDance.clip, 1);

			int danceStyle = 1;
			if(isGraveyard)
			{
				danceStyle = 4;
			}

			foreach(Stick stick in chearleader)
			{
				stick.doDance (danceStyle);
			}
			nextStep(ref intro);
		}
		
		if(intro == i++ && timer > 3f)
		{
			cameraMove.TransformTo(cameraChearleader2.transform, 0, 0.01f);
			nextStep(ref intro);
		}
		
		if(intro == i++ && timer > 13) //dance 10s
		{
			nextStep(ref intro);
		}
		
		// The button is held reset during the first second of the first steps, so a press from the
		// menu does not skip the intro.
		if(intro <= 2 && timer < 1)
		{
			joypad.ButtonReset(0);
		}
		
		// A press from step 2 skips to the swipe step; i is 5 at this point.
		if(intro >= 2 && intro < i && joypad.ButtonPush(0))
		{
			userQuit = true;
			intro = i;
			timer = 1;
		}
		if(intro == i++)
		{
			cameraMove.TransformTo(cameraKickoff.transform, 2, 1);
			SwipeOverScreenBottomToTop(0.5f, hud.swipeImage);
			nextStep(ref intro);
		}
		if(intro == i++ && timer > 0.25f)
		{
			setChearleadersForGame();
			foreach(Stick stick in stick)
			{
				stick.gameObject.SetActive(true);
				stick.ResetCollision();
			}
			
			foreach(Stick stick in referee)
			{
				stick.gameObject.SetActive(true);
				stick.ResetCollision();
			}
			
			prepareKickoff();
			foreach(Stick stick in stick)
			{
				stick.pos3d = stick.runTo;
				stick.doStand();
			}
			nextStep(ref intro);
		}
		if(intro == i++ && timer > 1)
		{
			intro = 0;
			timer = 0;
			audioSourceDance.Stop();
			if(isGraveyard)
			{
				audioSourceAmbience.Play();
			}
		}
	}
	#endregion
	
	#region chearleaders
	/// <summary>
	/// Only cheerleaders with KI below 103, the first three, stay visible. They line up along the
	/// home team's side of the court, +x for a home match, stepping inward and down the sideline.
	/// </summary>
	private void setChearleadersForGame()
	{
		var j = 0;
		var k = 0;
		var pomada = pp.homeMatch ? 1 : -1;	// left or right side of field
		
		foreach(Stick stick in chearleader)
		{
			if(stick.KI >= 103)
			{
				stick.gameObject.SetActive(false);
			}
			else
			{
				stick.pos3d = stick.runTo = new Vector3((BLOCKX * 9.5f + j++ * BLOCKX * 0.4f + UnityEngine.Random.value * BLOCKX * 0.1f) * pomada,
					0,
					0.9f * HALFZ - k++ * BLOCKZ * 0.65f + UnityEngine.Random.value * BLOCKZ * 0.1f);
			}
		}
	}
	#endregion
	
	private bool userQuit;
	
	#region TUTOR
	/// <summary>
	/// One flag per tutorial screen, so each screen is shown once per match.
	/// </summary>
	private bool[] tutorShown = new bool[9];
	
	private int easyShown;
	private int autorunShown;
	
	/// <summary>
	/// Shows one tutorial screen per frame at most, in order. Welcome, rewards (only on the first
	/// tutorial start, otherwise skipped by moving timer), then kickoff info, then possession tips
	/// for each team.
	/// </summary>
	private void ShowTutor()
	{
		if(IsPause())
			return;
		
		if(timer > 0.5f && !tutorShown[0])
		{
			tutorShown[0] = true;
			hud.ShowTutor(Hud.TutorInfo.welcome);
		}
		else if(timer > BASKETY && tutorShown[0] && !tutorShown[2])
		{
			tutorShown[2] = true;
			
			if(GameEngineSingleton<RewardManager>.Instance.RewardCount(RewardConditionType.TutorialStarted) <= 1)
			{
				hud.ShowTutor(Hud.TutorInfo.rewards);
			}
			else
			{
				timer = BALLBESTSHOT_Y + 0.3f;	//skip
			}
		}
		else if(timer > BALLBESTSHOT_Y + 0.3f && tutorShown[0] && !tutorShown[3])
		{
			tutorShown[3] = true;
			
			hud.ShowTutor(Hud.TutorInfo.info1);
			
			timer = 0;
		}
		else if(timer > 0.7f && start>0 && kickoff == 0 && hasBall != -1 && !tutorShown[4])
		{
			tutorShown[4] = true;
			
			hud.ShowTutor(Hud.TutorInfo.info2);
		}
		else if(timer > 0.5f && hasBall != -1 && stick[hasBall].team == Team.Team1 && tutorShown[4] && !tutorShown[5])
		{
			tutorShown[5] = true;
			
			hud.ShowTutor(Hud.TutorInfo.info3);
		}
		else if(timer > 0.5f && hasBall != -1 && stick[hasBall].team == Team.Team2 && tutorShown[4] && !tutorShown[6])
		{
			tutorShown[6] = true;
			
			hud.ShowTutor(Hud.TutorInfo.info4);
		}
	}
	
	private void ShowEasyGameInfo()
	{
		if(timer > 0.5f && easyShown == 0)
		{
			easyShown++;

			hud.ShowTutor(Hud.TutorInfo.easyGame);
		}
	}
	
	private void ShowAutorunInfo()
	{
		if(timer > 0.5f && autorunShown == 0)
		{
			autorunShown++;

			hud.ShowTutor(Hud.TutorInfo.autorun);
		}
	}
	#endregion
	
	#region Game utility functions
	public static float deltaTimeFactor
	{
		get
		{
			// Frame time measured in 60 fps frames: 1 at 60 fps, 2 at 30 fps. Per-frame amounts
			// tuned for 60 fps are multiplied by it.
			return Game.deltaTime * 60;	//Time per Second
		}
	}
	public static float deltaTime
	{
		get
		{
			return Time.deltaTime;
		}
	}
	
	public float distToRunTo(Stick stick)
	{
		return distance(stick.pos3d.x, stick.pos3d.z, stick.runTo.x, stick.runTo.z);
	}
	
	/// <summary>
	/// -1 gives distance 0, so a missing holder never blocks the wait checks.
	/// </summary>
	private float distToRunTo(int who)
	{
		if(who == -1)
			return 0;
		return distToRunTo(stick[who]);	
	}
	
	public float dist2Sticks(Stick who, Stick check)
	{
		return distance(who.pos3d.x, who.pos3d.z, check.pos3d.x, check.pos3d.z);
	}
	
	private float dist2Sticks(int who, int check)
	{
		return dist2Sticks(stick[who], stick[check]);
	}
	
	public float distToBall(int who)
	{
		return distToBall(stick[who]);
	}
	
	public float distToBall(Stick who)
	{
		return distance(who.pos3d.x, who.pos3d.z, ball.x, ball.z);
	}
	
	public float distToPos(Stick who, Vector3 pos)
	{
		return distance(who.pos3d.x, who.pos3d.z, pos.x, pos.z);
	}
	
	/// <summary>
	/// Shot distance to the basket the stick attacks. Past the rim in x only the z offset counts;
	/// otherwise it is the distance to a point 0.333 in front of the basket. The result is divided
	/// by a factor of 0.98–1.01 from the ratio of side and forward offsets. Straight on, the ratio
	/// is 0 and the factor 1.01; at 45 degrees it is 0.98, making the distance slightly larger.
	/// </summary>
	public float distToBasket(int who)
	{
		float fromx = stick[who].pos3d.x;
		float fromz = stick[who].pos3d.z;
		
		float d;
		if((stick[who].team == Team.Team1 && fromx > BASKETX - BASKETRING_R) || (stick[who].team == Team.Team2 && fromx < -BASKETX + BASKETRING_R))
			d = Math.Abs(fromz);
		else
			d = distance(fromx, fromz, stick[who].team != Team.Team1 ? -BASKETX + 0.333f : BASKETX - 0.333f, 0);
		
		float w = Math.Abs(fromz);
		float k = BASKETX - Math.Abs(fromx);
		float tmp = w >= k ? k / w : w / k;
		tmp = 1.01f - Math.Abs(tmp) / 10.0f;
		tmp = Mathf.Clamp(tmp, 0.98f, 1.01f);
		
		return d / tmp;
	}
	
	
	
	/// <summary>
	/// Precomputes Euclidean lengths for all axis gaps from 0 to 27.9 in 0.1 steps.
	/// </summary>
	private void InitDistanceTable()
	{
		distanceTable = new float[distanceTableSize, distanceTableSize];
		for(int x = 0;x < distanceTableSize;x++)
			for(int y = 0;y < distanceTableSize;y++)
				distanceTable[x, y] = new Vector2(x * 0.1f, y * 0.1f).magnitude;
	}
	
	/// <summary>
	/// Table-based distance: each axis gap is truncated to 0.1 and capped at 27.9. For example,
	/// gaps 3.27 and 4.05 use cells 32 and 40 and give 5.12, against an exact 5.21. When the x gap
	/// saturates, z is forced to saturate too, giving about 39.5.
	/// </summary>
	public float distance(float x1, float z1, float x2, float z2)
	{
		int lenmax = distanceTableSize - 1;
		int l1 = Mathf.Min((int)(Mathf.Abs(x1 - x2) * 10.0f),lenmax);
		int l2 = Mathf.Min((int)(Mathf.Abs(z1 - z2) * 10.0f),lenmax);
		if(l1 == lenmax)
			l2 = lenmax;
		return distanceTable[l1, l2];
	}
	
	public float rnd(float min, float max)
	{
		// The float version can return max; the int version never returns max.
		return UnityEngine.Random.Range(min, max);
	}
	
	public int rnd(int min, int max)
	{
		return UnityEngine.Random.Range(min, max);
	}
	
	public float CCRANDOM_0_1()
	{
		return UnityEngine.Random.Range(0f, 1f);
	}
	
	public float CCRANDOM_MINUS1_1()
	{
		return UnityEngine.Random.Range(-1f, 1f);
	}
	
	private float CC_DEGREES_TO_RADIANS(float deg)
	{
		return deg * 0.017453292f;
	}
	
	private static string logText = ("");
	
	/// <summary>
	/// Appends a line to a static log and drops the oldest line once more than 20 lines are held.
	/// </summary>
	public static void Log(string txt)
	{
		logText = logText + txt + "\n";
		
		int cnt = 0;
		int pos = 0;
		while(pos != -1)
		{
			pos = logText.IndexOf('\n', pos + 1);
			if(pos != -1)
				cnt++;
		}
		
		if(cnt > 20)
			logText = logText.Substring(logText.IndexOf('\n') + 1);
	}
	#endregion
	
	#region FX and image animation
	/// <summary>
	/// Shows the sprite at full alpha, waits, then fades it by 2 alpha per second and hides it once
	/// alpha falls below 0.05, about half a second of fading.
	/// </summary>
	private IEnumerator FadeOut(float waitTime, SpriteRenderer sprite)
	{
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
		sprite.enabled = true;
		
		yield return new WaitForSeconds(waitTime);

		while(sprite.color.a > 0.05f)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, Mathf.Clamp01(sprite.color.a - deltaTime * 2f));
			yield return null;
		}
		sprite.enabled = false;
	}

	private IEnumerator FadeOut (float waitTime, GameObject go, Material material)
	{
		material.color = new Color(material.color.r, material.color.g, material.color.b, 1);
		yield return new WaitForSeconds(waitTime);

		while(material.color.a > 0.05f)
		{
			material.color = new Color(material.color.r, material.color.g, material.color.b, Mathf.Clamp01(material.color.a - deltaTime * 2f));
			yield return null;
		}
		go.SetActive(false);
	}


	/// <summary>
	/// Starts a coroutine moving the image from -y to +y of its current local offset over time × 60
	/// frames, then hides it. For example, 0.5 s gives 30 frames of 2r/31 each, scaled by
	/// deltaTimeFactor.
	/// </summary>
	private void SwipeOverScreenBottomToTop(float time, Transform image)
	{
		StartCoroutine(SwipeOverScreenBottomToTopCoroutine(time, image));
	}
	
	private IEnumerator SwipeOverScreenBottomToTopCoroutine (float time, Transform image)
	{
		image.gameObject.SetActive(true);
		float range = Math.Abs(image.transform.localPosition.y);
		float steps = time * 60;
		float step = range * 2 / (steps + 1);
		image.transform.localPosition = new Vector3(0, -range, 0);
		for(var i = 0; i < steps; i++)
		{
			image.transform.localPosition += new Vector3(0, step * Game.deltaTimeFactor, 0);
			yield return null;
		}
		image.transform.localPosition = new Vector3(0, range, 0);
		image.gameObject.SetActive(false);
	}
	#endregion
	
	#region control section
	/// <summary>
	/// Gives the stick to the first controller slot whose team matches. It does nothing for -1, in
	/// demo, when the stick is already controlled, or when no human plays that team. The button
	/// press time is reset in every case when resetJoy is set.
	/// </summary>
	private void SetCtrl(int who, bool resetJoy = true)
	{
		if(resetJoy)
			joypad.buttonPressTime = 0.0f;
		
		if(who == -1 || pp.demo)
			return;
		
		if(CtrlUsed(who))
			return;
		
		//look for controller slot with same team
		var ctrl = -1;
		for(var i = 0; i < 4; i++)
		{
			if(pp.playersTeam[i] == stick[who].team)
			{
				ctrl = i;
				break;
			}
		}
		
		if(ctrl == -1)	//Team is not a player 
			return;
		
		SetCtrl(who, ctrl, resetJoy);
	}
	
	/// <summary>
	/// Assigns the stick to one controller slot and clears that slot's stored run target. A stick
	/// already driven by another slot is not taken over, but evalCtrl still restarts.
	/// </summary>
	private void SetCtrl(int who, int player, bool resetJoy = true)
	{
		if(resetJoy)
		{
			joyRunTo[player] = Vector2.zero;
			joypad.buttonPressTime = 0.0f;
		}
		if(who == -1 || pp.demo)
			return;
		
		evalCtrl = 0;
		if(CtrlUsed(who))
			return;
		
		hasCtrl[player] = who;
	}
	
	/// <summary>
	/// Works on a copy of the slot teams, clearing each slot once it is filled, so a stick gets at
	/// most one slot and a slot at most one stick. Earlier list entries win.
	/// </summary>
	private void SetCtrls(int[] list)
	{
		Team[] rest = new Team[pp.playersTeam.Length];
		pp.playersTeam.CopyTo(rest, 0);
		foreach(int who in list)
		{
			if(CtrlUsed(who))
				continue;
			for(int c = 0; c < rest.Length; c++)
			{
				if(stick[who].team == rest[c])
				{
					hasCtrl[c] = who;
					rest[c] = Team.NotSet;
					// A stick takes one slot.
					break;
				}
			}
		}
	}
	
	private bool CtrlUsed(int who)
	{
		for(var i = 0; i < 4; i++)
		{
			if(hasCtrl[i] == who)
				return true;
		}
		return false;
	}
	
	//for extended features like isHuman
	public bool HasCtrl(int check, bool setCurrentJoypad = true)
	{
		// Side effect: currentJoypad is set to 4 for uncontrolled sticks and to the owning slot
		// otherwise. Later joypad reads in the caller therefore use that controller.
		if(setCurrentJoypad)
			joypad.currentJoypad = 4;
		
		if(check == -1)
			return false;
		
		for(var ctrl = 0; ctrl < 4; ctrl++)
		{
			if(pp.playersTeam[ctrl] != Team.NotSet && hasCtrl[ctrl] == check)
			{
				if(setCurrentJoypad)
					joypad.currentJoypad = ctrl;
				return true;
			}
		}
		return false;
	}
	
	public bool HasPlayers(Team team)
	{
		//for extended features like isHuman
		for(var i=0 ; i<4 ; i++)
		{
			// True when any of the four controller slots is assigned to the team.
			if(pp.playersTeam[i] == team)
			{
				return true;
			}
		}
		return false;
	}
	
	public Stick HasBall()
	{
		if(hasBall == -1)
			return null;
		return stick[hasBall];
	}
	#endregion
	
	#region Calculation tools
	public static void Swap<T>(ref T lhs, ref T rhs)
	{
		T temp;
		temp = lhs;
		lhs = rhs;
		rhs = temp;
	}
	
	public static float angleDiff(Stick stick, float point1x, float point1y, float point2x, float point2y)
	{
		// Unsigned angle in degrees between the directions from the stick to two points in the x/z
		// plane.
		return Vector2.Angle(new Vector2(point1x - stick.pos3d.x, point1y - stick.pos3d.z),new Vector2(point2x - stick.pos3d.x, point2y - stick.pos3d.z) );
	}
	
	public static float angle(Stick stick, float x, float z)
	{
		const float HALF_PI = 1.570796326794896f;
		// Direction from the stick to (x, z) in degrees, with the sign flipped so angles grow
		// clockwise in x/z. The dunk check compares two such values against 45 degrees.
		return (-(180 / HALF_PI / 2)) * Mathf.Atan2(z - stick.pos3d.z, x - stick.pos3d.x);
	}
	#endregion
}
