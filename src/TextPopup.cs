/*
 * A modal text-entry screen whose TextBox collects the typed text. OK, by button or Return, trims
 * the text and, if anything is left, passes it to the done handler in GenericArgs.string01 before
 * closing. Cancel, by button or Escape, just closes and never calls the handler. Subclasses can
 * override OnOK and OnCancel and raise the event themselves through CallDone.
 */
using System;

namespace privalia
{
	/// <summary> A popup that contains OK and cancel buttons along with a textbox. </summary>
	public class TextPopup : Screen
	{
		protected string menuTitle;
		
		//events
		protected event EventHandler<GenericArgs> onDone;
		
		/// <summary> The texbox. </summary>
		protected TextBox textBox;
		
		/// <summary> The OK and cancel buttons. </summary>
		protected MenuButton[] menuButtons;
		
		public TextPopup(string title, EventHandler<GenericArgs> doneEvent)
		{
			
			this.onDone = doneEvent;
			this.menuTitle = title;
			SFML.System.Vector2f posCenter = Helpers.GetScreenCenter();
			
			int WIDTH = 500;
			int TEXTBOXHEIGHT = 60;
			// The box's top-left corner sits 250 left of the screen centre and 30 above it, and
			// the box accepts at most 30 characters.
			this.textBox = new TextBox(posCenter + new SFML.System.Vector2f(-WIDTH / 2, -TEXTBOXHEIGHT / 2), Fonts.Default, 22);
			this.textBox.maxLength = 30;
			
			const int B_W = 100;
			const int B_H = 40;
			const int B_OFFSET_Y = 60;
			// Cancel sits 100 left of the centre and OK 100 right of it, and both are 60 below it.
			MenuButton btnCancel = new MenuButton((int)posCenter.X - 100, (int)posCenter.Y + B_OFFSET_Y, B_W, B_H, OnCancel);
			btnCancel.SetName("Cancel");
			MenuButton btnOK = new MenuButton((int)posCenter.X + 100, (int)posCenter.Y + B_OFFSET_Y, B_W, B_H, OnOK);
			btnOK.SetName("OK");
			this.menuButtons = new MenuButton[] {
				btnCancel,
				btnOK
			};
		}
		
		protected virtual void OnOK(object sender, EventArgs e)
		{
			string finalString = this.textBox.FinalString;
			finalString = finalString.Trim();
			
			// An empty or whitespace-only entry plays an error click and leaves the popup open.
			if (finalString.Length <= 0) {
				AudioManager.PlaySound("clickerror");
				return;
			}
			
			GenericArgs doneArgs = new GenericArgs();
			doneArgs.string01 = finalString;
			if (this.onDone != null) {
				this.onDone(this, doneArgs);
			}
			this.ExitScreen();
		}
		
		/// <summary> This function calls the done event. </summary>
		protected void CallDone(GenericArgs e)
		{
			// Lets subclasses send any arguments through the same done handler without closing the
			// screen.
			if (this.onDone != null) {
				this.onDone(this, e);
			}
		}
		
		protected virtual void OnCancel(object sender, EventArgs e)
		{
			this.ExitScreen();
		}
		
		public override void UpdateInput(int elapsedTime)
		{
			base.UpdateInput(elapsedTime);
			this.textBox.Update(elapsedTime);
			for (int i = 0; i < this.menuButtons.Length; i++) {
				this.menuButtons[i].UpdateInput(elapsedTime);
			}
			
			//keyboard input
			if (InputManager.PressKey(SFML.Window.Keyboard.Key.Return)) {
				this.OnOK(this, null);
			} else if (InputManager.PressKey(SFML.Window.Keyboard.Key.Escape)) {
				this.OnCancel(this, null);
			}
		}
		
		public override void Draw2D(int elapsedTime)
		{
			SFML.System.Vector2f posCenter = Helpers.GetScreenCenter();
			int WIDTH = 640;
			int HEIGHT = 200;
			
			//transition offset
			float LERPTIME = 1024 - (posCenter.Y - (HEIGHT / 2));
			SFML.System.Vector2f transitionOffset = new SFML.System.Vector2f(0, 0);
			// Transition is fed to PopLerp to move the popup between a -40 vertical offset and its
			// resting place at 0.
			transitionOffset.Y = Helpers.PopLerp(LERPTIME, -40, 0, this.Transition);
			posCenter = posCenter + transitionOffset;
			
			//get textbox position
			SFML.System.Vector2f posTextBox = posCenter + new SFML.System.Vector2f(-WIDTH / 2, -HEIGHT / 2);
			
			//draw textbox
			this.textBox.Draw(elapsedTime, transitionOffset, this.Transition);
			
			//draw title
			SFML.System.Vector2f posTextTitle = posTextBox + new SFML.System.Vector2f(WIDTH / 2, 30);
			DrawManager.Draw(TextManager.Make(this.menuTitle, Fonts.Default, 30, posTextTitle, TextAlign.centerCenter));
			
			//draw buttons
			for (int i = 0; i < this.menuButtons.Length; i++) {
				// Each button is drawn with the same offset, so it slides together with the rest
				// of the popup.
				this.menuButtons[i].Draw(transitionOffset);
			}
		}
	}
}
