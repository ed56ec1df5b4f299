/*
 * Builds the match scene in code and returns its Game component, with the fields of Game, Hud,
 * Joypad, the menus and the prefabs pointing at the children it creates. Helpers Child, Label,
 * Picture and Press create named children, SceneCamera creates inactive cameras, and Source
 * creates audio sources; Placeholder supplies blank sprites and Clip supplies silent mono clips.
 * Some objects are not kept in any field and are found by name elsewhere: Program looks up
 * "MenuManager", "Score (1)", "Score (2)", "Canvas", "Recorder" and "Ball". Renaming any of them
 * breaks those lookups.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the Game scene as Unity would load it from the scene file: every object that Game, Hud,
/// Recorder and the menus find by name or hold in inspector fields, with their inspector values,
/// blank placeholder sprites and silent clips. Call after EngineHost.Reset; the first frame starts
/// the match with the player profile as it is then. Prefabs (dialogs, reward bubble) are kept under
/// the inactive object "Prefabs", so only their copies take part.
/// </summary>
public static class GameScene
{
	/// <summary>
	/// Creates everything in one pass and returns the Game with its inspector fields filled. The
	/// Game component exists before anything else, so later steps can assign its fields and hand it
	/// to the menus.
	/// </summary>
	public static Game Build()
	{
		GameObject gameObject = new GameObject("Game");
		// The only AudioListener is on the root Game object. None of the cameras created below
		// adds one.
		gameObject.AddComponent<AudioListener>();
		Game game = gameObject.AddComponent<Game>();

		// Recorder and MenuManager are not kept in fields. Program finds them by these object
		// names.
		new GameObject("Recorder").AddComponent<Recorder>();
		MenuManager menuManager = new GameObject("MenuManager").AddComponent<MenuManager>();
		new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();

		// Stadiums, players and ball.
		GameObject locations = new GameObject("Locations");
		// Two stadiums, numbered 1 and 2, go under "Locations". Program later takes the one whose
		// FieldObjects object is active as the match's stadium.
		StickPrefabs.CreateLocation(1, locations.transform);
		StickPrefabs.CreateLocation(2, locations.transform);
		// One Stickman and one Ball are created at the scene root.
		StickPrefabs.CreateStickman();
		StickPrefabs.CreateBall();

		GameObject logo = new GameObject("LogoField");
		// Raised 0.02 above the floor and turned 90° about x, so the sprite lies flat just over
		// the court.
		logo.transform.position = new Vector3(0, 0.02f, 0);
		logo.transform.rotation = Quaternion.Euler(90, 0, 0);
		game.logoField = logo.AddComponent<SpriteRenderer>();
		// An inactive root object with no components.
		game.BackGround1 = Child("BackGround1", null, false);

		// Cameras: the main one follows the play, the others are places it blends to.
		GameObject cameras = new GameObject("Cameras");
		// Only the main camera is created active. Each SceneCamera below starts inactive and
		// serves as a pose the main camera can move to.
		GameObject main = Child("Main Camera", cameras.transform, true);
		main.tag = "MainCamera";
		main.transform.position = new Vector3(0, 24, -52);
		main.transform.rotation = Quaternion.Euler(24.8f, 0, 0);
		game.mainCamera = main.AddComponent<Camera>();
		game.mainCamera.fieldOfView = 11;
		// basePos repeats the position set above, so CameraMove starts from where the camera
		// already is.
		main.AddComponent<CameraMove>().basePos = new Vector3(0, 24, -52);
		// Each scene camera is placed and aimed with LookAt. CameraGoal1 sits at (-8, 5, -22) and
		// faces (-BASKETX, BASKETY, 0), which is where StickPrefabs puts the left basket's ring.
		game.cameraChearleader = SceneCamera("CameraChearleader", cameras.transform, new Vector3(0, 2.5f, -35), new Vector3(0, 1.5f, 3));
		game.cameraChearleader2 = SceneCamera("CameraChearleader2", cameras.transform, new Vector3(0, 2, -22), new Vector3(0, 1.2f, 3));
		game.cameraKickoff = SceneCamera("CameraKickoff", cameras.transform, new Vector3(0, 14, -40), Vector3.zero);
		game.cameraGoal1 = SceneCamera("CameraGoal1", cameras.transform, new Vector3(-8, 5, -22), new Vector3(-Game.BASKETX, Game.BASKETY, 0));
		game.cameraGoal2 = SceneCamera("CameraGoal2", cameras.transform, new Vector3(8, 5, -22), new Vector3(Game.BASKETX, Game.BASKETY, 0));

		// Sounds.
		game.audioClipCrowdExcite = Clip("CrowdExcite", 2);
		// The three whistles differ only in length. For example, Clip("Whistle1", 0.5f) holds 0.5
		// × 22050 = 11025 samples.
		game.audioClipWhistle = new AudioClip[] { Clip("Whistle1", 0.5f), Clip("Whistle2", 0.6f), Clip("Whistle3", 0.8f) };
		game.audioClipWhistleEnd = Clip("WhistleEnd", 1.5f);
		game.audioClipCrowdFew = Clip("CrowdFew", 2);
		game.audioClipCrowdGoal = Clip("CrowdGoal", 3);
		game.audioClipCrowdAuuu = Clip("CrowdAuuu", 1.5f);
		game.audioClipCrowdDrums = Clip("CrowdDrums", 4);
		game.audioClipsShoes = new AudioClip[] { Clip("Shoe1", 0.2f), Clip("Shoe2", 0.2f), Clip("Shoe3", 0.2f) };
		game.audioClipsShoesSkeleton = new AudioClip[] { Clip("Bones1", 0.2f), Clip("Bones2", 0.2f), Clip("Bones3", 0.2f) };
		game.audioClipsCrowdOverlays = new AudioClip[] { Clip("CrowdOverlay1", 4), Clip("CrowdOverlay2", 4), Clip("CrowdOverlay3", 4) };
		game.audioClipsGraveyardOverlays = new AudioClip[] { Clip("GraveyardOverlay1", 4), Clip("GraveyardOverlay2", 4) };
		game.audioClipCheerleaders = Clip("Cheerleaders", 8);
		game.audioClipHorn = Clip("Horn", 1.5f);
		game.audioClipNightAmbience = Clip("NightAmbience", 30);
		// The arguments after the clip are loop and playOnAwake. Dance music loops but waits to be
		// started, while ambience both loops and starts with the scene.
		game.audioSourceDance = Source("AudioDance", gameObject.transform, Clip("DanceMusic", 12), true, false);
		game.audioSourceSlomo = Source("AudioSlomo", gameObject.transform, Clip("Slomo", 2), false, false);
		// Shoes and crowd overlays get no clip here. Program reads what they played from their
		// playedClips lists.
		game.audioSourceShoes = Source("AudioShoes", gameObject.transform, null, false, false);
		game.audioSourceCrowdOverays = Source("AudioCrowdOverlays", gameObject.transform, null, false, false);
		game.audioSourceAmbience = Source("AudioAmbience", gameObject.transform, Clip("CrowdAmbience", 30), true, true);

		// The screen: the HUD, the on-screen controls and the menus.
		GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
		GameObject hudObject = Child("Hud", canvas.transform, true);
		Hud hud = hudObject.AddComponent<Hud>();
		// Hud and Joypad share one object, so both components are active or inactive together.
		Joypad joypad = hudObject.AddComponent<Joypad>();
		game.hud = hud;
		game.joypad = joypad;
		hud.canvas = canvas.AddComponent<Canvas>();
		hud.teamColor1 = Picture("TeamColor1", hudObject.transform, "TeamColor");
		hud.teamColor2 = Picture("TeamColor2", hudObject.transform, "TeamColor");
		// The score labels are not Hud fields. Program reads them by the names "Score (1)" and
		// "Score (2)", starting at "0".
		Label("Score (1)", hudObject.transform, "0");
		Label("Score (2)", hudObject.transform, "0");
		hud.periodText = Label("Period", hudObject.transform, "1st");
		hud.timeText = Label("Time", hudObject.transform, "0:00");
		hud.timeShotText = Label("TimeShot", hudObject.transform, "24");
		hud.warningText = Label("WarningText", hudObject.transform, "");
		// Each button's listener is bound here to a method of this Hud instance.
		hud.buttonPause = Press("ButtonPause", hudObject.transform, "II", hud.OnPauseClicked);
		hud.buttonRecord = Press("ButtonRecord", hudObject.transform, "REPLAY", hud.OnRecordClicked);
		Press("ButtonCamera", hudObject.transform, "CAMERA", hud.OnCameraButtonChanged);
		// Created inactive and placed 800 units above the HUD's origin.
		GameObject swipe = Child("SwipeImage", hudObject.transform, false);
		swipe.AddComponent<Image>().sprite = Placeholder("Swipe");
		swipe.transform.localPosition = new Vector3(0, 800, 0);
		hud.swipeImage = swipe.transform;

		// The controls parent starts inactive, so its children, though created active, are hidden
		// until it is switched on.
		joypad.controls = Child("Controls", hudObject.transform, false);
		Picture("Stick", joypad.controls.transform, "ControlStick");
		hud.button1 = Picture("Button1", joypad.controls.transform, "ButtonPass");
		hud.button2 = Picture("Button2", joypad.controls.transform, "ButtonShoot");
		// Defend and slide exist only as sprites. Pass and shoot reuse the sprites of button1 and
		// button2, so the sprite name on each button shows which action it offers. Program prints
		// those names in its HUD line.
		hud.buttonDefend = Placeholder("ButtonDefend");
		hud.buttonPass = hud.button1.sprite;
		hud.buttonShoot = hud.button2.sprite;
		hud.buttonSlide = Placeholder("ButtonSlide");

		// One sprite per controller family, each named so the tutor picture can be told apart in
		// text.
		hud.controllerSpritePS = Placeholder("ControllerPS");
		hud.controllerSpriteXBOX = Placeholder("ControllerXBOX");
		hud.controllerSpriteXBOXONE = Placeholder("ControllerXBOXONE");
		hud.controllerSpriteSHIELD = Placeholder("ControllerSHIELD");
		hud.controllerSpriteGEN = Placeholder("ControllerGeneric");
		hud.imageTutorController = Picture("ImageTutorController", hudObject.transform, "Controller");

		// Four party slots with indices 0..3, named "PartyPlayer (1)" to "PartyPlayer (4)".
		// Program indexes the label arrays by the party player's index.
		hud.partyPlayer = new Transform[4];
		hud.labelPartyPlayerName = new Text[4];
		hud.labelPartyPlayerScore = new Text[4];
		for(int i = 0; i < 4; i++)
		{
			GameObject slot = Child("PartyPlayer (" + (i + 1) + ")", hudObject.transform, true);
			hud.partyPlayer[i] = slot.transform;
			hud.labelPartyPlayerName[i] = Label("Name", slot.transform, "");
			hud.labelPartyPlayerScore[i] = Label("Score", slot.transform, "");
		}

		// Each menu is an inactive child of the canvas and holds the game and its labels in
		// fields.
		MenuPause menuPause = Child("MenuPause", canvas.transform, false).AddComponent<MenuPause>();
		menuPause.game = game;
		menuPause.labelTitle = Label("Title", menuPause.transform, "PAUSE");
		menuPause.labelStats = Label("Stats", menuPause.transform, "");
		// The pause menu keeps its resume button as a GameObject, not as a Button.
		menuPause.buttonResume = Press("ButtonResume", menuPause.transform, "RESUME", menuPause.OnResumeClicked).gameObject;
		hud.menuPause = menuPause;

		MenuRecord menuRecord = Child("MenuRecord", canvas.transform, false).AddComponent<MenuRecord>();
		menuRecord.location = "MenuRecord";
		menuRecord.game = game;
		menuRecord.labelTime = Label("Time", menuRecord.transform, "");
		// The record menu's Stop button calls the same Hud handler as ButtonRecord.
		Press("ButtonStop", menuRecord.transform, "STOP", hud.OnRecordClicked);
		hud.menuRecord = menuRecord;

		MenuSeasonDone menuSeasonDone = Child("MenuSeasonDone", canvas.transform, false).AddComponent<MenuSeasonDone>();
		menuSeasonDone.location = "MenuSeasonDone";
		menuSeasonDone.labelTitle = Label("Title", menuSeasonDone.transform, "");
		menuSeasonDone.labelText = Label("Text", menuSeasonDone.transform, "");
		Press("ButtonClose", menuSeasonDone.transform, "OK", menuSeasonDone.OnCloseClicked);
		hud.menuSeasonDone = menuSeasonDone;

		// Prefabs: Instantiate places their copies at the top of the scene, active.
		GameObject prefabs = Child("Prefabs", null, false);
		// The plain Dialog gets both buttons, the tutor dialog only the left one. The cast is
		// valid because DialogPrefab returns the same object it was given.
		hud.prefabDialog = DialogPrefab(Child("Dialog", prefabs.transform, true).AddComponent<Dialog>(), true);
		hud.prefabTutorDialog = (DialogTutor)DialogPrefab(Child("DialogTutor", prefabs.transform, true).AddComponent<DialogTutor>(), false);
		GameObject bubble = Child("RewardBubble", prefabs.transform, true);
		hud.rewardBubblePrefab = bubble.AddComponent<RewardBubble>();
		hud.rewardBubblePrefab.rewardText = Label("RewardText", bubble.transform, "");
		hud.rewardBubblePrefab.rewardCondition = Label("RewardCondition", bubble.transform, "");
		hud.rewardBubblePrefab.rewardImage = Picture("RewardImage", bubble.transform, "Reward");
		// The bubble's sound has a clip but does not play on awake.
		AudioSource bubbleSound = bubble.AddComponent<AudioSource>();
		bubbleSound.clip = Clip("RewardSound", 1);
		bubbleSound.playOnAwake = false;

		return game;
	}

	/// <summary>
	/// Fills a dialog's header, title, text and button label fields. The right button panel and its
	/// label are created only when rightButton is true; otherwise those fields stay unset. No click
	/// listeners are added here.
	/// </summary>
	private static Dialog DialogPrefab(Dialog dialog, bool rightButton)
	{
		dialog.labelHeader = Label("Header", dialog.transform, "");
		dialog.labelTitle = Label("Title", dialog.transform, "");
		dialog.labelText = Label("Text", dialog.transform, "");
		dialog.panelButtonLeft = Child("PanelButtonLeft", dialog.transform, true);
		dialog.panelButtonLeft.AddComponent<Button>();
		dialog.labelButtonLeft = Label("Label", dialog.panelButtonLeft.transform, "");
		if(rightButton)
		{
			dialog.panelButtonRight = Child("PanelButtonRight", dialog.transform, true);
			dialog.panelButtonRight.AddComponent<Button>();
			dialog.labelButtonRight = Label("Label", dialog.panelButtonRight.transform, "");
		}
		return dialog;
	}

	/// <summary>
	/// SetParent with worldPositionStays false keeps the child at its parent's origin. A null
	/// parent leaves the object at the scene root. Active state is set last, after parenting.
	/// </summary>
	private static GameObject Child(string name, Transform parent, bool active)
	{
		GameObject child = new GameObject(name);
		if(parent != null)
			child.transform.SetParent(parent, false);
		child.SetActive(active);
		return child;
	}

	/// <summary>
	/// The position is in world space and is then aimed at lookAt. The camera starts inactive and
	/// uses the same field of view (11) as the main camera.
	/// </summary>
	private static Camera SceneCamera(string name, Transform parent, Vector3 position, Vector3 lookAt)
	{
		GameObject place = Child(name, parent, false);
		place.transform.position = position;
		place.transform.LookAt(lookAt);
		Camera camera = place.AddComponent<Camera>();
		camera.fieldOfView = 11;
		return camera;
	}

	/// <summary>
	/// Active Text child whose object name serves as its label name when Program prints menus.
	/// </summary>
	private static Text Label(string name, Transform parent, string text)
	{
		Text label = Child(name, parent, true).AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// Active Image child with a blank sprite named after its role, so printed sprite names tell
	/// which picture is shown.
	/// </summary>
	private static Image Picture(string name, Transform parent, string sprite)
	{
		Image image = Child(name, parent, true).AddComponent<Image>();
		image.sprite = Placeholder(sprite);
		return image;
	}

	/// <summary>
	/// The button's image sprite takes the button's name, and its caption is a child named "Label".
	/// Program's Describe prints such captions in brackets because their parent holds a Button.
	/// </summary>
	private static Button Press(string name, Transform parent, string text, UnityEngine.Events.UnityAction onClick)
	{
		GameObject buttonObject = Child(name, parent, true);
		buttonObject.AddComponent<Image>().sprite = Placeholder(name);
		Button button = buttonObject.AddComponent<Button>();
		button.onClick.AddListener(onClick);
		Label("Label", buttonObject.transform, text);
		return button;
	}

	/// <summary>
	/// A blank 64 x 64 sprite.
	/// </summary>
	public static Sprite Placeholder(string name)
	{
		// A 64 × 64 texture turned into a centred-pivot sprite. The name is what Program prints
		// for it.
		Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
		sprite.name = name;
		return sprite;
	}

	/// <summary>
	/// A silent clip of that length.
	/// </summary>
	public static AudioClip Clip(string name, float seconds)
	{
		// Mono, 22050 Hz, not streamed; the sample count is truncated. For example, 1.5 s gives
		// 33075 samples.
		return AudioClip.Create(name, (int)(seconds * 22050), 1, 22050, false);
	}

	/// <summary>
	/// A source that starts playing when the scene starts if playOnAwake.
	/// </summary>
	private static AudioSource Source(string name, Transform parent, AudioClip clip, bool loop, bool playOnAwake)
	{
		// The source is configured while its object is inactive and activated last, so the clip,
		// loop and playOnAwake are already in place when the object becomes active.
		GameObject sourceObject = Child(name, parent, false);
		AudioSource source = sourceObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = loop;
		source.playOnAwake = playOnAwake;
		sourceObject.SetActive(true);
		return source;
	}
}
