/*
 * Victory screen. Initialize plays a sound and centres a large "WIN" title above a grey prompt.
 * UpdateInput restarts the game when Enter is pressed. Draw2D moves the title vertically with
 * Transition and draws it and the prompt over a half-transparent black fill.
 */
using SFML.Window;
using SFML.Graphics;
using SFML.System;

namespace privalia {

public class VictoryScreen : Screen {
  Text maintitle, anykey;
  int delayTimer;
  public VictoryScreen(){
    transitionOnTime = 400;
  }

	public override void Initialize(){
    // The sound is started in Initialize, not in Draw2D, so it plays once each time the screen is
    // initialized instead of on every frame.
    AudioManager.PlaySound( "guitar_intro" );
    Vector2f center = new Vector2f(Screenmanager.App.Size.X/2,Screenmanager.App.Size.Y/2-50);
		maintitle = new Text("WIN",TextManager.GetFont(Fonts.squib),500);
		maintitle.Origin = new Vector2f(maintitle.GetLocalBounds().Width/2,maintitle.GetLocalBounds().Height/2);
		maintitle.Position = center;
		anykey = new Text("You escaped the dungeon, wizard. Press Enter.",TextManager.GetFont(Fonts.Default),30);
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
    // Same as in DeathScreen, except PopLerp gets center.Y+30 instead of center.Y+60.
    maintitle.Position = new Vector2f(maintitle.Position.X,Helpers.PopLerp( 0, center.Y+30 , center.Y, Transition ));
    // Drawn before the texts so that they appear on top of the darkened background.
    DrawManager.DrawFill(new Color(0,0,0,128),Transition);
    DrawManager.Draw(maintitle);
    DrawManager.Draw(anykey);
    base.Draw2D(elapsedTime);
  }

}
}
