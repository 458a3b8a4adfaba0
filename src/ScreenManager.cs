/*
 * Owns the render window and a list of screens used as a stack, whose last element is the top. The
 * constructor builds the window from saved options and command-line overrides and registers itself
 * in Globals.screenManager. Each Update dispatches window events and advances input, feeds input
 * to the top screen only, and updates every screen. It then opens debug screens on F11 or Tilde,
 * sweeps out Deactivated screens and finally calls Draw. Draw renders a 3D pass and then a 2D pass
 * for every screen that is not Deactivated. Apart from RemoveScreen(Screen), the list shrinks only
 * in that sweep.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using OpenTK;

using OpenTK.Graphics.OpenGL;
using SFML.Window;
using SFML.Graphics;
using SFML.System; 

namespace privalia
{
    public class ScreenManager
    {
        /// <summary>
        /// Replaced each time ChangeAppWindow builds a new window.
        /// </summary>
        private RenderWindow app;
        public RenderWindow App { get { return app; } }
        /// <summary>
        /// Order is stacking order: index 0 is the bottom, the last index is the top that receives
        /// input and is drawn last.
        /// </summary>
        private List<Screen> screens = new List<Screen>();
        /// <summary>
        /// Cleared and set by the focus handlers; while false, Update gives no input to any screen.
        /// </summary>
        private bool focused = true;

        public ScreenManager(string[] args)
        {
            Helpers.WriteLog("Creating new ScreenManager.");
            // The window is created before this manager is published to Globals.
            ChangeAppWindow(true, args);
            Helpers.random = new System.Random();
            Globals.screenManager = this;
        }

        public void OnClosed(object sender, EventArgs e)
        {
            app.Close();
        }

        public bool IsTopScreen(Screen screen)
        {
            if (screens == null) { return false; }
            if (screens.Count <= 0) { return false; }

            // Reference comparison, so only the exact instance on top counts.
            if (screens[screens.Count - 1] == screen) { return true; }

            return false;
        }

        /// <summary>
        /// Silences audio through the system volume modifier and notifies every screen.
        /// </summary>
        public void OnLostFocus(object sender, EventArgs e)
        {
            AudioManager.SetSystemVolumeModifier(0);
            focused = false;
            if (screens == null) { return; }
            if (screens.Count <= 0) { return; }
            for (int i = 0; i < screens.Count; i++)
            {
                screens[i].LostFocus();
            }
        }

        /// <summary>
        /// Restores the volume modifier to 1. Instead of a focus callback, screens get
        /// PositionMenuItems.
        /// </summary>
        private void OnGainFocus(Object sender, EventArgs e)
        {
            AudioManager.SetSystemVolumeModifier(1);
            focused = true;
            if (screens == null) { return; }
            if (screens.Count <= 0) { return; }
            for (int i = 0; i < screens.Count; i++)
            {
                screens[i].PositionMenuItems();
            }
        }

        /// <summary>
        /// On first initialization this resolves video options from desktop mode, the settings file
        /// and args, then creates the window. On later calls it closes the current window and
        /// recreates it from the current Globals.optionsData, ignoring args.
        /// </summary>
        public void ChangeAppWindow(bool firstInitialization, string[] args)
        {
            if (!firstInitialization)
            {
                app.Close();
            }
            else
            {
                Helpers.WriteLog("ScreenManager: first initialization.");

                //DESKTOP MODE
                VideoMode dMode = VideoMode.DesktopMode;
                // Without a settings file and with a valid desktop mode, the defaults become the
                // desktop resolution in fullscreen.
                if (!OptionsManager.SettingsFileExists())
                {
                    Helpers.WriteLog("ScreenManager: no settings file found. Fresh install.");
                    //set default values for a fresh install (no settings file)
                    if (dMode.IsValid())
                    {
                        Globals.optionsData.videoWidth = (int)dMode.Width;
                        Globals.optionsData.videoHeight = (int)dMode.Height;
                        Globals.optionsData.fullscreen = true;
                    }
                }

                // The options object is replaced with what the config reader returns, before the
                // resolution checks below. A fresh install gets the desktop defaults above, which
                // the reader writes to the new settings file.
                Globals.optionsData = OptionsManager.ReadConfigFile();

                //double check the VideoMode
                VideoMode mode = new VideoMode((uint)Globals.optionsData.videoWidth, (uint)Globals.optionsData.videoHeight);
                // An unsupported fullscreen width/height pair falls back to 1024x768; a window may
                // take any size.
                if (Globals.optionsData.fullscreen && !mode.IsValid())
                {
                    Helpers.WriteLog("ScreenManager: invalid resolution. Defaulting to 1024x768.");
                    Globals.optionsData.videoWidth = 1024;
                    Globals.optionsData.videoHeight = 768;
                }
                // A windowed size larger than the desktop drops to 1024x768 if the desktop fits
                // it, else switches to fullscreen. Example: desktop 1366x768 with 1920x1080
                // windowed gives 1024x768. A fullscreen request is left unchanged.
                if (Globals.optionsData.videoWidth > dMode.Width || Globals.optionsData.videoHeight > dMode.Height)
                {
                    if (!Globals.optionsData.fullscreen)
                    {
                        if (dMode.Width >= 1024 && dMode.Height >= 768)
                        {
                            Globals.optionsData.videoWidth = 1024;
                            Globals.optionsData.videoHeight = 768;
                        }
                        else
                        {
                            Globals.optionsData.fullscreen = true;
                        }
                    }
                }

                // Override video options if given from command line.
                int commandWidth, commandHeight, commandFullscreen, commandFramelimit, commandSoundEnabled, commandScreenPosX, commandScreenPosY = 0;

                if (Helpers.ParseCommandline(args, "-width", out commandWidth))
                    Globals.optionsData.videoWidth = commandWidth;

                if (Helpers.ParseCommandline(args, "-height", out commandHeight))
                    Globals.optionsData.videoHeight = commandHeight;

                // Any value above zero means on; zero or a negative value means off. The same rule
                // applies to -sound.
                if (Helpers.ParseCommandline(args, "-fullscreen", out commandFullscreen))
                    Globals.optionsData.fullscreen = commandFullscreen > 0;

                if (Helpers.ParseCommandline(args, "-framerate", out commandFramelimit))
                    Globals.optionsData.framelimit = commandFramelimit;

                if (Helpers.ParseCommandline(args, "-sound", out commandSoundEnabled))
                    Globals.optionsData.soundEnabled = commandSoundEnabled > 0;

                if (Helpers.ParseCommandline(args, "-x", out commandScreenPosX))
                    Globals.optionsData.screenPosX = commandScreenPosX;

                if (Helpers.ParseCommandline(args, "-y", out commandScreenPosY))
                    Globals.optionsData.screenPosY = commandScreenPosY;
            }

            //default window style
            Styles wStyle = (Globals.optionsData.fullscreen) ? Styles.Fullscreen : Styles.Default;

            //Create window
            ContextSettings settings = new ContextSettings();
            // Requests a depth buffer for the 3D drawing pass in Draw.
            settings.DepthBits = 32;
            app = new RenderWindow(new VideoMode((uint)Globals.optionsData.videoWidth, (uint)Globals.optionsData.videoHeight), "Teltavel Engine", wStyle, settings);

            // Input is rebound to the new window on every call.
            InputManager.Initialize(app);

            //Register events
            Helpers.WriteLog("ScreenManager: setting up events.");

            app.SetMouseCursorVisible(false);
            app.Closed += new EventHandler(OnClosed);
            app.LostFocus += new EventHandler(OnLostFocus);
            app.GainedFocus += new EventHandler(OnGainFocus);
            app.SetVerticalSyncEnabled(Globals.optionsData.vSync);
            app.Position = new Vector2i(0, 0);

            if (Globals.optionsData.framelimit > 0)
                app.SetFramerateLimit((uint)Globals.optionsData.framelimit);

            // The window was first placed at (0,0), and -1 keeps that coordinate. Example:
            // screenPosX 200 and screenPosY -1 gives (200,0).
            if (Globals.optionsData.screenPosX != -1)
                app.Position = new Vector2i(Globals.optionsData.screenPosX, app.Position.Y);

            if (Globals.optionsData.screenPosY != -1)
                app.Position = new Vector2i(app.Position.X, Globals.optionsData.screenPosY);

            // A failure loading or applying the icon is only logged and window setup continues.
            try
            {
                Helpers.WriteLog("ScreenManager: setting icon.");

                Image icon = new Image(Helpers.ContentPath(new string[] { "base", "textures" }, "icon.png"));

                app.SetIcon(16, 16, icon.Pixels);
            }
            catch { Helpers.WriteLog("ScreenManager: error in setting icon."); }

            app.KeyPressed += new EventHandler<KeyEventArgs>(OnKeyPressed);

            if (!firstInitialization)
            {
                Helpers.WriteLog("ScreenManager: reloading textures.");
            }

            // Existing screens re-lay out their menu items for the new window size.
            for (int i = 0; i < screens.Count; i++)
            {
                screens[i].PositionMenuItems();
            }

            app.SetActive();
        }

        /// <summary>
        /// The manager is attached before Initialize, so Initialize can read the window size, as
        /// DungeonLoad does. The screen then becomes the top.
        /// </summary>
        public void AddScreen(Screen screen)
        {
            Helpers.WriteLog(string.Format("AddScreen: {0}", screen.ToString()));
            screen.SetScreenManager(this);
            screen.Initialize();
            screens.Add(screen);
        }

        ///<summary>Removes a specific screen.</summary>
        public void RemoveScreen(Screen screen)
        {
            // Removes immediately, without the Exited call the Update sweep makes.
            screens.Remove(screen);
        }

        ///<summary>Removes a screen by its Type.</summary>
        public void RemoveScreen(Type screenType)
        {
            // Only calls KillScreen on every screen of that exact type; the list entry stays until
            // Update's sweep removes it.
            for (int i = 0; i < screens.Count; i++)
            {
                if (screens[i].GetType() == screenType)
                {
                    screens[i].KillScreen();
                }
            }
        }

        /// <summary>
        /// Like RemoveScreen(Type), this asks screens to end and leaves removal to Update's sweep.
        /// </summary>
        public void KillAllScreens()
        {
            for (int i = 0; i < screens.Count; i++)
            {
                if (screens[i] != null)
                {
                    screens[i].KillScreen();
                }
            }
        }

        public void ExitScreenViaCount(int count)
        {
            // Walks from the top of the stack downward, calling ExitScreen.
            count = Math.Min(count, screens.Count);
            for (int i = screens.Count - 1; i >= screens.Count - count; i--)
            {
                if (screens[i] != null)
                {
                    screens[i].ExitScreen();
                }
            }
        }

        /// <summary>
        /// Returns the top screen's type name, or "NULL" when the list is empty. Update uses it to
        /// avoid stacking a second debug screen.
        /// </summary>
        public string GetTopscreenName()
        {
            //try queue stuff, catch not allow returning
            try
            {
                if (screens != null && screens.Count > 0)
                {
                    return screens[screens.Count - 1].GetType().Name;
                }
            }
            catch { }

            return "NULL";
        }

        /// <summary>
        /// Matches on the short type name only, so two types with the same name in different
        /// namespaces both match.
        /// </summary>
        public bool GetScreenInStack(string name)
        {
            //try queue stuff, catch not allow returning
            try
            {
                if (screens != null && screens.Count > 0)
                {
                    for (int i = 0; i < screens.Count; i++)
                    {
                        if (screens[i].GetType().Name == name) { return true; }
                    }
                }
            }
            catch { }

            return false;
        }

        public void Update(int elapsedTime)
        {
            App.DispatchEvents();
            // A window that its events closed (F10, the close button) has no GL context to draw.
            if (!App.IsOpen) return;
            InputManager.Update(elapsedTime, this);
            // elapsedTime is in milliseconds and worldTimer in seconds; a 16 ms frame adds 0.016.
            Globals.worldTimer += elapsedTime * 0.001f;

            // Input goes only to the top screen, only once its Transition has reached 1 and only
            // while the window has focus. Screens beneath still update but read no input.
            if (screens.Count > 0 && screens[screens.Count - 1] != null && screens[screens.Count - 1].Transition >= 1 && focused)
            {
                //do input only for top screen if transition has finished
                screens[screens.Count - 1].UpdateInput(elapsedTime);

            }

            for (int i = 0; i < screens.Count; i++)
            {
                if (screens[i] != null)
                {
                    screens[i].Update(elapsedTime);
                }
            }

            //Debug menu handling
            if (InputManager.PressKey(SFML.Window.Keyboard.Key.F11))
            {
                // A debug menu is only blocked when it is already on top; one lower in the stack
                // does not prevent adding another.
                if (GetTopscreenName() != "DebugMenu")
                {
                    AddScreen(new DebugMenu());
                }
            }

            //Debug console handling
            if (InputManager.PressKey(SFML.Window.Keyboard.Key.Tilde))
            {
                if (GetTopscreenName() != "DebugConsole")
                {
                    AddScreen(new DebugConsole());
                }
            }

            //remove all pending screens
            for (int i = screens.Count - 1; i >= 0; i--)
            {
                // The sweep runs from the top index down, so RemoveAt does not shift screens not
                // yet visited. Exited runs just before each removal.
                if (screens[i] != null && screens[i].State == ScreenState.Deactivated)
                {
                    screens[i].Exited();
                    screens.RemoveAt(i);
                }
            }


            //InputManager reset to internal
            InputManager.UpdateDone();
            // Drawing is driven from here, so one Update call produces one complete frame.
            Draw(elapsedTime);
        }

        public void Draw(int elapsedTime)
        {
            App.Clear(new Color(0, 0, 0));
            try
            {
                // A failure starting the 3D pass is ignored and the screens' Draw3D calls still
                // run.
                DrawManager.Start3D();
            }
            catch { }
            // The 3D pass runs for all non-Deactivated screens from bottom to top, before any 2D
            // drawing.
            for (int i = 0; i < screens.Count; i++)
            {
                if (screens[i].State != ScreenState.Deactivated)
                {
                    screens[i].Draw3D(elapsedTime);
                }
            }

            // Saves OpenGL state around SFML's 2D drawing so it is not disturbed by the raw 3D
            // pass.
            app.PushGLStates();
            for (int i = 0; i < screens.Count; i++)
            {
                if (screens[i].State != ScreenState.Deactivated)
                {
                    screens[i].Draw2D(elapsedTime);
                }
            }

            // The cursor is drawn after every screen, so it sits above all of them.
            CursorManager.Draw(elapsedTime);

            app.PopGLStates();

            app.Display();
        }

        /// <summary>
        /// Static handler that closes whichever window raised the event when F10 is pressed,
        /// regardless of the top screen.
        /// </summary>
        private static void OnKeyPressed(object sender, KeyEventArgs e)
        {
            Window app = (Window)sender;
            if (e.Code == Keyboard.Key.F10)
                app.Close();
        }
    }
}
