using UnityEngine;

/// <summary>
/// Builds, with the engine stand-in, the scene objects that Stick, Ball, Basket and Location need,
/// as Unity would load them from the Game scene (no art: bare transforms and placeholder clips).
/// </summary>
public static class StickPrefabs
{
	/// <summary>The "Stickman" that Game clones for players, cheerleaders and the referee: Stick, Animator and AnimatedCharacter on the root, body parts under VisualParts, Arrow and Control.</summary>
	public static GameObject CreateStickman()
	{
		GameObject root = new GameObject("Stickman");
		Stick stick = root.AddComponent<Stick>();
		root.AddComponent<Animator>();
		AnimatedCharacter character = root.AddComponent<AnimatedCharacter>();

		Transform visualParts = Child("VisualParts", root.transform, Vector3.zero);
		Transform head = Child("Head", visualParts, new Vector3(0, Game.HEADY, 0));
		Transform body = Child("Body", visualParts, new Vector3(0, 0.8f, 0));
		Transform armLeft = Child("ArmLeft", visualParts, new Vector3(0.25f, 0.85f, 0));
		Transform armRight = Child("ArmRight", visualParts, new Vector3(-0.25f, 0.85f, 0));
		Transform legLeft = Child("LegLeft", visualParts, new Vector3(0.12f, 0.3f, 0));
		Transform legRight = Child("LegRight", visualParts, new Vector3(-0.12f, 0.3f, 0));
		Transform handRight = Child("HandRight", visualParts, new Vector3(-0.25f, 0.75f, 0.2f));

		stick.visualParts = visualParts;
		stick.arrow = Child("Arrow", root.transform, new Vector3(0, 2.2f, 0));
		stick.control = Child("Control", root.transform, new Vector3(0, 0.02f, 0));
		stick.animatedCharacter = character;
		character.ragdollBodyParts = new Transform[] { head, body, armLeft, armRight, legLeft, legRight, handRight };
		character.transformRightHand = handRight;
		return root;
	}

	/// <summary>The "Ball" (Ball, scaled to Game.BALLD) with its shadow (a separate "BallShadow" object on the floor) and a silent audioClipBallStop.</summary>
	public static GameObject CreateBall()
	{
		GameObject go = new GameObject("Ball");
		go.transform.localScale = Vector3.one * Game.BALLD;
		Ball ball = go.AddComponent<Ball>();

		GameObject shadow = new GameObject("BallShadow");
		shadow.transform.rotation = Quaternion.Euler(90, 0, 0);
		shadow.transform.localScale = Vector3.one * Game.BALLD;
		ball.shadow = shadow.transform;
		ball.audioClipBallStop = AudioClip.Create("ballStop", 8820, 1, 44100, false);
		return go;
	}

	/// <summary>One stadium under locations ("Locations"): a Location (no, court sprite 28 x 15 m lying on the floor) and its FieldObjects sibling holding BasketLeft/BasketRight (Basket with basketTop at the ring), the stadium Camera (with CameraMove, tagged MainCamera) and the "Court" BoxCollider that touches hit.</summary>
	public static GameObject CreateLocation(int no, Transform locations)
	{
		GameObject go = new GameObject("Location" + no);
		go.transform.SetParent(locations, false);
		go.transform.rotation = Quaternion.Euler(90, 0, 0);
		Location location = go.AddComponent<Location>();
		location.no = no;
		SpriteRenderer court = go.AddComponent<SpriteRenderer>();
		Texture2D texture = new Texture2D(2800, 1500);
		texture.name = "Court" + no;
		court.sprite = Sprite.Create(texture, new Rect(0, 0, 2800, 1500), new Vector2(0.5f, 0.5f));

		GameObject fieldObjects = new GameObject("FieldObjects" + no);
		fieldObjects.transform.SetParent(locations, false);
		location.FieldObjects = fieldObjects;
		location.BasketLeft = CreateBasket("BasketLeft", fieldObjects.transform, -1);
		location.BasketRight = CreateBasket("BasketRight", fieldObjects.transform, 1);

		GameObject cameraObject = new GameObject("Camera" + no);
		cameraObject.tag = "MainCamera";
		cameraObject.transform.SetParent(fieldObjects.transform, false);
		CameraMove cameraMove = cameraObject.AddComponent<CameraMove>();
		cameraObject.transform.position = new Vector3(0, cameraMove.basePos.y, cameraMove.basePos.z);
		cameraObject.transform.rotation = Quaternion.Euler(24.8f, 0, 0);
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.fieldOfView = 11;
		location.camera = camera;

		GameObject courtFloor = new GameObject("Court");
		courtFloor.transform.SetParent(fieldObjects.transform, false);
		BoxCollider collider = courtFloor.AddComponent<BoxCollider>();
		collider.center = new Vector3(0, -0.05f, 0);
		collider.size = new Vector3(2 * Game.MAXX, 0.1f, 2 * Game.MAXZ);
		return go;
	}

	static GameObject CreateBasket(string name, Transform parent, int side)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(side * Game.BASKETX, 0, 0);
		Basket basket = go.AddComponent<Basket>();
		basket.basketTop = Child("BasketTop", go.transform, new Vector3(0, Game.BASKETY, 0)).gameObject;
		return go;
	}

	static Transform Child(string name, Transform parent, Vector3 localPosition)
	{
		Transform t = new GameObject(name).transform;
		t.SetParent(parent, false);
		t.localPosition = localPosition;
		return t;
	}
}
