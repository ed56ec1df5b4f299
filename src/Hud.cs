/*
 * Drives the in-game HUD and the menus shown over it. Start caches the Game and MenuManager
 * objects, paints team colors, binds the two score labels and shows only the party player's slot
 * in party mode. Update then refreshes the record button, party ranking, score, clock, shot clock,
 * period and action-button sprites each frame, and blocks joypad input while any menu is open.
 * Pause, record, season-done and stats menus go through MenuManager with guards so one does not
 * replace another. Tutor dialogs go through ShowTutor, which shows each topic once; a coroutine
 * builds the dialog and pauses the game until OnOK starts the coroutine that unpauses it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Hud : MonoBehaviour {
    public enum TutorInfo {
        welcome = 0,
        autorun,
        rewards,
        info1,
        info2,
        info3,
        info4,
        easyGame,
        end,
    }

    public Canvas canvas;
    public Menu menuPause;
    public MenuRecord menuRecord;
    public MenuSeasonDone menuSeasonDone;
    public DialogTutor prefabTutorDialog;
    public Dialog prefabDialog;
    private MenuManager menuManager;
    public Image teamColor1;
    public Image teamColor2;

    // Logo
    public Text warningText;
    public Image button1;
    public Image button2;
    public Sprite buttonDefend;
    public Sprite buttonPass;
    public Sprite buttonShoot;
    public Sprite buttonSlide;

    public Sprite controllerSpritePS;
    public Sprite controllerSpriteXBOX;
    public Sprite controllerSpriteXBOXONE;
    public Sprite controllerSpriteSHIELD;
    public Sprite controllerSpriteGEN;
    public Image imageTutorController;

    public Transform[] partyPlayer = new Transform[4];
    public Text[] labelPartyPlayerName;
    public Text[] labelPartyPlayerScore;

    // Score
    public Button buttonRecord;
    public Button buttonPause;
    public Text periodText;
    public Text timeText;
    public Text timeShotText;
    public Transform swipeImage;

    public float cameraFOVMin = 9.0f;
    public float cameraFOVMax = 15.0f;
    public float cameraFOVStep = 2;

    public RewardBubble rewardBubblePrefab;

    // Private values
    string[] periods = { "1st", "2nd", "3rd", "4th", "OT" };
    Game game;
    private Text[] score;
    private GameObject seperator;

    /// <summary>
    /// One flag per tutor topic, set once that topic has been shown; it stays null until the first
    /// ShowTutor call.
    /// </summary>
    private bool[] shownInfo;

    /// <summary>
    /// Set by ShowTutorDialog and read by the dialog coroutines only after their delays, so they
    /// hold the values of the most recent call.
    /// </summary>
    private bool _pause = false;
    private string _title = string.Empty;
    private string _info = string.Empty;

    void Start() {
        game = GameObject.Find("Game").GetComponent<Game>();
        menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();

        // Set shortname

        string nameShortTeam1 = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.nameShort.Replace(' ', '\n').Replace('_', ' ');
        string nameShortTeam2 = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.nameShort.Replace(' ', '\n').Replace('_', ' ');

        // Set team colors
        Color color = Color.white;
        // home team
        color = GameEngineSingleton<PlayerProfile>.Instance.GetTeamColor(0);
        teamColor1.color = color;
        // away
        color = GameEngineSingleton<PlayerProfile>.Instance.GetTeamColor(1);
        teamColor2.color = color;

        // score[0] and score[1] are looked up by the scene object names "Score (1)" and "Score
        // (2)" and are written by Update from stat_score[1] and stat_score[2].
        score = new Text[2];
        for (int i = 1; i <= 2; i++) {
            score[i - 1] = GameObject.Find("Score (" + i.ToString() + ")").GetComponent<Text>();
        }

        game.joypad.UpdateControls();
        imageTutorController.gameObject.SetActive(false);
        // Every party slot is hidden first, so in party mode only the slot at partyPlayer.index
        // becomes visible, and outside party mode none does.
        foreach (Transform partyP in partyPlayer) {
            partyP.gameObject.SetActive(false);
        }
        warningText.gameObject.SetActive(false);
        if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.partyMode) {
            partyPlayer[(int)GameEngineSingleton<PlayerProfile>.Instance.partyPlayer.index].gameObject.SetActive(true);
            labelPartyPlayerName[GameEngineSingleton<PlayerProfile>.Instance.partyPlayer.index].text = GameEngineSingleton<PlayerProfile>.Instance.partyPlayer.playerName;
            labelPartyPlayerScore[GameEngineSingleton<PlayerProfile>.Instance.partyPlayer.index].text = string.Empty;
        }

        // The record button starts hidden; Update decides each frame whether to show it.
        buttonRecord.gameObject.SetActive(false);
    }

    void Update() {
        // During playback nothing is refreshed, including the pause check and the joypad input
        // block at the end of this method.
        if (Game.playbackModeActive) {
            // skip operation during playback mode
            return;
        }

        // Record enabled?
        if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.recordingSupported) {
            // The record button appears only when the mode supports recording and the recorder
            // holds more than 60 entries.
            if (Game.recorder.RecordSize() > 60) {
                buttonRecord.gameObject.SetActive(true);
            } else {
                buttonRecord.gameObject.SetActive(false);
            }
        } else {
            buttonRecord.gameObject.SetActive(false);
        }

        // Party mode specific: add scoring to party player display while it is displayed and assigned
        if (game.goal != 0) {
            if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.partyMode) {

                string ranking = string.Empty;
                // Ranks 1 to 4 reuse the first four period labels, so rank 2 shows "2nd"; any
                // other rank leaves the label empty.
                switch (GameEngineSingleton<PlayerProfile>.Instance.ComputeRankingRound(GameEngineSingleton<PlayerProfile>.Instance.partyPlayer)) {
                    case 1:
                        ranking = periods[0];
                        break;
                    case 2:
                        ranking = periods[1];
                        break;
                    case 3:
                        ranking = periods[2];
                        break;
                    case 4:
                        ranking = periods[3];
                        break;
                }
                labelPartyPlayerScore[GameEngineSingleton<PlayerProfile>.Instance.partyPlayer.index].text = ranking;
            }
        }

        for (int t = 1; t <= 2; t++) {
            score[t - 1].text = game.stat_score[t].ToString();
        }
        // For example, a game.time of 3725 gives h = 1 and min = (3725 % 3600) / 60 = 2, shown as
        // "1:02".
        int h = (int)game.time / 3600;
        int min = ((int)game.time % 3600) / 60;
        this.timeText.text = string.Format("{0}:{1:00}", h, min);
        // Adding 0.5 before the int cast rounds positive values to the nearest whole number, so
        // 4.6 shows "5" and 4.4 shows "4".
        this.timeShotText.text = string.Format("{0}", (int)(game.timeShot + 0.5f));
        // Clamping keeps the index in 0..4: period 1 shows "1st", and period 5 or any later period
        // shows "OT".
        this.periodText.text = string.Format("{0}", periods[Mathf.Clamp(game.period - 1, 0, 4)]);

        if (!GameEngineSingleton<PlayerProfile>.Instance.demo) {

            // show pass-logo
            // if player of team1 controlls the ball
            Stick s = game.HasBall();
            // When no stick has the ball, the sprites keep whatever they last showed; Team1
            // possession shows pass and shoot, any other possession shows defend and slide.
            if (s != null) {
                if (s.team == Game.Team.Team1) {
                    this.button1.sprite = this.buttonPass;
                    this.button2.sprite = this.buttonShoot;
                } else {
                    this.button1.sprite = this.buttonDefend;
                    this.button2.sprite = this.buttonSlide;
                }
            }
        }

        if (GameEngineSingleton<GameEngineInput>.Instance.GetButtonDown("Pause", -1)) {
            this.OnPauseClicked();
        }

        // Any open menu, including a tutor dialog, stops the joypad from steering players.
        game.joypad.ignoreInput = (menuManager.CurrentMenu != null);
    }

    public void OnPauseClicked() {
        // A click is ignored when some other menu is open while the game is paused, so the pause
        // menu cannot stack over it.
        if (menuManager.CurrentMenu != null && menuManager.CurrentMenu != menuPause && Game.IsPause()) {
            return;
        }

        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        game.joypad.ButtonReset(0, false);
        // Acts as a toggle: a second click closes the pause menu and restores the "Game" location.
        if (menuManager.CurrentMenu == menuPause) {
            menuManager.ShowMenu(null, false, -1f);
            GameEngineSingleton<GameEngine>.Instance.location = "Game";
        } else {
            this.ShowPauseMenu(false);
        }
    }

    public void OnRecordClicked() {
        // The record menu cannot be opened or closed while the pause menu is showing.
        if (menuManager.CurrentMenu == menuPause) {
            return;
        }

        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        // Closing the record menu ends playback and unpauses before hiding the menu.
        if (menuManager.CurrentMenu == menuRecord) {
            menuRecord.OnPlayback(false);
            Game.SetPause(false);
            menuManager.ShowMenu(null, false, -1f);
            GameEngineSingleton<GameEngine>.Instance.location = "Game";
        } else {
            this.ShowRecordMenu();
        }
    }

    public void ShowRecordMenu() {
        menuRecord.OnPlayback(true);
        menuManager.ShowMenu(menuRecord, false, -1f);
    }

    public void ShowPauseMenu(bool setNoLocation) {
        // The pause menu never replaces itself, the season-done menu or the record menu.
        if (menuManager.CurrentMenu != menuPause && menuManager.CurrentMenu != menuSeasonDone && menuManager.CurrentMenu != menuRecord) {
            // Passing true leaves the pause menu with a null location instead of "MenuPause".
            menuPause.location = (setNoLocation ? null : "MenuPause");
            menuManager.ShowMenu(menuPause, false, -1f);
        }
    }

    public void HideSeasonDoneMenu() {
        ShowGameStats();
    }

    public void ShowSeasonDoneMenu() {
        menuSeasonDone.hud = this;
        menuManager.ShowMenu(menuSeasonDone, false, -1f);
    }

    public void ShowGameStats() {
        // Stats reuse the pause menu under the "MenuStats" location with the resume button hidden;
        // if the pause menu is already open it is left as it is.
        if (menuManager.CurrentMenu != menuPause) {
            menuPause.location = "MenuStats";
            menuManager.ShowMenu(menuPause, false, -1f);
            ((MenuPause)menuPause).HideResumeButtonAndDontPause();
        }
        // The rate-app prompt is requested on every call, whichever branch ran.
        GameEngineSingleton<GameEngine>.Instance.AskToRateApp(false);
    }

    public void ShowStatsAfterGame() {

        // The season-done menu needs the Season mode, a finished season and a final rank of 1 to
        // 3; a rank of 4, for example, falls through to the plain stats.
        if ((GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.gameMode == GameMode.Season) && GameEngineSingleton<SeasonManager>.Instance.isSeasonFinished(GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonDefinition)) {
            int ranking = GameEngineSingleton<SeasonManager>.Instance.getSeasonLastFinishingRank(GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonDefinition);
            if ((ranking >= 1) && (ranking <= 3)) {
                // For seasons with isEM set, a top-three rank also requires qualifying for the KO
                // phase.
                if (!GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonDefinition.isEM || GameEngineSingleton<SeasonManager>.Instance.qualifiedForKOphase(GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonDefinition)) {
                    ShowSeasonDoneMenu();
                    return;
                }
            }
        }

        ShowGameStats();
    }

    public void ShowRewardBubble(RewardItem reward) {
        RewardBubble bubble = Instantiate(rewardBubblePrefab.gameObject, Vector3.zero, Quaternion.identity).GetComponent<RewardBubble>();
        // Passing false keeps the bubble's local layout values when it moves under the canvas.
        bubble.transform.SetParent(canvas.transform, false);
        bubble.Show(reward);
    }

    public void ShowTutor(TutorInfo info) {
        // Eight flags cover welcome through easyGame, indices 0 to 7.
        if (shownInfo == null) {
            // TutorInfo.end
            shownInfo = new bool[8];
        }

        // Each topic is shown at most once for the life of this HUD.
        if (shownInfo[(int)info]) {
            return;
        }

        // Where text depends on input, a connected controller is checked first, then touch, and
        // keyboard text is the fallback.
        switch (info) {
            case TutorInfo.welcome:
                ShowTutorDialog("欢迎", "嗨，这里.我是你的教练，我会的\n教你基本的游戏玩法.", false);
                break;
            case TutorInfo.autorun:
                ShowTutorDialog("自动运行", "点击屏幕进行跳投.\n传球给队友时，轻触你想要传球的球员.\n在篮下投篮时，在篮下踢腿。", false);
                break;
            case TutorInfo.rewards:
                ShowTutorDialog("奖励", "如果你完成了一些特殊的目标，你将获得奖励.\n这将显示在屏幕的底部.\n在菜单中奖励按钮会显示所有奖励的概览.", false);
                break;
            case TutorInfo.info1:
                if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected()) {
                    ShowTutorDialog("跳投", "按任意按钮跳球.\n\n找出跳下去的最佳时机.", false);
                } else if (GameEngineSingleton<GameEngineInput>.Instance.hasTouch) {
                    ShowTutorDialog("跳投", "按任意按钮跳球.\n\n找出跳下去的最佳时机.", false);
                } else {
                    ShowTutorDialog("跳投", "按键跳起跳球.\n\n找出跳下去的最佳时机.", false);
                }
                break;
            case TutorInfo.info2:
                if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected()) {
                    ShowTutorDialog("跑跳", "使用左操纵杆或DPAD来定义跑动和传球的方向。", false);
                } else if (GameEngineSingleton<GameEngineInput>.Instance.hasTouch) {
                    ShowTutorDialog("跑跳", "使用左操纵杆或DPAD来定义跑动和传球的方向。.\n如果你使用的是自动运行,\n然后简单地触碰你想要传球给他的球员.", false);
                } else {
                    ShowTutorDialog("跑跳", "Use A,W,S,D or cursor keys to define the run and pass direction.", false);
                }
                break;
            case TutorInfo.info3:
                if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected()) {
                    ShowTutorDialog("进攻", "使用按钮将球传给你的队友.\n\n按住shoot按钮跳起投掷。在最高的跳跃位置释放按钮。", false);
                } else if (GameEngineSingleton<GameEngineInput>.Instance.hasTouch) {
                    ShowTutorDialog("进攻", "使用按钮将球传给你的队友.\n\n按住SHOOT按钮跳起投掷。在最高的跳跃位置释放按钮。.\n在最高的跳跃位置松开按钮。", false);
                } else {
                    ShowTutorDialog("进攻", "Use the CTRL or , key to pass to your focused teammate.\n\nPress and hold the ALT or . key to jump off for throwing.\nRelease the key at the highest jump position.", false);
                }
                break;
            case TutorInfo.info4:
                if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected()) {
                    ShowTutorDialog("进攻", "使用SWITCH按钮来改变你控制的播放器. \n\n 抢断和阻挡按钮将试图阻止对手\n并获得控球权.", false);
                } else if (GameEngineSingleton<GameEngineInput>.Instance.hasTouch) {
                    ShowTutorDialog("进攻", "使用SWITCH按钮来改变你控制的播放器. \n\n 抢断和阻挡按钮将试图阻止对手\n并获得控球权.", false);
                } else {
                    ShowTutorDialog("进攻", "Use the CTRL or . key to change your controlled player. \n\n The ALT or . key will try to stop the opponent\n 从v                .", false);
                }
                break;
            case TutorInfo.easyGame:
                ShowTutorDialog("欢迎", "你正在用简单的难度玩这款游戏.\n一旦你熟悉了基础，就增加难度\n体验终极篮球乐趣.", false);
                break;
        }
        // The flag is set after the switch, so a topic with no matching case is also marked as
        // shown.
        shownInfo[(int)info] = true;
    }

    public void ShowTutorControllerImage() {
        if (!GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected()) {
            return;
        }

        string controllerName = GameEngineSingleton<GameEngineInput>.Instance.GetControllerName();

        // Checks run in order and Contains is case-sensitive, so a name containing both "XInput"
        // and "Xbox One" gets the XBOX sprite, and any unmatched name gets the generic sprite.
        if (controllerName.Contains("XInput")) {
            imageTutorController.sprite = controllerSpriteXBOX;
        } else if (controllerName.Contains("Shield")) {
            imageTutorController.sprite = controllerSpriteSHIELD;
        } else if (controllerName.Contains("Dualshock") || controllerName.Contains("Playstation")) {
            imageTutorController.sprite = controllerSpritePS;
        } else if (controllerName.Contains("Xbox One")) {
            imageTutorController.sprite = controllerSpriteXBOXONE;
        } else {
            imageTutorController.sprite = controllerSpriteGEN;
        }

        imageTutorController.gameObject.SetActive(true);
    }

    public void ShowTutorDialog(string title, string info, bool pause) {
        _title = title;
        _info = info;
        _pause = pause;

        // The dialog is built in a coroutine so the optional slow-down can run over several frames
        // first.
        StartCoroutine(TutorDialogDelayed(pause));
    }

    private IEnumerator TutorDialogDelayed(bool pause) {
        // Real time is used for the half-second wait because Time.timeScale does not affect
        // Time.realtimeSinceStartup.
        if (pause) {
            // smoothly slow down, let the last action play, and then pause
            Time.timeScale = 0.1F;
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup < start + 0.5f) {
                // wait a short period in realtime to allow a greater adoption of the speed
                yield return null;
            }
        }
        // The dialog reads _title and _info when it is built, not the values passed to the call
        // that started this coroutine.
        DialogTutor dialog = Instantiate(prefabTutorDialog.gameObject).GetComponent<DialogTutor>();
        dialog.labelButtonLeft.text = "好的";
        dialog.labelHeader.text = _title;
        dialog.labelTitle.text = _info;
        // Pressing the left button calls OnOK, which starts the coroutine that unpauses the game.
        dialog.onLeftButton = OnOK;
        menuManager.PushMenu(dialog);
            // The game is paused whether or not the slow-down ran.
            Game.SetPause(true);
        ShowTutorControllerImage();
    }

    public void OnOK() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        StartCoroutine(TutorDialogEndDelayed());
    }

    private IEnumerator TutorDialogEndDelayed() {
        float start = Time.realtimeSinceStartup;

        // Each frame in the half second adds 0.01 to the time scale, so the total rise depends on
        // how many frames run in that time.
        if (_pause) {
            while (Time.realtimeSinceStartup < start + 0.5f) {
                Time.timeScale += 0.01f;
                yield return null;
            }
        }
        imageTutorController.gameObject.SetActive(false);
        Game.SetPause(false);
        // game.timer is reset after the dialog closes.
        game.timer = 0;
    }

    public void OnCameraButtonChanged() {
        // With the defaults, repeated presses cycle the field of view 9, 11, 13, 15, then 17
        // exceeds 15 and wraps back to 9.
        Camera.main.fov = Camera.main.fov + cameraFOVStep;
        if (Camera.main.fov > cameraFOVMax) {
            Camera.main.fov = cameraFOVMin;
        }
    }
}
