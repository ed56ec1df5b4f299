/*
 * Runs one or more matches from the command line and prints what happens as text. Main parses the
 * arguments into a mode and an options map, resets the engine with the seed and loads the key
 * script. For each mode, SelectMode sets up the player profile and Play drives the frames. Within
 * each frame, Feed first applies the script events that are due, then the engine steps, then Play
 * reads the scene and prints whatever has changed. A single clock, Now, counts each frame as 1/60
 * s from start. The statics (options, game, start, script, watched) are shared by all these steps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The example host: sets the player profile from the arguments, builds the Game scene, runs
/// frames until the match is over (its statistics shown) or the time limit, feeds the key script
/// into the input at its times, and prints what the screen shows as text: the HUD every few
/// seconds of game time and at each score, every menu and dialog that opens with its labels,
/// reward bubbles, pauses, jump balls and throw-ins, the ambience, crowd and shoe sounds, the
/// replay, and the log. With next=, further matches follow after leaving each one.
/// </summary>
public static class Program
{
	/// <summary>
	/// Printed by Main for help or h, which then returns 0.
	/// </summary>
	const string Usage =
@"usage: dotnet run --project example -- [MODE] [OPTION...]
  MODE         a game mode's name (or a part of it), e.g. QuickGame, Tutorial, Graveyard, Season;
               none: the game's own test path (a quick match, level 2, player 1 on team 1)
  demo         both teams play by themselves (no human players)
  autorun      the player's sticks run by themselves; touches pass and shoot
  level=N      difficulty 0..3 (default 1)        time=N     match length 0..4 (default 0)
  players=N    human players 1..4 (default 1)     teams=T,.. their teams, 1 or 2 (default 1,2,1,2)
  away         an away match                      party=N    the party player (party modes)
  team1=N      the home team, an index into the profile's teams; team2=N the away team
               (a season mode: by default the season's first teams)
  seed=N       random seed (default 1)            keys=FILE  key script
  limit=S      end a match after S seconds (1200)  hud=S     HUD line every S game seconds (10)
  next=MODE,.. then leave the match (when it is over or at its limit) as the menus do
               (Game.RemoveDelegates) and play a match of each MODE in turn, same choices
  answer=S     press Submit on a dialog or menu that has been open for S seconds (default 3;
               answer=off leaves them to the key script)
Key script: one event a line, '<seconds> <event>', '#' starts a comment:
  <KeyCode> [down|up|<hold seconds>]   a key (default: held for 0.1 s), e.g. 'D 2' or 'Space'
  button <name> [down|up|<hold>]       an input button, e.g. Pause, Submit, Cancel, Fire1_P2
  axis <name> <value>                  an input axis, e.g. 'axis Horizontal_P2 -1'
  touch <x> <y> [began|moved|stationary|ended]   a touch in screen pixels (default: a tap)
  click <object name>                  clicks an on-screen button, e.g. ButtonPause
  controller <name>|none               connects a controller by its name, or takes it away
  <event> every <seconds>              the event again and again at that interval";

	/// <summary>
	/// One scheduled input. time is on the Now clock; words are the event without its time; every
	/// is the repeat interval, with 0 meaning it runs once.
	/// </summary>
	class KeyEvent
	{
		public double time;
		public string[] words;
		public double every;
	}

	/// <summary>
	/// Kept sorted by time by Add, so Feed only ever looks at the front.
	/// </summary>
	static List<KeyEvent> script = new List<KeyEvent>();
	/// <summary>
	/// Counts 60 frames per second. For example, with start 0 and frameCount 90, Now is 1.5.
	/// </summary>
	static double Now { get { return start + Time.frameCount / 60.0; } }

	public static int Main(string[] args)
	{
		string mode = null;
		options = new Dictionary<string, string>();
		// Leading dashes are dropped, so "--seed=3" and "seed=3" mean the same. Keys are
		// lowercased but values keep their case. An argument starting with "=" has eq 0 and counts
		// as a mode. Of several bare words, the last one wins.
		foreach(string arg in args)
		{
			string a = arg.TrimStart('-');
			int eq = a.IndexOf('=');
			if(eq > 0)
				options[a.Substring(0, eq).ToLowerInvariant()] = a.Substring(eq + 1);
			else if(a == "demo" || a == "autorun" || a == "away")
				options[a] = "1";
			else if(a == "help" || a == "h")
			{
				Console.WriteLine(Usage);
				return 0;
			}
			else
				mode = a;
		}

		// The first match resets with the seed; match i resets with seed + i.
		int seed = Int(options, "seed", 1);
		EngineHost.Reset(seed);
		Debug.onLog += line => Console.WriteLine(Stamp() + "log: " + line);
		if(options.ContainsKey("keys"))
			ReadScript(options["keys"]);

		// The first entry is null when no mode was given. SelectMode is then skipped and the
		// profile stays as the reset left it.
		var modes = new List<string> { mode };
		if(options.ContainsKey("next"))
			modes.AddRange(options["next"].Split(','));
		for(int i = 0; i < modes.Count; i++)
		{
			if(i > 0)
			{
				// Leaving the match as the game's menus do; the next scene load destroys the match's
				// objects, while the storage (a singleton kept across scene loads) stays as it is.
				Console.WriteLine(Stamp() + "leave the match");
				// Delegates are removed and storage is saved before start moves on, so the next
				// match's stamps and limit continue from the current Now.
				game.RemoveDelegates();
				GameEngineStorage.Instance.Save();
				start = Now;
				EngineHost.Reset(seed + i);
			}
			// An unknown mode returns exit code 1, after any earlier matches have already been
			// played.
			if(modes[i] != null && !SelectMode(modes[i]))
				return 1;
			Play();
		}
		return 0;
	}

	static Dictionary<string, string> options;
	static Game game;
	static double start;

	/// <summary>
	/// Sets the player profile as the menus would for a match of that mode.
	/// </summary>
	static bool SelectMode(string mode)
	{
		// An exact, case-insensitive name match wins. Otherwise the first name in list order that
		// contains the text is used, so "grave" matches the first mode whose name contains it.
		PlayerProfile pp = GameEngineSingleton<PlayerProfile>.Instance;
		GameModeDefinition definition = pp.gameModeDefinitions.Find(x => string.Equals(x.name, mode, StringComparison.OrdinalIgnoreCase))
			?? pp.gameModeDefinitions.Find(x => x.name.IndexOf(mode, StringComparison.OrdinalIgnoreCase) >= 0);
		if(definition == null)
		{
			Console.WriteLine("unknown game mode '" + mode + "'; the modes are: " + string.Join(", ", pp.gameModeDefinitions.ConvertAll(x => x.name)));
			return false;
		}
		pp.selectedGameModeDefinition = definition;
		pp.level = Int(options, "level", 1);
		pp.time = Int(options, "time", 0);
		pp.demo = options.ContainsKey("demo");
		pp.autoRun = options.ContainsKey("autorun");
		pp.homeMatch = !options.ContainsKey("away");
		// A demo always has zero human players, whatever players= says.
		pp.players = pp.demo ? 0 : Int(options, "players", 1);
		string[] teams = (options.ContainsKey("teams") ? options["teams"] : "1,2,1,2").Split(',');
		// Each slot below the player count takes its team from the list; every other slot is
		// NotSet. For example, players=3 with the default list gives 1, 2, 1, NotSet. A
		// non-numeric team makes int.Parse throw.
		for(int i = 0; i < pp.playersTeam.Length; i++)
			pp.playersTeam[i] = i < pp.players && i < teams.Length ? (Game.Team)int.Parse(teams[i]) : Game.Team.NotSet;
		// A season is played by its own teams: by default its first one against another.
		TeamDefinition[] seasonTeams = null;
		// With a group phase, the season's teams are the group-phase teams.
		if(definition.gameMode == GameMode.Season)
			seasonTeams = definition.seasonDefinition.groupPhase.hasGroupPhase ? definition.seasonDefinition.groupPhase.groupPhaseTeams : definition.seasonDefinition.teams;
		// The selected teams change only when team1 or team2 is given, or in a season. Otherwise
		// the profile keeps its own.
		if(options.ContainsKey("team1") || options.ContainsKey("team2") || seasonTeams != null)
		{
			pp.selectedTeam1 = options.ContainsKey("team1") ? pp.teamDefinitions[Int(options, "team1", 0)] : seasonTeams != null ? seasonTeams[0] : pp.teamDefinitions[0];
			// In a season, the default away team is the first season team that is not team1.
			// Out-of-range indices throw.
			pp.selectedTeam2 = options.ContainsKey("team2") ? pp.teamDefinitions[Int(options, "team2", 29)] : seasonTeams != null ? Array.Find(seasonTeams, x => x != pp.selectedTeam1) : pp.teamDefinitions[29];
		}
		if(options.ContainsKey("party"))
			pp.partyPlayer = pp.partyPlayers[Int(options, "party", 0)];
		return true;
	}

	/// <summary>
	/// Builds the Game scene and runs its frames until the match is over (its statistics shown) or
	/// the time limit.
	/// </summary>
	static void Play()
	{
		PlayerProfile pp = GameEngineSingleton<PlayerProfile>.Instance;
		game = GameScene.Build();
		Hud hud = game.hud;
		// Found by the name GameScene gives it.
		MenuManager menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
		Text[] score = { GameObject.Find("Score (1)").GetComponent<Text>(), GameObject.Find("Score (2)").GetComponent<Text>() };

		// An absolute time on the Now clock, so each match gets the full limit. The default of
		// 1200 s is 72000 frames.
		double limit = start + Int(options, "limit", 1200);
		float hudEvery = Int(options, "hud", 10);
		// -1 turns auto-answering off; any other value is the number of seconds a menu must stay
		// open before Submit is pressed.
		double answer = options.ContainsKey("answer") && options["answer"] == "off" ? -1 : Int(options, "answer", 3);
		// nextHud is compared with the engine's Time.time, while stamps use Now.
		float nextHud = 0;
		string lastScore = null;
		Menu shown = null;
		string shownName = null;
		double shownSince = 0;
		var bubbles = new HashSet<RewardBubble>();
		var replayHeard = new List<string>();
		var replayCounts = new Dictionary<AudioSource, int>();
		int overlays = 0;
		// Cleared for each match, so every watched state prints again at that match's start.
		watched.Clear();

		while(Now < limit)
		{
			// Taken before the frame, so when the replay menu opens, the ball's position from
			// before the replay moved it can be printed.
			string ballBefore = BallPosition();
			Feed();
			EngineHost.Frame();
			if(Time.frameCount == 1)
			{
				// The stadium is the Location, active or not, whose FieldObjects object is active.
				Location stadium = Array.Find(GameObject.Find("Locations").GetComponentsInChildren<Location>(true), x => x.FieldObjects.activeSelf);
				Console.WriteLine(Stamp() + "match: " + pp.selectedGameModeDefinition.name + ", " + pp.selectedTeam1.nameShort + " vs " + pp.selectedTeam2.nameShort
					+ ", level " + pp.level + ", time " + pp.time + ", players " + pp.players + (pp.demo ? ", demo" : "") + (pp.autoRun ? ", auto-run" : "")
					+ "; stadium " + stadium.no + ", camera " + game.mainCamera.name);
			}

			string scoreText = score[0].text + " : " + score[1].text;
			// A HUD line prints when the interval comes due or the score text changes. nextHud
			// grows by one interval per line, so if Time.time jumps ahead, the missed lines follow
			// on later frames. For example, with hud=10, lines print at 0, 10, 20 and so on.
			if(Time.time >= nextHud || scoreText != lastScore)
			{
				if(Time.time >= nextHud)
					nextHud += hudEvery;
				lastScore = scoreText;
				Console.WriteLine(Stamp() + "HUD " + hud.periodText.text + "  " + hud.timeText.text + "  shot " + hud.timeShotText.text
					+ "   " + pp.selectedTeam1.nameShort + " " + scoreText + " " + pp.selectedTeam2.nameShort
					+ (pp.demo ? "" : "   buttons " + hud.button1.sprite.name + " " + hud.button2.sprite.name)
					+ Controls(pp) + Party(pp, hud));
			}

			Watch("pause", Game.IsPause() ? "game paused" : "game running");
			// A null text prints nothing but still resets the watch, so the next jump ball prints
			// again.
			Watch("kickoff", game.kickoff >= 3 ? "jump ball: the referee tosses the ball up" : null);
			Watch("throwin", game.throwin == (int)Game.Out.Throwin1 ? "throw-in for team 1" : game.throwin == (int)Game.Out.Throwin2 ? "throw-in for team 2" : null);
			Watch("ambience", "sound: ambience " + (game.audioSourceAmbience.isPlaying ? game.audioSourceAmbience.clip.name + string.Format(CultureInfo.InvariantCulture, " (volume {0:0.###})", game.audioSourceAmbience.volume) : "off"));
			// overlays is an index into the played list that persists across frames, so each clip
			// is printed once.
			for(; overlays < game.audioSourceCrowdOverays.playedClips.Count; overlays++)
				Console.WriteLine(Stamp() + "sound: crowd overlay " + game.audioSourceCrowdOverays.playedClips[overlays].name);
			// Each clip name has its own key whose text never changes, so each shoe sound prints
			// only the first time it is heard in a match.
			foreach(AudioClip clip in game.audioSourceShoes.playedClips)
				Watch("shoes " + clip.name, "sound: shoes " + clip.name);

			Menu current = menuManager.CurrentMenu;
			// A closed dialog is destroyed, and a destroyed object equals null.
			if(!ReferenceEquals(current, shown))
			{
				if(current == null)
					Console.WriteLine(Stamp() + "closed " + shownName + (shown == hud.menuRecord ? "; ball back at " + BallPosition() : ""));
				else
					Console.WriteLine(Stamp() + Describe(current, hud) + (current == hud.menuRecord ? "\n    (the ball was at " + ballBefore + ")" : ""));
				shown = current;
				shownName = current == null ? null : current.name;
				shownSince = Now;
			}
			else if(current != null && answer >= 0 && Now - shownSince >= answer && current != hud.menuRecord && current.location != "MenuStats")
			{
				Console.WriteLine(Stamp() + "answer: Submit");
				Add(Now, "button", "Submit");
				shownSince = Now;
			}

			// Gathers new clips from every AudioSource on Recorder, counting per source, and
			// prints a summary once each second of Now.
			if(current == hud.menuRecord)
			{
				foreach(AudioSource source in GameObject.Find("Recorder").GetComponents<AudioSource>())
				{
					int heard;
					replayCounts.TryGetValue(source, out heard);
					for(; heard < source.playedClips.Count; heard++)
						replayHeard.Add(source.playedClips[heard].name);
					replayCounts[source] = heard;
				}
				if(Now - shownSince >= 1)
				{
					Console.WriteLine(Stamp() + "replay: " + hud.menuRecord.labelTime.text + ", ball at " + BallPosition() + (replayHeard.Count > 0 ? ", sounds " + string.Join(" ", replayHeard) : ""));
					replayHeard.Clear();
					shownSince = Now;
				}
			}

			// The set holds each bubble object, so each one is printed once.
			foreach(RewardBubble bubble in UnityEngine.Object.FindObjectsOfType<RewardBubble>())
			{
				if(bubbles.Add(bubble))
					Console.WriteLine(Stamp() + "reward bubble: " + bubble.rewardText.text + " / " + bubble.rewardCondition.text);
			}

			// The match counts as over only when endMatch has reached 3 and the pause menu is
			// showing the stats screen. Play returns there, ending this match.
			if(game.endMatch >= 3 && current == hud.menuPause && current.location == "MenuStats")
			{
				Console.WriteLine(Stamp() + "match over: " + (game.won == Game.Team.NotSet ? "no winner" : (game.won == Game.Team.Team1 ? pp.selectedTeam1.nameShort : pp.selectedTeam2.nameShort) + " won"));
				if(pp.selectedGameModeDefinition.gameMode == GameMode.Season)
				{
					SeasonDefinition season = pp.selectedGameModeDefinition.seasonDefinition;
					SeasonManager seasonManager = GameEngineSingleton<SeasonManager>.Instance;
					Console.WriteLine(Stamp() + "season " + season.name + (seasonManager.isSeasonFinished(season) ? ": finished, rank " + seasonManager.getSeasonLastFinishingRank(season) : ": not finished"));
				}
				return;
			}
		}
		Console.WriteLine(Stamp() + "time limit reached");
	}

	static Dictionary<string, string> watched = new Dictionary<string, string>();

	/// <summary>
	/// Prints the text when it differs from the last one under that key (null: nothing to print).
	/// </summary>
	static void Watch(string key, string text)
	{
		// The first call with null stores null and prints nothing.
		string last;
		if(watched.TryGetValue(key, out last) && last == text)
			return;
		watched[key] = text;
		if(text != null)
			Console.WriteLine(Stamp() + text);
	}

	static string BallPosition()
	{
		// Found by the name "Ball"; printed with two decimals and culture-invariant formatting.
		Vector3 p = GameObject.Find("Ball").transform.position;
		return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", p.x, p.y, p.z);
	}

	/// <summary>
	/// With more than one player: the stick each player controls, and where it is.
	/// </summary>
	static string Controls(PlayerProfile pp)
	{
		if(pp.players < 2)
			return "";
		string text = "   control";
		for(int c = 0; c < pp.players; c++)
		{
			// hasCtrl holds a KI value for each controller; the player's stick is the Stick with
			// that KI, or "-" if there is none.
			int who = game.hasCtrl[c];
			Stick stick = Array.Find(UnityEngine.Object.FindObjectsOfType<Stick>(), x => x.KI == who);
			text += " P" + (c + 1) + " " + (stick == null ? "-" : stick.name + string.Format(CultureInfo.InvariantCulture, " ({0:0.0}, {1:0.0})", stick.pos3d.x, stick.pos3d.z));
		}
		return text;
	}

	/// <summary>
	/// In party mode: the party player's slot on the HUD and its stored goals.
	/// </summary>
	static string Party(PlayerProfile pp, Hud hud)
	{
		if(!pp.selectedGameModeDefinition.partyMode)
			return "";
		PartyPlayer player = pp.partyPlayer;
		// The party player's index selects its HUD slot, 0..3.
		return "   party slot " + (player.index + 1) + ": " + hud.labelPartyPlayerName[player.index].text + " " + hud.labelPartyPlayerScore[player.index].text
			+ string.Format(" (goals round {0}:{1}, total {2}:{3})", player.goalsSelfRound, player.goalsOtherRound, player.goalsSelfTotal, player.goalsOtherTotal);
	}

	static string Stamp()
	{
		// Right-aligned in 7 characters with two decimals, for example "[  12.50] ".
		return string.Format(CultureInfo.InvariantCulture, "[{0,7:0.00}] ", Now);
	}

	/// <summary>
	/// The menu's name and its labels that are on screen.
	/// </summary>
	static string Describe(Menu menu, Hud hud)
	{
		string text = (menu is Dialog ? "dialog " : "menu ") + menu.name + (menu.location != null ? " (" + menu.location + ")" : "");
		// Empty labels are skipped. A label whose parent holds a Button is a button caption and
		// prints in brackets; any other label prints its name and text, with continuation lines
		// indented.
		foreach(Text label in menu.GetComponentsInChildren<Text>())
		{
			if(label.text.Length == 0)
				continue;
			if(label.transform.parent.GetComponent<Button>() != null)
				text += "\n    [" + label.text + "]";
			else
				text += "\n    " + label.name + ": " + label.text.Replace("\n", "\n      ");
		}
		if(menu is DialogTutor && hud.imageTutorController.gameObject.activeInHierarchy)
			text += "\n    picture: " + hud.imageTutorController.sprite.name;
		return text;
	}

	static int Int(Dictionary<string, string> options, string name, int value)
	{
		// A value that is not an integer makes int.Parse throw.
		return options.ContainsKey(name) ? int.Parse(options[name], CultureInfo.InvariantCulture) : value;
	}

	static void ReadScript(string path)
	{
		// Everything after '#' is dropped and words are split on whitespace. "every" is recognized
		// only as the second-to-last word with more than three words. For example, "5 Space every
		// 2" becomes Space at 5, repeating every 2 seconds.
		foreach(string raw in File.ReadAllLines(path))
		{
			string line = raw.Split('#')[0].Trim();
			if(line.Length == 0)
				continue;
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			double every = 0;
			if(words.Length > 3 && words[words.Length - 2] == "every")
			{
				every = double.Parse(words[words.Length - 1], CultureInfo.InvariantCulture);
				words = words[..^2];
			}
			Add(double.Parse(words[0], CultureInfo.InvariantCulture), words[1..]).every = every;
		}
	}

	/// <summary>
	/// Inserts before the first event with a later time, so events with equal times keep the order
	/// they were added. For example, adding 2 to times 1, 2, 2, 3 places it at index 3.
	/// </summary>
	static KeyEvent Add(double time, params string[] words)
	{
		int i = script.FindIndex(e => e.time > time);
		KeyEvent added = new KeyEvent { time = time, words = words };
		script.Insert(i < 0 ? script.Count : i, added);
		return added;
	}

	/// <summary>
	/// Applies the events that are due before the next frame.
	/// </summary>
	static void Feed()
	{
		// The 1e-6 margin absorbs rounding in sums of 1/60. Events added at Now during this loop,
		// such as the auto-Submit or a key press given in the script as "up 0", run in this same
		// pass.
		while(script.Count > 0 && script[0].time <= Now + 1e-6)
		{
			string[] w = script[0].words;
			// A repeat is re-queued from its scheduled time, not from Now, so the intervals do not
			// drift.
			if(script[0].every > 0)
				Add(script[0].time + script[0].every, w).every = script[0].every;
			script.RemoveAt(0);
			Console.WriteLine(Stamp() + "input: " + string.Join(" ", w));
			switch(w[0].ToLowerInvariant())
			{
				case "button":
					Press(w, 2, down => Input.SetButton(w[1], down));
					break;
				case "axis":
					Input.SetAxis(w[1], float.Parse(w[2], CultureInfo.InvariantCulture));
					break;
				case "touch":
					if(w[1] == "none")
					{
						Input.SetTouches();
						break;
					}
					Vector2 position = new Vector2(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture));
					if(w.Length > 3)
						Input.SetTouches(new Touch(0, position, (TouchPhase)Enum.Parse(typeof(TouchPhase), w[3], true)));
					else
					{
						// A tap begins now, ends on the next frame and is cleared on the frame
						// after that.
						Input.SetTouches(new Touch(0, position, TouchPhase.Began));
						Add(Now + 1 / 60.0, "touch", w[1], w[2], "ended");
						Add(Now + 2 / 60.0, "touch", "none");
					}
					break;
				case "click":
					Click(w[1]);
					break;
				case "controller":
					// Everything after "controller" is joined into one name; "none" sets an empty
					// name.
					Input.SetJoystickNames(w[1] == "none" ? "" : string.Join(" ", w, 1, w.Length - 1));
					break;
				default:
					// Any other first word must be a KeyCode name, matched case-insensitively; an
					// unknown name throws.
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[0], true);
					Press(w, 1, down => Input.SetKey(key, down));
					break;
			}
		}
	}

	/// <summary>
	/// A key or button event: down, up, or down now and up after a hold (default 0.1 s).
	/// </summary>
	static void Press(string[] w, int at, Action<bool> set)
	{
		// at is the index of the down, up or hold word: 2 for "button Name", 1 for a key. For
		// example, "D 2" presses D now and queues "D up" at Now + 2.
		string how = w.Length > at ? w[at].ToLowerInvariant() : "0.1";
		if(how == "down" || how == "up")
		{
			set(how == "down");
			return;
		}
		set(true);
		// The release event repeats the first at words and ends in "up".
		string[] release = new string[at + 1];
		Array.Copy(w, release, at);
		release[at] = "up";
		Add(Now + double.Parse(how, CultureInfo.InvariantCulture), release);
	}

	/// <summary>
	/// Clicks the on-screen button of that object name: an active one, else one of the HUD's.
	/// </summary>
	static void Click(string name)
	{
		// FindObjectsOfType returns only active objects. The second search, under Canvas, includes
		// inactive buttons. onClick is invoked directly, without checking whether the button is
		// interactable.
		foreach(Button button in UnityEngine.Object.FindObjectsOfType<Button>())
		{
			if(button.name == name)
			{
				button.onClick.Invoke();
				return;
			}
		}
		foreach(Button button in GameObject.Find("Canvas").GetComponentsInChildren<Button>(true))
		{
			if(button.name == name)
			{
				button.onClick.Invoke();
				return;
			}
		}
		Console.WriteLine(Stamp() + "no button " + name);
	}
}
