/*
 * Keeps a static snapshot of keyboard, mouse and joystick input that is polled once per frame.
 * Initialize must run first: it sizes the state arrays from the ControlType and mouseButtons
 * enums, builds the key equivalence groups and subscribes to the window's wheel, text and
 * joystick-move events. Each Update copies the current state into the last* arrays and then polls
 * the devices again, so the press and release queries compare two consecutive frames. It also
 * steers a virtual cursor for each joystick. UpdateDone clears the per-frame wheel and text values
 * and should run after the frame's queries.
 */
using System;
using System.Collections.Generic;
using SFML.Window;
using SFML.Graphics;
using SFML.System;
using System.IO;
namespace privalia {
	public static class InputManager {
		#region declarations
		/// <summary>
		/// There is one joystick slot for every ControlType value except one, because one value
		/// stands for the keyboard and mouse rather than a joystick.
		/// </summary>
		private static int MAXJOYSTICKS = Enum.GetValues(typeof (ControlType)).Length - 1;
		// 0 keyboard, 1 joystick1, 2 joystick2
		public static int MAXCONTROLLERS = Enum.GetValues(typeof (ControlType)).Length;
		private enum mouseButtons {
			LEFT,
			RIGHT,
			MIDDLE,
			BUTTON4,
			BUTTON5,
			BUTTON6,
			BUTTON7,
			BUTTON8
		}

		/// <summary>
		/// Compared against mouseLeftClickTimer, which accumulates the elapsedTime passed to
		/// Update, in milliseconds.
		/// </summary>
		private const float MOUSECLICKTOLERANCE = 300f;
		/// <summary>
		/// Update polls key codes 0 through 319, and KeyPressed and HoldKey index the state arrays
		/// by key code, so every key passed to PressKey or HoldKey must have a code below this.
		/// </summary>
		private const int MAXKEYBOARDKEYS = 320;
		private const int MAXMICE = 1;
		private const int MAXJOYSTICKBUTTONS = 16;
		/// <summary>
		/// SFML reports axis positions from -100 to 100, and UpdateJoyMoved stores any magnitude of
		/// 15 or less as 0.
		/// </summary>
		private const int JOYSTICKDEADZONE = 15;
		#region variables
		private static bool[][] lastJoyButtonState;
		private static bool[][] joyButtonState;
		private static float[] lastJoyAxisStateX;
		private static float[] lastJoyAxisStateY;
		private static float[] joyAxisStateX;
		private static float[] joyAxisStateY;
		private static string textInput;
		private static bool[] lastKeyboardState;
		private static bool[] keyboardState;
		/// <summary>
		/// Grows by elapsedTime on each Update while the left button is held, and UpdateDone resets
		/// it only once the button is up. This lets MouseLeftTimedRelease still see the held time
		/// on the frame of release.
		/// </summary>
		private static float mouseLeftClickTimer;

		/// <summary>
		/// Set by the wheel event and not added to, so within one frame only the last wheel event
		/// counts. UpdateDone sets it back to 0.
		/// </summary>
		private static int mouseWheelDelta;
		private static bool[] lastMouseButtonState;
		private static bool[] mouseButtonState;
		// index 0 is keyboard and mouse, index 1 and 2 are joysticks
		private static int[] lastMousePosX;
		private static int[] lastMousePosY;
		private static int[] mousePosX;
		private static int[] mousePosY;
		private static Vector2i[] mouseDelta;
		#endregion
		#endregion
		/// <summary>
		/// Groups of keys that PressKey and HoldKey treat as one key, such as the left and right
		/// Shift keys.
		/// </summary>
		private static Keyboard.Key[][] equivalents;
		public static int MaxJoyButtons {
			get { return MAXJOYSTICKBUTTONS; }
		}

		public static string TextInput {
			get { return textInput; }
		}

		public static int MousePosX {
			get { return mousePosX[0]; }
		}

		public static int MousePosY {
			get { return mousePosY[0]; }
		}

		public static Vector2i MouseDelta {
			get { return mouseDelta[0]; }
		}

		/// <summary>
		/// Update stores the previous position before it reads the new one, so this compares the
		/// newest position with the position from the frame before.
		/// </summary>
		public static bool MouseHasMoved {
			get { return lastMousePosX[0] != mousePosX[0] || lastMousePosY[0] != mousePosY[0]; }
		}
        public static bool MouseLeftHeld
        {
            get { return mouseButtonState[(int)mouseButtons.LEFT]; }
        }
		/// <summary>
		/// True only on the frame the button goes from up to down, not while it stays held.
		/// </summary>
		public static bool MouseLeftClick {
			get { return MouseButtonPressed((int) mouseButtons.LEFT); }
		}

