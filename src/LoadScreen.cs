/*
 * Runs six loading steps in a fixed order, one step per update-and-draw cycle, and shows a row of
 * six grey bars that turn white as each step completes. UpdateInput starts the current step only
 * after the screen's transition has reached 1. Draw2D then marks that step finished, and the next
 * UpdateInput whitens its bar and advances loadIndex, so a frame is drawn between steps. When
 * every step is done, the screen exits, enables the mouse cursor, sets the window title and adds
 * the title screen.
 */
using System;
using SFML.Window;
using SFML.Graphics;
using SFML.System;
using SFML.Audio;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics;

namespace privalia
{
    /// <summary>
    /// Class to load details for the game.
    /// </summary>
    class LoadScreen : Screen
    {
        #region TYPE_DEFINITIONS

        /// <summary>
        /// Inner class for carrying load dictionary info.
        /// </summary>
        private class loadEvent
        {
            public bool StartedLoad;
            public bool FinishedLoad;

            public event EventHandler<EventArgs> loadFunction;

            /// <summary>
            /// Quick function to execute the loading routine.
            /// </summary>
            public void DoLoad()
            {
                // Runs every handler subscribed to loadFunction; the constructor subscribes one
                // per entry, and the call returns only after that loading step has run.
                loadFunction(null, null);
            }
        }

        #endregion

        private const int TOTALEVENTS = 6;
        private const int PIPSIZE = 15;
        private const int PIPGAP = 4;

        private loadEvent[] loadEvents;
        private int loadIndex;

        private Texture blankTexture;
        private Sprite[] backSprite;
        private Sprite frontSprite;

        public LoadScreen()
        {
            //Base game assets are always loaded, at the moment.
            Globals.contentFolders = new string[1] { "base" };

            blankTexture = new Texture(Helpers.ContentPath(new string[] { "base", "textures" }, "blank.png"));

            //Start building several '|' bars in a row.
            int windowWidth = (int)Globals.screenManager.App.Size.X;
            int windowHeight = (int)Globals.screenManager.App.Size.Y;
            backSprite = new Sprite[TOTALEVENTS];
            for (int i = 0; i < backSprite.Length; i++)
            {
                backSprite[i] = new Sprite(blankTexture);
                // Width of the whole row is 6 × (15 + 4) = 114. In an 800×600 window, bar 0 starts
                // at x = 400 − 57 = 343, bar 5 at 343 + 5 × 19 = 438, and every bar sits at y =
                // 300 − 7.5 = 292.5.
                int totalBarWidth = (TOTALEVENTS) * (PIPSIZE + PIPGAP);
                backSprite[i].Position = new Vector2f(windowWidth / 2f - totalBarWidth / 2f + (i * (PIPSIZE + PIPGAP)), windowHeight / 2f - PIPSIZE / 2f);
                backSprite[i].Color = new Color(64, 64, 64);
            }

            frontSprite = new Sprite(blankTexture);

            //This order is important.
            loadEvents = new loadEvent[TOTALEVENTS];
            for (int i = 0; i < loadEvents.Length; i++)
            {
                loadEvents[i] = new loadEvent();
            }

            // The indices fix the loading order. OnLoadOthers at index 5 calls
            // CursorManager.Initialize, which builds its sprite through DrawManager.MakeSprite, so
            // it comes after DrawManager.LoadAssets at index 2. The title lookup in UpdateInput
            // comes after the language is loaded at index 0.
            loadEvents[0].loadFunction += OnLoadLanguage;
            loadEvents[1].loadFunction += OnLoadFonts;
            loadEvents[2].loadFunction += OnLoadTextures;
            loadEvents[3].loadFunction += OnLoadSound;
            loadEvents[4].loadFunction += OnLoadMusic;
            loadEvents[5].loadFunction += OnLoadOthers;
        }

        private void OnLoadLanguage(object sender, EventArgs e)
        {
            Globals.language = Localization.GetUserLanguage();
            Localization.LoadLanguage(Globals.contentFolders, Globals.language);
        }

        private void OnLoadFonts(object sender, EventArgs e)
        {
            TextManager.LoadFonts(Globals.contentFolders);
        }

        private void OnLoadSound(object sender, EventArgs e)
        {
            AudioManager.LoadAssets(Globals.contentFolders);
        }

        private void OnLoadTextures(object sender, EventArgs e)
        {
            DrawManager.LoadAssets(Globals.contentFolders);
        }

        private void OnLoadMusic(object sender, EventArgs e)
        {
            MusicManager.LoadAssets(Globals.contentFolders);
        }

        private void OnLoadOthers(object sender, EventArgs e)
        {
            ParticleManager.Initialize();
            CursorManager.Initialize();
        }

        public override void UpdateInput(int elapsedTime)
        {
            // No step starts while the screen is still transitioning on, so the grey bars are
            // fully shown before the first load runs.
            if (Transition < 1)
            {
                return;
            }

            // True once loadIndex reaches 6, after the last bar has turned white; returning at the
            // end keeps loadEvents from being indexed past its end.
            if (loadIndex > loadEvents.Length - 1)
            {
                ExitScreen();
                CursorManager.SetDrawMouseCursor(true);

                DrawManager.Initialize3D();

                Screenmanager.App.SetTitle(Localization.Get("gametitle"));
                Helpers.AddLogSysInfo();
                Helpers.WriteLog("Loadscreen done. Starting game...");
                Screenmanager.AddScreen(new Titlescreen());
                return;
            }

            loadEvent currentLoad = loadEvents[loadIndex];
            if (!currentLoad.StartedLoad)
            {
                // The load runs synchronously here. FinishedLoad stays false until Draw2D has run
                // once, so the bar stays grey for at least that draw.
                currentLoad.DoLoad();
                currentLoad.StartedLoad = true;
            }
            else
            {
                if (currentLoad.StartedLoad && currentLoad.FinishedLoad)
                {
                    //This bar is done, make it obvious.
                    backSprite[loadIndex].Color = new Color(255, 255, 255);

                    //Move to the next load entry.
                    loadIndex++;
                }

            }
        }

        public override void Draw2D(int elapsedTime)
        {
            if (loadIndex <= loadEvents.Length - 1)
            {
                //If the load screen made it here, the current event has been 'drawn'. Going forward,
                //the next event shouldn't ever be recalled once it begins.
                if (loadEvents[loadIndex].StartedLoad)
                {
                    // Completion is marked in the draw pass rather than in UpdateInput, which
                    // keeps the steps one draw apart; an entry that has not started yet is left
                    // alone.
                    loadEvents[loadIndex].FinishedLoad = true;
                }
            }

            for (int i = 0; i < backSprite.Length; i++)
            {
                DrawManager.Draw(backSprite[i]);
            }
        }


    }
}
