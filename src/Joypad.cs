using UnityEngine;

/// <summary>
/// The players' input per controller slot (0..3; 4 is none): the direction joy and the buttons 1
/// (pass/switch) and 2 (shoot/defend), button 0 meaning either. Slot p reads controller p through
/// GameEngineInput (axes "Horizontal"/"Vertical", buttons "Fire1"/"Fire2"); slot 0 also reads the
/// keyboard (WASD or cursor keys, CTRL or ',' and ALT or '.') and, while showControls, the on-screen
/// controls of a touch screen. Queries answer for currentJoypad, which Game sets before asking.
/// </summary>
public class Joypad : MonoBehaviour
{
	const int slots = 5;
	
	/// <summary>
	/// Game's automatic press (1) or release (-1) of button 1 for this frame.
	/// </summary>
	public int button1;
	public int currentJoypad = 4;
	public bool ignoreInput;
	public bool showControls = true;
	/// <summary>
	/// The on-screen stick and buttons, shown for touch play.
	/// </summary>
	public GameObject controls;
	
	private Vector2[] joys = new Vector2[slots];
	private float[] pressTime = new float[slots];
	// [slot, button 1 or 2]
	private bool[,] held = new bool[slots, 3];
	private bool[,] start = new bool[slots, 3];
	private bool[,] end = new bool[slots, 3];
	private bool[,] locked = new bool[slots, 3];
	private Vector2 touchStickOrigin;
	
	public Vector2 joy
	{
		get { return joys[currentJoypad]; }
		set { joys[currentJoypad] = value; }
	}
	
	public float buttonPressTime
	{
		get { return pressTime[currentJoypad]; }
		set { pressTime[currentJoypad] = value; }
	}
	
	void Update()
	{
		button1 = 0;
		UpdateControls();
		
		GameEngineInput input = GameEngineSingleton<GameEngineInput>.Instance;
		for(int slot = 0; slot < slots - 1; slot++)
		{
			Vector2 dir = new Vector2(input.GetAxis("Horizontal", slot), input.GetAxis("Vertical", slot));
			if(dir.magnitude < 0.2f)
				dir = Vector2.zero;
			bool b1 = input.GetButton("Fire1", slot);
			bool b2 = input.GetButton("Fire2", slot);
			
			if(slot == 0)
			{
				dir.x += (Key(KeyCode.D, KeyCode.RightArrow) ? 1 : 0) - (Key(KeyCode.A, KeyCode.LeftArrow) ? 1 : 0);
				dir.y += (Key(KeyCode.W, KeyCode.UpArrow) ? 1 : 0) - (Key(KeyCode.S, KeyCode.DownArrow) ? 1 : 0);
				b1 |= Key(KeyCode.LeftControl, KeyCode.RightControl) || Input.GetKey(KeyCode.Comma);
				b2 |= Key(KeyCode.LeftAlt, KeyCode.RightAlt) || Input.GetKey(KeyCode.Period);
				if(showControls && input.hasTouch)
					ReadTouchControls(input, ref dir, ref b1, ref b2);
			}
			if(dir.magnitude > 1)
				dir.Normalize();
			
			joys[slot] = ignoreInput ? Vector2.zero : dir;
			SetButton(slot, 1, b1);
			SetButton(slot, 2, b2);
			if(held[slot, 1] || held[slot, 2])
				pressTime[slot] += Time.deltaTime;
		}
	}
	
	private static bool Key(KeyCode a, KeyCode b)
	{
		return Input.GetKey(a) || Input.GetKey(b);
	}
	
	/// <summary>
	/// The left half of the screen is the stick (the way from where the finger went down), the
	/// right half the buttons: 1 left of 3/4 of the width, 2 right of it.
	/// </summary>
	private void ReadTouchControls(GameEngineInput input, ref Vector2 dir, ref bool b1, ref bool b2)
	{
		foreach(Touch touch in input.touches)
		{
			if(touch.position.x < Screen.width * 0.5f)
			{
				if(touch.phase == TouchPhase.Began)
					touchStickOrigin = touch.position;
				else if(touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
					dir += (touch.position - touchStickOrigin) / (Screen.height * 0.1f);
			}
			else if(touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
			{
				if(touch.position.x < Screen.width * 0.75f)
					b1 = true;
				else
					b2 = true;
			}
		}
	}
	
	private void SetButton(int slot, int button, bool down)
	{
		bool was = held[slot, button];
		// While input is ignored (a menu is open), held buttons wait for their release.
		if(ignoreInput)
		{
			locked[slot, button] |= down;
			down = was = false;
		}
		else if(locked[slot, button])
		{
			locked[slot, button] = down;
			down = false;
		}
		start[slot, button] = down && !was;
		end[slot, button] = was && !down;
		held[slot, button] = down;
		if(start[slot, button])
			pressTime[slot] = 0;
	}
	
	private bool Any(bool[,] state, int slot, int button)
	{
		if(button == 0)
			return state[slot, 1] || state[slot, 2];
		return state[slot, button];
	}
	
	public bool ButtonPushStart(int button)
	{
		return Any(start, currentJoypad, button) || button != 2 && button1 == 1;
	}
	
	public bool ButtonPushEnd(int button)
	{
		return Any(end, currentJoypad, button) || button != 2 && button1 == -1;
	}
	
	/// <summary>
	/// Held since an earlier frame.
	/// </summary>
	public bool ButtonPushAfterStart(int button)
	{
		return Any(held, currentJoypad, button) && !Any(start, currentJoypad, button);
	}
	
	/// <summary>
	/// Held down: with allJoypads on any slot (of the team's players when a team is given), else on
	/// the current slot.
	/// </summary>
	public bool ButtonPush(int button, bool allJoypads = true, Game.Team team = Game.Team.NotSet)
	{
		if(button != 2 && button1 == 1)
			return true;
		if(!allJoypads)
			return Any(held, currentJoypad, button);
		
		PlayerProfile pp = GameEngineSingleton<PlayerProfile>.Instance;
		for(int slot = 0; slot < slots - 1; slot++)
		{
			if(team != Game.Team.NotSet && pp.playersTeam[slot] != team)
				continue;
			if(Any(held, slot, button))
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Forgets the button's press and release of this frame, on every slot or with allJoypads false
	/// on the current slot; a held button counts again only after it was let go.
	/// </summary>
	public void ButtonReset(int button, bool allJoypads = true)
	{
		if(button != 2)
			button1 = 0;
		for(int slot = 0; slot < slots; slot++)
		{
			if(!allJoypads && slot != currentJoypad)
				continue;
			for(int b = 1; b <= 2; b++)
			{
				if(button != 0 && button != b)
					continue;
				start[slot, b] = false;
				end[slot, b] = false;
				locked[slot, b] |= held[slot, b];
				held[slot, b] = false;
			}
		}
	}
	
	public void Reset()
	{
		ButtonReset(0);
		for(int slot = 0; slot < slots; slot++)
		{
			joys[slot] = Vector2.zero;
			pressTime[slot] = 0;
		}
	}
	
	/// <summary>
	/// Shows the on-screen controls while touch play uses them.
	/// </summary>
	public void UpdateControls()
	{
		if(controls != null)
			controls.SetActive(showControls && GameEngineSingleton<GameEngineInput>.Instance.hasTouch);
	}
}