		/// <summary>
		/// True only on the first frame after the button comes up.
		/// </summary>
		public static bool MouseLeftJustReleased {
			get {
				return !mouseButtonState[(int) (mouseButtons.LEFT)] &&
				       lastMouseButtonState[(int) (mouseButtons.LEFT)];
			}
		}

        public static bool MouseRightHeld
        {
            get { return mouseButtonState[(int)mouseButtons.RIGHT]; }
        }
		public static bool MouseRightJustReleased {
			get {
				return !mouseButtonState[(int) (mouseButtons.RIGHT)] &&
				       lastMouseButtonState[(int) (mouseButtons.RIGHT)];
			}
		}
		public static bool MouseRightClick {
			get { return MouseButtonPressed((int) mouseButtons.RIGHT); }
		}

		public static bool MouseMiddleHeld {
            get { return mouseButtonState[(int)mouseButtons.MIDDLE]; }
		}
		public static bool MouseMiddleClick {
			get { return MouseButtonPressed((int) mouseButtons.MIDDLE); }
		}

		public static bool MouseMiddleJustReleased {
			get {
				return !mouseButtonState[(int) (mouseButtons.MIDDLE)] &&
				       lastMouseButtonState[(int) (mouseButtons.MIDDLE)];
			}
		}

		public static bool MouseWheelUp {
			get { return mouseWheelDelta > 0; }
		}

		public static bool MouseWheelDown {
			get { return mouseWheelDelta < 0; }
		}

		/// <summary>
		/// The mouse position arrays have one slot per ControlType value: index 0 is the real mouse
		/// and the other slots are the joystick cursors.
		/// </summary>
		public static void Initialize(RenderWindow app) {
			lastMousePosX = new int[Enum.GetValues(typeof (ControlType)).Length];
			lastMousePosY = new int[Enum.GetValues(typeof (ControlType)).Length];
			mousePosX = new int[Enum.GetValues(typeof (ControlType)).Length];
			mousePosY = new int[Enum.GetValues(typeof (ControlType)).Length];
			mouseDelta = new Vector2i[Enum.GetValues(typeof (ControlType)).Length];
			keyboardState = new bool[MAXKEYBOARDKEYS];
			lastKeyboardState = new bool[MAXKEYBOARDKEYS];
			mouseButtonState = new bool[Enum.GetValues(typeof (mouseButtons)).Length];
			lastMouseButtonState = new bool[Enum.GetValues(typeof (mouseButtons)).Length];
			joyAxisStateX = new float[MAXJOYSTICKS];
			joyAxisStateY = new float[MAXJOYSTICKS];
			lastJoyAxisStateX = new float[MAXJOYSTICKS];
			lastJoyAxisStateY = new float[MAXJOYSTICKS];
			lastJoyButtonState = new bool[MAXJOYSTICKS][];
			joyButtonState = new bool[MAXJOYSTICKS][];
			int i;
			for (i = 0; i < MAXJOYSTICKS; ++i) {
				lastJoyButtonState[i] = new bool[MAXJOYSTICKBUTTONS];
				joyButtonState[i] = new bool[MAXJOYSTICKBUTTONS];
			}
			// Each group lists keys that count as the same key. For example, PressKey(Num1) is
			// also true when Numpad1 is pressed.
			var temp = new List<Keyboard.Key[]>();
			temp.Add(new Keyboard.Key[] { Keyboard.Key.Add, Keyboard.Key.Equal });
			temp.Add(new Keyboard.Key[] { Keyboard.Key.LControl, Keyboard.Key.RControl });
			temp.Add(new Keyboard.Key[] { Keyboard.Key.LAlt, Keyboard.Key.RAlt });
			temp.Add(new Keyboard.Key[] { Keyboard.Key.Subtract, Keyboard.Key.Dash });
			temp.Add(new Keyboard.Key[] { Keyboard.Key.LShift, Keyboard.Key.RShift });
			temp.Add(new Keyboard.Key[] { Keyboard.Key.Num0, Keyboard.Key.Numpad0 });
			temp.Add(new Keyboard.Key[] { Keyboard.Key.Num1, Keyboard.Key.Numpad1 });
			temp.Add(new Keyboard.Key[] { Keyboard.Key.Num2, Keyboard.Key.Numpad2 });
			temp.Add(new Keyboard.Key[] { Keyboard.Key.Num3, Keyboard.Key.Numpad3 });
			temp.Add(new Keyboard.Key[] { Keyboard.Key.Num4, Keyboard.Key.Numpad4 });
			temp.Add(new Keyboard.Key[] { Keyboard.Key.Num5, Keyboard.Key.Numpad5 });
			temp.Add(new Keyboard.Key[] { Keyboard.Key.Num6, Keyboard.Key.Numpad6 });
			temp.Add(new Keyboard.Key[] { Keyboard.Key.Num7, Keyboard.Key.Numpad7 });
			temp.Add(new Keyboard.Key[] { Keyboard.Key.Num8, Keyboard.Key.Numpad8 });
			temp.Add(new Keyboard.Key[] { Keyboard.Key.Num9, Keyboard.Key.Numpad9 });
			equivalents = new Keyboard.Key[temp.Count][];
			for(int x = 0; x < equivalents.Length; ++x){
				equivalents[x] = temp[x];
			}
			// These handlers run when the window dispatches events, so wheel, text and axis values
			// arrive between calls to Update.
			app.MouseWheelMoved += UpdateMouseWheelMoved;
			app.TextEntered += UpdateTextEvent;
			app.JoystickMoved += UpdateJoyMoved;

		}

