/*
 * Pause overlay drawn over a half-transparent black fill. Initialize centres a title, a key-hint
 * line and a multi-line credits block. UpdateInput leaves the screen on Escape and restarts the
 * game on F5. Draw2D draws the fill first and then the three texts.
 */
using SFML.Window;
using SFML.Graphics;
using SFML.System;

namespace privalia {

public class PauseScreen : Screen {
  Text maintitle, anykey, credits;

  public PauseScreen(){ // instant transition
    transitionOnTime = 1;
    transitionOffTime = 1;
  }

	public override void Initialize(){
    Vector2f center = new Vector2f(Screenmanager.App.Size.X/2,Screenmanager.App.Size.Y/2-50);
		maintitle = new Text("IRON HONX",TextManager.GetFont(Fonts.squib),100);
		maintitle.Origin = new Vector2f(maintitle.GetLocalBounds().Width/2,maintitle.GetLocalBounds().Height/2);
		maintitle.Position = new Vector2f(center.X, center.Y-200);
		anykey = new Text("ESC return to game      F5 restart      F10 quit",TextManager.GetFont(Fonts.Default),30);
		anykey.Origin = new Vector2f(anykey.GetLocalBounds().Width/2,anykey.GetLocalBounds().Height/2);
		anykey.Position = new Vector2f(center.X, center.Y+300);
    anykey.Color = new Color(224,224,224);
		// The newlines stack the credits, and the origin at the middle of the local bounds centres
		// the whole block on center.
		credits = new Text("created by\nJordan Vale\nstudio.example\n\naudio\nsoundsnap.com\n\nlibrary\nSFML\nsfml-dev.org",TextManager.GetFont(Fonts.Default),30);
		credits.Origin = new Vector2f(credits.GetLocalBounds().Width/2,credits.GetLocalBounds().Height/2);
		credits.Position = center;
    credits.Color = new Color(160,160,160);
    base.Initialize();
  }

  public override void UpdateInput(int elapsedTime){
    if (InputManager.PressKey(Keyboard.Key.Escape)){
      // The Escape and F5 checks are separate, so pressing both in one frame runs both.
      ExitScreen();
    }
    if (InputManager.PressKey(Keyboard.Key.F5)){
      Globals.universescape.RestartGame();
    }
    base.UpdateInput(elapsedTime);
  }

  public override void Draw2D(int elapsedTime){
		// Alpha 128 is about half opaque, and because the fill is drawn before the texts, they
		// appear on top of it.
		DrawManager.DrawFill(new Color(0,0,0,128),Transition);
    DrawManager.Draw(maintitle);
    DrawManager.Draw(anykey);
    DrawManager.Draw(credits);
    base.Draw2D(elapsedTime);
  }

}
}
