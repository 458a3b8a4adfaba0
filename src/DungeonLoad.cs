/*
 * Shows a centred "WAIT" text for one frame and then replaces itself with a new Universescape
 * world screen. Draw2D raises readyToStartLoading only after the text has been drawn, so the world
 * is built on the following Update. The word therefore reaches the window before construction
 * blocks the loop. startedLoading keeps the swap from running a second time.
 */
using SFML.Graphics;
using SFML.Window;
using SFML.System;
using SFML.Audio;

namespace privalia
{
    public class DungeonLoad : Screen
    {
        private Text loadtext;

        private bool readyToStartLoading = false;
        private bool startedLoading = false;


        public DungeonLoad() : base() { }

        public override void Initialize()
        {
            Vector2f middle = new Vector2f(Screenmanager.App.Size.X / 2, Screenmanager.App.Size.Y / 2);
            loadtext = new Text("WAIT", TextManager.GetFont(Fonts.squib), 70);
            // Centring the origin on the text bounds makes the position below the text's centre
            // rather than its top-left corner.
            loadtext.Origin = new Vector2f(loadtext.GetLocalBounds().Width / 2, loadtext.GetLocalBounds().Height / 2);
            loadtext.Position = middle;

            base.Initialize();
        }

        public override void Update(int elapsedTime)
        {
            if (readyToStartLoading && !startedLoading)
            {
                startedLoading = true;
                Universescape world = new Universescape();

                Globals.universescape = world;

                Screenmanager.RemoveScreen(this);
                Screenmanager.AddScreen(world);
            }

            base.Update(elapsedTime);
        }

        public override void Draw2D(int elapsedTime)
        {
            DrawManager.Draw(this.loadtext);

            base.Draw2D(elapsedTime);

            // Set after the first draw, so the next Update begins the load.
            readyToStartLoading = true;
        }
    }
}