		/// <summary>
		/// For the mouse, both supported actions map to a left click. For a joystick, the control
		/// type value minus 1 selects the joystick: mouseleftclick reads button 0 and button1 reads
		/// button 1, so ControlType value 1 reads joystick 0. Any other action returns false.
		/// </summary>
		public static bool GetActionButton(ControlType controltype, ButtonAction buttonaction) {
			if (controltype == ControlType.mouse) {
				if (buttonaction == ButtonAction.mouseleftclick) {
					return MouseLeftClick;
				}
				if(buttonaction == ButtonAction.button1){
					return MouseLeftClick;
				}
			}
			else {
				if (buttonaction == ButtonAction.mouseleftclick) {
					return JoyButtonPressed((int) controltype - 1, 0);
				}
				if(buttonaction == ButtonAction.button1){
					return JoyButtonPressed((int) controltype - 1, 1);
				}
			}
			return false;
		}

		/// <summary>
		/// The axis arrays are indexed by the SFML joystick id, so an id at or beyond MAXJOYSTICKS
		/// is ignored.
		/// </summary>
		static void UpdateJoyMoved(object sender, JoystickMoveEventArgs e) {
			// Only the X and Y axes are stored. For example, a position of 10 is stored as 0 and a
			// position of 20 is stored as 20.
			if (e.JoystickId >= MAXJOYSTICKS) return;
			if (e.Axis == Joystick.Axis.X) {
				if (Math.Abs(e.Position) > JOYSTICKDEADZONE) 
					joyAxisStateX[e.JoystickId] = e.Position;
				else joyAxisStateX[e.JoystickId] = 0;
			}
			if (e.Axis == Joystick.Axis.Y) {
                if (Math.Abs(e.Position) > JOYSTICKDEADZONE) 
					joyAxisStateY[e.JoystickId] = e.Position;
                else joyAxisStateY[e.JoystickId] = 0;
			}
		}

		/// <summary>
		/// Edge check: true only when the button is down now and was up on the previous Update.
		/// </summary>
		static bool JoyButtonPressed(int joyIndex, int button) {
			if (!lastJoyButtonState[joyIndex][button] && joyButtonState[joyIndex][button])
				return true;
			return false;
		}

		/// <summary>
		/// The joystick slot comes from GetJoyIndex and not from the raw control type value.
		/// </summary>
		public static bool GetJoyButtonHeld(ControlType joyIndex, int button) {
			return joyButtonState[GetJoyIndex(joyIndex)][button];
		}

		public static Vector2f GetJoyPosition(ControlType joyIndex) {
			return new Vector2f(joyAxisStateX[GetJoyIndex(joyIndex)], joyAxisStateY[GetJoyIndex(joyIndex)]);
		}
		public static Vector2f GetJoyPositionByIndex(int index) {
			return new Vector2f(joyAxisStateX[index], joyAxisStateY[index]);
		}

