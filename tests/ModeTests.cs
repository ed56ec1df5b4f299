/*
 * Plays each game mode on the Game scene and checks its in-game jobs: tutor dialogs, the graveyard
 * location, season results, party goals, two players, replay, break interstitials, controller
 * loss, reward bubbles and unhooking on leave. Tests set up Profile, storage or Input before
 * Start, because the match reads them while it is built. They then drive frames with Until,
 * EngineHost.Run and Press, and read Game, the HUD, the current menu, storage and the played
 * sounds. A few call private Game methods by reflection or set Game's fields directly to reach a
 * late moment of a match quickly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The in-game jobs of the game modes, each played on the example's Game scene.
/// </summary>
public class ModeTests : SceneTest
{
    Hud hud { get { return game.hud; } }

    /// <summary>
    /// Looks up the MenuManager on every read, so it always reflects the menu that is open now.
    /// </summary>
    Menu Current { get { return GameObject.Find("MenuManager").GetComponent<MenuManager>().CurrentMenu; } }

    /// <summary>
    /// A press of the input button for one frame.
    /// </summary>
    static void Press(string button)
    {
        Input.SetButton(button, true);
        EngineHost.Frame();
        Input.SetButton(button, false);
        // The released frame lets the game see the button go up before the next press.
        EngineHost.Frame();
    }

    static Stick Player(int ki)
    {
        // First throws when no stick has this KI.
        return UnityEngine.Object.FindObjectsOfType<Stick>().First(s => s.KI == ki);
    }

    [Theory]
    [InlineData("Tutorial", 1, false, false, "欢迎 奖励 跳投 跑跳 进攻 进攻")]
    [InlineData("Tutorial", 1, false, true, "欢迎 跳投 跑跳 进攻 进攻")]
    [InlineData("QuickGame", 0, false, false, "欢迎")]
    [InlineData("QuickGame", 0, true, false, "自动运行")]
    public void TutorDialogs_ComeInTheirOrderOnce_EachPausesUntilItsOk_ShowingTheController(string mode, int level, bool autoRun, bool tutorialPlayedBefore, string headers)
    {
        if (tutorialPlayedBefore)
        {
            // With the tutorial counted as started beforehand, the second header of the first
            // row's list is not shown.
            RewardManager.Instance.AccountForReward(RewardConditionType.TutorialStarted);
        }
        // The controller name decides which controller sprite the tutor dialog shows.
        Input.SetJoystickNames("Xbox One Controller");
        Profile.autoRun = autoRun;
        Start(mode, level);

        // The headers are expected one by one, in the order given.
        foreach (string header in headers.Split(' '))
        {
            Assert.True(Until(() => Current != null, 60));
            Dialog dialog = Assert.IsType<DialogTutor>(Current);
            Assert.Equal(header, dialog.labelHeader.text);
            if (header == "进攻")
            {
                // attack while the own team has the ball, defence while the other has it
                Assert.Equal(game.HasBall().team == Game.Team.Team1, dialog.labelTitle.text.Contains("shoot"));
            }
            Assert.True(Game.IsPause());
            Assert.True(hud.imageTutorController.gameObject.activeSelf);
            Assert.Same(hud.controllerSpriteXBOXONE, hud.imageTutorController.sprite);

            // Submit closes the dialog, which must also end the pause and hide the controller
            // image.
            Press("Submit");
            Assert.Null(Current);
            Assert.False(Game.IsPause());
            Assert.False(hud.imageTutorController.gameObject.activeSelf);
        }
        // No further dialog may appear within 15 seconds.
        Assert.False(Until(() => Current != null, 15));
    }

    [Fact]
    public void Graveyard_StadiumTwoAtLevelOne_NightAmbienceAfterTheIntro_SkeletonShoesAndOverlays_BlocksNeverFouls()
    {
        Start("Graveyard", level: 3);
        Location[] locations = GameObject.Find("Locations").GetComponentsInChildren<Location>(true);
        Location yard = locations.Single(l => l.no == 2);
        Assert.Same(yard.BasketLeft.GetComponent<Basket>(), game.basket1);
        Assert.Same(yard.BasketRight.GetComponent<Basket>(), game.basket2);
        Assert.Same(yard.camera, game.mainCamera);
        // Location 2's field objects are the only active ones.
        Assert.Equal(new[] { false, true }, locations.OrderBy(l => l.no).Select(l => l.FieldObjects.activeSelf));
        // Level 3 was requested, but the mode leaves Profile.level at 1.
        Assert.Equal(1, Profile.level);
        Assert.False(game.audioSourceAmbience.isPlaying);

        Assert.True(Until(() => game.intro == 0, 40));
        Assert.True(game.audioSourceAmbience.isPlaying);
        Assert.Same(game.audioClipNightAmbience, game.audioSourceAmbience.clip);
        Assert.Equal(0.425f, game.audioSourceAmbience.volume);

        Assert.True(Until(() => game.audioSourceCrowdOverays.playedClips.Count > 0 && game.audioSourceShoes.playedClips.Count > 2, 120));
        // xunit's Subset puts the superset first, so every clip played must come from the
        // graveyard lists.
        Assert.Subset(new HashSet<AudioClip>(game.audioClipsGraveyardOverlays), new HashSet<AudioClip>(game.audioSourceCrowdOverays.playedClips));
        Assert.Subset(new HashSet<AudioClip>(game.audioClipsShoesSkeleton), new HashSet<AudioClip>(game.audioSourceShoes.playedClips));

        // A jumping defender meets the ball of a shooter near the basket, over and over.
        var jumpCatch = typeof(Game).GetMethod("JumpCatch", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        Stick shooter = Player(3), blocker = Player(8);
        Ball ball = GameObject.Find("Ball").GetComponent<Ball>();
        int blocks = game.stat_block[2];
        for (int i = 0; i < 60; i++)
        {
            // Each pass rebuilds the same moment: nobody holds the ball, stick 3 last held it and
            // is shooting 1 from the basket, stick 8 stands 0.2 closer, and the ball sits at the
            // blocker's right-hand height.
            game.hasBall = -1;
            game.hadBall = 3;
            shooter.shot = 1;
            shooter.pos3d = new Vector3(Game.BASKETX - 1, 0, 0);
            blocker.pos3d = new Vector3(Game.BASKETX - 0.8f, 0, 0);
            ball.reset(blocker.pos3d.x, blocker.animatedCharacter.transformRightHand.position.y, 0);
            jumpCatch.Invoke(game, new object[] { 8 });
            Assert.Equal(0, game.foul);
        }
        // Each of the 60 calls must count exactly one block for team 2.
        Assert.Equal(blocks + 60, game.stat_block[2]);
    }

    [Theory]
    [InlineData("Season", true)]
    [InlineData("Championship", false)]
    public void SeasonMatch_GoesToSimuRound_FinishingThirdOpensTheSeasonDoneMenu_InAGroupPhaseOnlyWhenQualified(string mode, bool menu)
    {
        SeasonDefinition season = Profile.gameModeDefinitions.Find(m => m.name == mode).seasonDefinition;
        TeamDefinition[] teams = season.groupPhase.hasGroupPhase ? season.groupPhase.groupPhaseTeams : season.teams;
        // With a group phase, the group size is teamsPerGroup; without one, it is every team of
        // the season.
        int groupSize = season.groupPhase.hasGroupPhase ? season.groupPhase.teamsPerGroup : teams.Length;
        // Before the last round: the player's team (0) is behind teams 1 and 2, ahead of the rest.
        GameEnginePropertyList plist = GameEngineStorage.Instance.plist;
        string key = "Seasons/" + season.name + "/";
        // The stored values are a round of groupSize - 2, 9 wins each for teams 1 and 2, and 500
        // points against for teams 3 and up, which places team 0 third.
        plist.setInt(key + "Round", groupSize - 2);
        plist.setInt(key + "Team1/Won", 9);
        plist.setInt(key + "Team2/Won", 9);
        for (int t = 3; t < groupSize; t++)
        {
            plist.setInt(key + "Team" + t + "/PointsAgainst", 500);
        }
        Profile.selectedTeam1 = teams[0];
        Profile.selectedTeam2 = teams[1];
        Start(mode, demo: true);
        // the match's last moment, the player's team ahead
        game.period = 4;
        game.time = 1;
        game.stat_score[1] = 2;

        Assert.True(Until(() => Current == hud.menuPause, 60));  // the break's interstitial
        Press("Submit");
        Assert.True(Until(() => Current != null, 10));

        SeasonManager sm = SeasonManager.Instance;
        Assert.True(sm.isSeasonFinished(season));
        Assert.Equal(3, sm.getSeasonLastFinishingRank(season));
        Assert.Equal(1, plist.getInt(key + "Team0/Won", 0));
        // The win and the 2 points are stored for team 0.
        Assert.Equal(2, plist.getInt(key + "Team0/PointsFor", 0));
        // Only the mode with true in its data row opens the season-done menu.
        Assert.Equal(menu, Current == hud.menuSeasonDone);
        if (menu)
        {
            Assert.Equal(teams[0].nameShort + " finished the season on rank 3.", hud.menuSeasonDone.labelText.text);
            Press("Submit");
        }
        Assert.Same(hud.menuPause, Current);
        // Both modes end on the stats page.
        Assert.Equal("MenuStats", Current.location);
    }

    [Fact]
    public void Party_GoalsAddUpPerRoundAndInTotal_AndAreSaved_TheSlotShowsNameAndRankingAfterAGoal()
    {
        PlayerProfile pp = Profile;
        pp.partyPlayer = pp.partyPlayers[1];
        // Two other party players have 50 goals this round, ahead of the player in slot 1.
        pp.partyPlayers[0].goalsSelfRound = 50;
        pp.partyPlayers[3].goalsSelfRound = 50;
        pp.partyPlayer.goalsSelfTotal = 10;
        pp.partyPlayer.goalsOtherTotal = 20;
        Start("Party", demo: true);
        // Only the slot of the party player who is playing is shown.
        Assert.Equal(new[] { false, true, false, false }, hud.partyPlayer.Select(p => p.gameObject.activeSelf));
        Assert.Equal("Player 2", hud.labelPartyPlayerName[1].text);
        Assert.Equal("", hud.labelPartyPlayerScore[1].text);

        Assert.True(Until(() => game.stat_score[1] > 0 && game.stat_score[2] > 0, 200));
        // After a goal, slot 1 shows a ranking of "3rd", behind the two players with 50.
        Assert.Equal("3rd", hud.labelPartyPlayerScore[1].text);
        int self = game.stat_score[1], other = game.stat_score[2];

        // The match's hooks are removed before Restart, so the old match cannot react afterwards.
        game.RemoveDelegates();
        Restart();
        PartyPlayer player = PlayerProfile.Instance.partyPlayers[1];
        // The round goals equal the match score, and the totals add it to the earlier 10 and 20.
        Assert.Equal(new[] { self, 10 + self, other, 20 + other }, new[] { player.goalsSelfRound, player.goalsSelfTotal, player.goalsOtherRound, player.goalsOtherTotal });
    }

    [Theory]
    [InlineData(0, 1f)]
    [InlineData(1, 2f)]
    public void TwoPlayers_EachControlsAStickOfItsTeam_APressOfTheScorerResumesAfterOneSecond(int pressingPlayer, float resumesAfter)
    {
        Start("QuickGame", players: 2);
        Assert.True(Until(() => game.kickoff >= 3, 40));  // the referee tosses the ball up
        // Slot 0 holds stick 3 and slot 1 holds stick 8.
        Assert.Equal(new[] { 3, 8 }, game.hasCtrl.Take(2));
        EngineHost.Run(0.4f);
        Input.SetButton("Fire1_P2", true);
        EngineHost.Run(2 / 60f);
        // Two frames after player 2 presses, only stick 8 has jumped; stick 3 follows after the
        // comma.
        Assert.Equal(new[] { 0, 1 }, new[] { Player(3).kickoffJump, Player(8).kickoffJump });
        Input.SetKey(KeyCode.Comma, true);
        EngineHost.Run(2 / 60f);
        Assert.Equal(1, Player(3).kickoffJump);
        Input.SetButton("Fire1_P2", false);
        Input.SetKey(KeyCode.Comma, false);
        Assert.True(Until(() => game.kickoff == 0, 5));

        // the ball drops through the ring that team 1 attacks
        GameObject.Find("Ball").GetComponent<Ball>().reset(Game.BASKETX, Game.BASKETY + 1, 0);
        Assert.True(Until(() => game.goal == 1, 2));
        // As the data rows show, a press by player 0 resumes play after 1 second, while a press by
        // player 1 waits 2 seconds.
        if (pressingPlayer == 0)
            Input.SetKey(KeyCode.Comma, true);
        else
            Input.SetButton("Fire1_P2", true);
        float goalTime = Time.time;
        Assert.True(Until(() => game.throwin != 0, 3));
        Assert.InRange(Time.time - goalTime, resumesAfter, resumesAfter + 0.05f);
        // After team 1's goal, team 2 throws in.
        Assert.Equal((int)Game.Out.Throwin2, game.throwin);
    }

    [Fact]
    public void Replay_PausesAndPlaysTheRecordingAtItsPaceWithItsSounds_ClickingAgainPutsAllBackAndResumes()
    {
        Start(null);  // a quick match, which records
        EngineHost.Run(8);
        // The ten-plus sticks and the ball are captured so their places can be compared after the
        // replay.
        Transform[] moved = UnityEngine.Object.FindObjectsOfType<Stick>().Select(s => s.transform).Append(GameObject.Find("Ball").transform).ToArray();
        Vector3[] places = moved.Select(t => t.position).ToArray();
        float clock = game.time;
        string[] sounds = AudioSource.clipsPlayedAtPoint.Select(c => c.name).OrderBy(n => n).ToArray();
        // After eight seconds, the recording size must fall between 400 and 421.
        Assert.InRange(Game.recorder.RecordSize(), 400, 421);  // from a second after the kickoff

        Assert.True(hud.buttonRecord.gameObject.activeInHierarchy);
        hud.buttonRecord.onClick.Invoke();
        Assert.Same(hud.menuRecord, Current);
        Assert.True(Game.IsPause());
        EngineHost.Run(1);
        // One second of playback advances the position by about 60.
        Assert.InRange(Game.recorder.PlaybackPosition(), 59, 61);
        Assert.False(moved.Select(t => t.position).SequenceEqual(places));
        EngineHost.Run(7);
        // The replay must play the same multiset of sounds as the match, compared as sorted names.
        Assert.Equal(sounds, Game.recorder.gameObject.GetComponents<AudioSource>().SelectMany(a => a.playedClips).Select(c => c.name).OrderBy(n => n));
        // The match clock is untouched by the replay.
        Assert.Equal(clock, game.time);

        hud.OnRecordClicked();
        Assert.Null(Current);
        // A second click returns every captured object to its place from before the replay.
        Assert.Equal(places, moved.Select(t => t.position));
        Assert.False(Game.IsPause());
        Assert.True(Until(() => game.time < clock, 1));
    }

    [Fact]
    public void BreakInterstitials_OpenThePause_TheFifthCloseOffersPro_ItsYesAsksBillingWhichAnswersUnpaid()
    {
        // A preset of 4 makes the first close of the break the fifth.
        GameEngineStorage.Instance.plist.setInt(Defs.kNoAdsShowCalls, 4);
        Start(null);
        game.time = 1;  // the first period's last moment
        Assert.True(Until(() => Current != null, 30));
        // The menu appears while end is 31.
        Assert.Equal(31, game.end);  // on the 29th frame of the break
        Assert.True(Game.IsPause());
        Dialog pro = Assert.IsType<Dialog>(Current);  // over the pause menu: the fifth close
        Assert.Equal(5, GameEngineStorage.Instance.plist.getInt(Defs.kNoAdsShowCalls, 0));
        Assert.Equal(new[] { "不", "是的" }, new[] { pro.labelButtonLeft.text, pro.labelButtonRight.text });

        int unlocked = RewardManager.Instance.rewardItems.Count(i => i.unlocked);
        // Submit answers yes.
        Press("Submit");  // yes
        Assert.Contains(Debug.logMessages, m => m.Contains("product 0 not purchased"));
        // An unpaid answer unlocks nothing.
        Assert.Equal(unlocked, RewardManager.Instance.rewardItems.Count(i => i.unlocked));
        Assert.Same(hud.menuPause, Current);
        // Closes the pause menu left under the dialog.
        Press("Submit");

        // Comma is held until the second period begins.
        Input.SetKey(KeyCode.Comma, true);  // on to the second period
        Assert.True(Until(() => game.period == 2, 5));
        Input.SetKey(KeyCode.Comma, false);
        game.time = 1;
        Assert.True(Until(() => Current != null, 30));
        Assert.Same(hud.menuPause, Current);
        Assert.Equal(7, GameEngineStorage.Instance.plist.getInt(Defs.kNoAdsShowCalls, 0));  // half time: one more
    }

    [Fact]
    public void ControllerGoingAway_OpensTheDisconnectedDialog()
    {
        Input.SetJoystickNames("Pad");
        Start(null);
        EngineHost.Run(1);
        Assert.Null(Current);

        // An empty name list means the controller is gone; one frame later, the dialog is open.
        Input.SetJoystickNames("");
        EngineHost.Frame();
        Dialog dialog = Assert.IsType<DialogTutor>(Current);
        Assert.Equal("CONTROLLER DISCONNECTED", dialog.labelHeader.text);
        Assert.True(Game.IsPause());
        Press("Submit");
        Assert.False(Game.IsPause());
    }

    [Fact]
    public void RewardUnlockedInTheMatch_ShowsItsBubble_AnUnlockedDunkGoesToEveryPlayer()
    {
        // 99 points are stored, so the next point is the hundredth.
        GameEngineStorage.Instance.plist.setInt("Points", 99);
        Start(null);  // a quick match: starting it unlocks the Spin Dunk
        Stick[] players = UnityEngine.Object.FindObjectsOfType<Stick>().Where(s => s.KI < 10).ToArray();
        Assert.Equal(10, players.Length);
        // Every player holds exactly the one unlocked dunk.
        Assert.All(players, p => Assert.Equal(new[] { Item("DunkSpin") }, p.rewardedDunks));

        RewardManager.Instance.AccountForReward(RewardConditionType.Points);  // the 100th point: a ball
        Assert.Equal(new[] { "Spin Dunk", "Street Ball" }, hud.canvas.GetComponentsInChildren<RewardBubble>().Select(b => b.rewardText.text));
        // The ball reward adds no dunk to anyone.
        Assert.All(players, p => Assert.Single(p.rewardedDunks));
    }

    [Fact]
    public void LeavingTheMatch_UnhooksAdsInputAndRewards_TheNextMatchUsesTheSelectionAgain()
    {
        Input.SetJoystickNames("Pad");
        Start(null);  // nothing selected: the game's own test path, a quick match
        Assert.True(game.isFastGame);

        // After unhooking, an ad close, a disconnect and a reward unlock must open no menu and
        // count no close.
        game.RemoveDelegates();
        GameEngineAds.Instance.ShowInterstitial("Period1");
        Input.SetJoystickNames("");
        RewardManager.Instance.RewardUnlocked(Item("BallStar"));
        EngineHost.Run(1);
        Assert.Null(Current);
        Assert.Equal(0, GameEngineStorage.Instance.plist.getInt(Defs.kNoAdsShowCalls, 0));  // no close counted
        Assert.Single(UnityEngine.Object.FindObjectsOfType<RewardBubble>());

        // After Restart, a new Start uses the selected mode again instead of the quick match.
        Restart();
        Start("Graveyard");
        Assert.True(game.isGraveyard);
    }
}
