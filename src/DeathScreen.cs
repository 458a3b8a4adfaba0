/*
 * Shows a "DEATH" title above a grey "press Enter to restart" prompt. Initialize builds both texts
 * centred on the window, UpdateInput restarts the game when Enter is pressed, and Draw2D
 * recomputes the title's height every frame from Transition while the prompt stays where
 * Initialize put it.
 */
using SFML.Window;
using SFML.Graphics;
using SFML.System;

namespace privalia {

public class DeathScreen : Screen {
  Text maintitle, anykey;

  public DeathScreen(){
    transitionOnTime = 400;
  }

	public override void Initialize(){
    // Size holds unsigned integers, so /2 truncates: a 1281-wide window gives X 640.
    Vector2f center = new Vector2f(Screenmanager.App.Size.X/2,Screenmanager.App.Size.Y/2-50);
		maintitle = new Text("DEATH",TextManager.GetFont(Fonts.squib),200);
		// Putting the origin at the middle of the local bounds makes Position set the text's
		// centre, not its top-left corner.
		maintitle.Origin = new Vector2f(maintitle.GetLocalBounds().Width/2,maintitle.GetLocalBounds().Height/2);
		maintitle.Position = center;
		anykey = new Text("press Enter to restart",TextManager.GetFont(Fonts.Default),30);
		anykey.Origin = new Vector2f(anykey.GetLocalBounds().Width/2,anykey.GetLocalBounds().Height/2);
		anykey.Position = new Vector2f(center.X, center.Y+300);
    anykey.Color = new Color(160,160,160);
    base.Initialize();
  }

  public override void UpdateInput(int elapsedTime){
    if (InputManager.PressKey(Keyboard.Key.Return)){
      Globals.universescape.RestartGame();
    }
    base.UpdateInput(elapsedTime);
  }

  public override void Draw2D(int elapsedTime){
    Vector2f center = new Vector2f(Screenmanager.App.Size.X/2,Screenmanager.App.Size.Y/2-50);
    // Only Y is recomputed; X keeps the centre set in Initialize, and PopLerp gets center.Y+60 and
    // center.Y along with Transition.
    maintitle.Position = new Vector2f(maintitle.Position.X,Helpers.PopLerp( 0, center.Y+60 , center.Y, Transition ));
    DrawManager.Draw(maintitle);
    DrawManager.Draw(anykey);
    
    base.Draw2D(elapsedTime);
  }

}
}