		/// <summary>
		/// Unlike the joystick arrays, the cursor arrays are indexed by the raw control type value,
		/// because slot 0 is kept for the real mouse.
		/// </summary>
		public static Vector2i GetJoyMousePos(ControlType controltype) {
			return new Vector2i { X = mousePosX[(int) controltype], Y = mousePosY[(int) controltype] };
		}

		public static bool GetJoyConnectedByIndex(int index) {
			return Joystick.IsConnected((uint) index);
		}

		/// <summary>
		/// Returns 0 for joystick1 and 1 for any other value, including the mouse.
		/// </summary>
		static int GetJoyIndex(ControlType joyIndex) {
			switch (joyIndex) {
			case ControlType.joystick1:
				return 0;
			default:
				return 1;
			}
		}

		/// <summary>
		/// Checks to see if textEvent was entered and wheter the string is valid
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		static void UpdateTextEvent(object sender, TextEventArgs e) {
			for (int i = 0; i < e.Unicode.Length; ++i) {
				char character = e.Unicode[i];
				// Control characters (Backspace and Delete arrive as text too) are edits, not text.
				if (!charIsValid(character) || char.IsControl(character)) {
					return;
				}
			}
			textInput += e.Unicode;
		}

		/// <summary>
		/// Checks to see if given to a char is valid for the filename and directory structure on the Operating system
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		static bool charIsValid(char x) {
			for (int i = 0; i < Path.GetInvalidFileNameChars().Length; ++i) {
				if (x == Path.GetInvalidFileNameChars()[i]) {
					return false;
				}
			}
			for (int j = 0; j < Path.GetInvalidPathChars().Length; ++j) {
				if (x == Path.GetInvalidPathChars()[j]) {
					return false;
				}
			}
			return true;
		}

		static void UpdateMouseWheelMoved(object sender, MouseWheelEventArgs e) {
			mouseWheelDelta = e.Delta;
		}

		/// <summary>
		/// Updates the input system and computes the current input state
		/// </summary>
		/// <param name="elapsedTime"></param>
		public static void Update(int elapsedTime, ScreenManager mgr) {
			// Each delta is taken before the new position is read, so MouseDelta holds the
			// movement between the two previous updates. By contrast, MouseHasMoved compares the
			// newest position with the previous one.
			Joystick.Update();
			for (int i = 0; i < lastMousePosX.Length; ++i) {
				mouseDelta[i].X = mousePosX[i] - lastMousePosX[i];
				mouseDelta[i].Y = mousePosY[i] - lastMousePosY[i];
				lastMousePosX[i] = mousePosX[i];
				lastMousePosY[i] = mousePosY[i];
			}
			// The last* copies must be made before polling, otherwise the press and release checks
			// would compare a frame with itself.
			for (int i = 0; i < Enum.GetValues(typeof (mouseButtons)).Length; ++i) {
				lastMouseButtonState[i] = mouseButtonState[i];
			}
			for (int keyboard = 0; keyboard < MAXKEYBOARDKEYS; ++keyboard) {
				lastKeyboardState[keyboard] = keyboardState[keyboard];
			}
			for (int controller = 0; controller < MAXJOYSTICKS; ++controller) {
				for (int button = 0; button < MAXJOYSTICKBUTTONS; ++button) {
					lastJoyButtonState[controller][button] = joyButtonState[controller][button];
				}
				lastJoyAxisStateX[controller] = joyAxisStateX[controller];
				lastJoyAxisStateY[controller] = joyAxisStateY[controller];
			}

			for (int keyboard = 0; keyboard < MAXKEYBOARDKEYS; ++keyboard) {
				if (Keyboard.IsKeyPressed((Keyboard.Key) keyboard)) {
					keyboardState[keyboard] = true;
				}
				else {
					keyboardState[keyboard] = false;
				}
			}
			for (int mouse = 0; mouse < Enum.GetValues(typeof (mouseButtons)).Length; ++mouse) {
				if (Mouse.IsButtonPressed((Mouse.Button) mouse)) {
					mouseButtonState[mouse] = true;
				}
				else {
					mouseButtonState[mouse] = false;
				}
			}
			// Time builds up only while the button is held.
			if (MouseLeftHeld) {
				mouseLeftClickTimer += elapsedTime;
			}
			for (int controller = 0; controller < MAXJOYSTICKS; ++controller) {
				for (int button = 0; button < MAXJOYSTICKBUTTONS; ++button) {
					if (Joystick.IsButtonPressed((uint) controller, (uint) button)) {
						joyButtonState[controller][button] = true;
					}
					else {
						joyButtonState[controller][button] = false;
					}
				}
			}
			// Slot 0 follows the real mouse in window coordinates. Slots 1 and 2 move their
			// cursors by the stored axis values of joystick1 and joystick2.
			for (int i = 0; i < mousePosX.Length; ++i) {
				if (i == 0) {
					mousePosX[0] = Mouse.GetPosition(Globals.screenManager.App).X;
					mousePosY[0] = Mouse.GetPosition(Globals.screenManager.App).Y;
				}
				else if (i == 1) {
					MoveJoystick(i, (int) GetJoyPosition(ControlType.joystick1).X,
					             (int) GetJoyPosition(ControlType.joystick1).Y);
				}
				else {
					MoveJoystick(i, (int) GetJoyPosition(ControlType.joystick2).X,
					             (int) GetJoyPosition(ControlType.joystick2).Y);
				}
			}
		}

		/// <summary>
		/// Moves a joystick cursor unless both axes are below 40. The larger axis magnitude maps
		/// from 40–100 onto 0–1 through (v - 40) / 60, which Helpers.Lerp uses between speeds 1 and
		/// 14. For example, an axis of 70 gives 0.5. The step follows the normalized direction, and
		/// the cursor is then clamped to 0..videoWidth and 0..videoHeight, with both ends included.
		/// </summary>
		private static void MoveJoystick(int controlIndex, int x, int y) {
			if (Math.Abs(x) < 40 && Math.Abs(y) < 40) return;
			Vector2f direction = Helpers.normalize(new Vector2f(x, y)); 
			float val = Math.Max(Math.Abs(x), Math.Abs(y));
			val -= 40;//magic number 40, for the analog threshold
			val /= 60;//magic number 60
			float speed = Helpers.Lerp(1f, 14f, val);
			mousePosX[controlIndex] += (int) (direction.X * speed);
			mousePosY[controlIndex] += (int) (direction.Y * speed);
			if (mousePosX[controlIndex] < 0)
				mousePosX[controlIndex] = 0;
			if (mousePosX[controlIndex] > Globals.optionsData.videoWidth)
				mousePosX[controlIndex] = Globals.optionsData.videoWidth;
			if (mousePosY[controlIndex] < 0)
				mousePosY[controlIndex] = 0;
			if (mousePosY[controlIndex] > Globals.optionsData.videoHeight)
				mousePosY[controlIndex] = Globals.optionsData.videoHeight;
		}

		/// <summary>
		/// Call this after all input queries for the frame. Otherwise, wheel and text values from
		/// this frame would be lost or would carry into the next frame.
		/// </summary>
		public static void UpdateDone() {
			mouseWheelDelta = 0;
			textInput = string.Empty;
			if (!MouseLeftHeld) {
				mouseLeftClickTimer = 0f;
			}
		}

		static bool KeyPressed(int iKey) {
			if (!lastKeyboardState[iKey] && keyboardState[iKey]) {
				return true;
			}
			return false;
		}

		static bool MouseButtonPressed(int iButton) {
			if (!lastMouseButtonState[iButton] && mouseButtonState[iButton]) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// A short click: the left button was released this frame after less than 300 ms down, and
		/// the cursor did not move since the previous Update.
		/// </summary>
		public static bool MouseLeftTimedRelease{
			get {
				if (MouseLeftJustReleased && mouseLeftClickTimer < MOUSECLICKTOLERANCE && !MouseHasMoved) {
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// True if any key in the key's equivalence group went down this frame.
		/// </summary>
		public static bool PressKey(Keyboard.Key key) {
			Keyboard.Key[] keys = GetEquivalentKeys(key);
			for (int i = 0; i < keys.Length; ++i) {
				if (KeyPressed((int) keys[i])) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True if any key in the group is down in the latest snapshot.
		/// </summary>
		public static bool HoldKey(Keyboard.Key key) {
			Keyboard.Key[] keys = GetEquivalentKeys(key);
			for (int i = 0; i < keys.Length; ++i) {
				if (keyboardState[(int) keys[i]]) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first group that contains the key. If no group contains it, returns a
		/// one-element array with the key itself.
		/// </summary>
		private static Keyboard.Key[] GetEquivalentKeys(Keyboard.Key key){
			for (int y = 0; y < equivalents.Length; ++y) {
				for (int x = 0; x < equivalents[y].Length; ++x) {
					if (equivalents[y][x] == key) {
						return equivalents[y];
					}
				}
			}
			return new[] { key };
		}
	}
}
