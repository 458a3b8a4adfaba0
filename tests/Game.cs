// The shared game: one ScreenManager with a real window, started as Game1.Go starts it, and the
// helpers the tests drive it with (real X input through xdotool, frame pumping, pixel reads).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using SFML.Audio;
using SFML.System;
using SFML.Window;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace privalia.Tests
{
    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<Game> { }

    /// <summary> An empty screen to stand under the screens a test drives. </summary>
    public class Blank : Screen
    {
        public bool DrawnClosed;
        public override void Draw3D(int elapsedTime) { DrawnClosed |= !Globals.screenManager.App.IsOpen; }
    }

    /// <summary> Counts the turns of the entity it is given to. </summary>
    public class Probe : Component
    {
        public int Turns;
        public override void UpdateTurn(Entity ent, bool force) { Turns++; }
    }

    public class Game
    {
        public static ScreenManager SM;
        public static string Settings, Wid;
        public static List<bool[]> LoadPips = new List<bool[]>();

        public Game()
        {
            string dir = Path.GetDirectoryName(new Uri(typeof(Game).Assembly.CodeBase).LocalPath);
            while (!Directory.Exists(Path.Combine(dir, "base"))) dir = Path.GetDirectoryName(dir);
            Directory.SetCurrentDirectory(dir);
            // tests.runsettings points HOME at a folder of the tests' own (Mono reads HOME once, at
            // start), so the tests never touch the user's settings; each run starts without any.
            Settings = StorageManager.GetSettingsDirectory();
            Assert.Contains("privalia-tests-home", Settings);
            foreach (string f in Directory.GetFiles(Settings)) File.Delete(f);
            foreach (string pattern in new[] { "privalia-mod-*", "privalia-crash-*" })
                foreach (string d in Directory.GetDirectories(Path.GetTempPath(), pattern)) Directory.Delete(d, true);
            // Xvfb (as xvfb-run starts it) resets whenever its last client leaves, and refuses
            // connections meanwhile; SFML opens and closes its display at start and aborts the
            // process when a connection is refused. A connection held here keeps it from resetting.
            for (int i = 0; i < 50 && (display = XOpenDisplay(null)) == IntPtr.Zero; i++) Thread.Sleep(200);
            Helpers.WriteLog("Starting game.", true);
            Globals.Initialize();
            Globals.optionsData = StorageManager.LoadOptions();
            SM = new ScreenManager(new[] { "-width", "1024", "-height", "768", "-fullscreen", "0" });
            SM.AddScreen(new LoadScreen());
            // What the load screen shows frame by frame: which of its six pips are white.
            for (int i = 0; i < 600 && Top == "LoadScreen"; i++)
            {
                var f = Frame();
                LoadPips.Add(Enumerable.Range(0, 6).Select(k => f.At(462 + 19 * k, 384).All(b => b > 240)).ToArray());
            }
            Assert.Equal("Titlescreen", Top);
            Wid = Out("search --name ^Privalia$");
            X("windowfocus " + Wid);
        }

        public static string Top => SM.GetTopscreenName();

        public static Screen TopScreen => Field<List<Screen>>(SM, "screens").Last();

        /// <summary> Waits for the top screen's transition to end, after which it takes input. </summary>
        public static void Settle() => Until(() => TopScreen.State == ScreenState.Active);

        public static void Pump(int frames = 1)
        {
            for (int i = 0; i < frames; i++) SM.Update(16);
        }

        public static void Until(Func<bool> done, int maxFrames = 300)
        {
            for (int i = 0; i < maxFrames && !done(); i++) { Pump(); Thread.Sleep(1); }
            Assert.True(done(), "condition not reached; top screen " + Top);
        }

        /// <summary> Runs xdotool with the given arguments and waits for it. </summary>
        public static void X(string args)
        {
            using (var p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
                p.WaitForExit();
        }

        static IntPtr display;
        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(string name);

        public static string Out(string args)
        {
            var psi = new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                string s = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return s.Trim();
            }
        }

        /// <summary> The game's name of an X key (keysym). </summary>
        static Keyboard.Key Sf(string keysym)
        {
            if (keysym.Length == 1)
                return char.IsDigit(keysym[0]) ? Keyboard.Key.Num0 + (keysym[0] - '0') : Keyboard.Key.A + (char.ToLower(keysym[0]) - 'a');
            var names = new Dictionary<string, string> {
                { "space", "Space" }, { "grave", "Tilde" }, { "equal", "Equal" }, { "minus", "Dash" }, { "Control_L", "LControl" } };
            return (Keyboard.Key)Enum.Parse(typeof(Keyboard.Key), names.ContainsKey(keysym) ? names[keysym] : keysym);
        }

        /// <summary> Sends a key down or up and pumps frames until the game's keyboard reads it so. </summary>
        public static void KeyState(string keysym, bool down)
        {
            X((down ? "keydown " : "keyup ") + keysym);
            for (int i = 0; i < 100 && Keyboard.IsKeyPressed(Sf(keysym)) != down; i++) Thread.Sleep(2);
            Pump();
        }

        /// <summary> Presses and releases an X key (keysym name), pumping frames while it is down and after. </summary>
        public static void Key(string keysym, int held = 2)
        {
            KeyState(keysym, true);
            Pump(held - 1);
            KeyState(keysym, false);
            Pump();
        }

        public static void Type(string text)
        {
            foreach (char c in text) Key(c == ' ' ? "space" : c.ToString());
        }

        public static void MoveMouse(int x, int y)
        {
            X(string.Format("mousemove {0} {1}", x, y));
            for (int i = 0; i < 100 && Mouse.GetPosition(SM.App) != new Vector2i(x, y); i++) Thread.Sleep(2);
            Pump(2);
        }

        public static void Button(bool down, int frames = 2)
        {
            X(down ? "mousedown 1" : "mouseup 1");
            for (int i = 0; i < 100 && Mouse.IsButtonPressed(Mouse.Button.Left) != down; i++) Thread.Sleep(2);
            Pump(frames);
        }

        public static void Click(int x, int y)
        {
            MoveMouse(x, y);
            Button(true);
            Button(false);
        }

        /// <summary> Turns the mouse wheel (button 4 up, 5 down); the game sees it as a window event. </summary>
        public static void Wheel(int button)
        {
            X("click " + button);
            Thread.Sleep(50);
            Pump();
        }

        /// <summary> Puts the stack into a fresh state: everything swept, then the given screen on top. </summary>
        public static T Show<T>(T screen) where T : Screen
        {
            SM.KillAllScreens();
            Pump();
            SM.AddScreen(screen);
            Settle();
            return screen;
        }

        /// <summary> A new game in the dungeon, reached as a player would reach it. </summary>
        public static Universescape NewGame()
        {
            Show(new Titlescreen());
            Key("Return");
            Until(() => Top == "Universescape");
            Settle();
            return Globals.universescape;
        }

        /// <summary>
        /// Repaints the current level from rows ('.' floor, '-' shallow, '~' deep, '#' wall; all
        /// else wall), undiscovered, with only the player and the stairs left; PathFinder then
        /// searches the level's own tiles.
        /// </summary>
        public static TerrainTile[,] Paint(params string[] rows)
        {
            var u = Globals.universescape;
            var t = u.GetDungeon.GetTiles;
            for (int x = 0; x < t.GetLength(0); x++)
                for (int y = 0; y < t.GetLength(1); y++)
                {
                    char c = y < rows.Length && x < rows[y].Length ? rows[y][x] : '#';
                    t[x, y].SetPassable(c != '#');
                    t[x, y].SetWater(c == '-' ? Liquid.waterShallow : c == '~' ? Liquid.waterDeep : Liquid.none);
                    t[x, y].SetDiscovered(false);
                }
            PathFinder.tiles = t;
            u.GetEntities.RemoveRange(2, u.GetEntities.Count - 2);
            return t;
        }

        /// <summary> A dry room from (2,2) to (20,12), the player at (5,5), the stairs at (20,12). </summary>
        public static TerrainTile[,] Arena()
        {
            var t = Paint(Enumerable.Range(0, 13).Select(y => y < 2 ? "" : "##" + new string('.', 19)).ToArray());
            Globals.universescape.GetEntities[0].SetGridPosition(new Vector2i(5, 5));
            Globals.universescape.GetEntities[1].SetGridPosition(new Vector2i(20, 12));
            return t;
        }

        /// <summary> A clone of the item template with that name, placed on a tile of the level. </summary>
        public static Entity Put(string name, int x, int y)
        {
            var e = (Entity)Globals.universescape.GetFactory.GetItemTemplates.First(t => t.GetName == name).Clone();
            e.SetGridPosition(new Vector2i(x, y));
            Globals.universescape.GetEntities.Add(e);
            return e;
        }

        public static int Inventory(Universescape u) => Field<System.Collections.IList>(u.GetEntities[0], "inventoryButtons").Count;

        /// <summary> A probe entity in the level that counts the turns. </summary>
        public static Probe Watch()
        {
            var probe = new Probe();
            var e = new Entity(new Vector3f());
            e.SetSprite("actor");
            e.GetComponents.Add(probe);
            Globals.universescape.GetEntities.Add(e);
            return probe;
        }

        /// <summary>
        /// Runs a second ScreenManager (its own window, made from args and the settings file as at
        /// start), then closes it and hands the globals back to the shared game.
        /// </summary>
        public static void Second(string[] args, Action<ScreenManager> act)
        {
            var options = Globals.optionsData;
            var sm = new ScreenManager(args);
            try { act(sm); }
            finally
            {
                if (sm.App.IsOpen) sm.App.Close();
                sm.App.Dispose();
                Globals.screenManager = SM;
                Globals.optionsData = options;
                SM.App.SetActive();
                X("windowfocus " + Wid);
                Pump(2);
            }
        }

        /// <summary> Renders one frame and returns it as RGB bytes, row 0 at the top. </summary>
        public static Shot Frame(bool pump = true)
        {
            if (pump) Pump();
            int w = (int)SM.App.Size.X, h = (int)SM.App.Size.Y;
            var px = new byte[w * h * 4];
            glReadBuffer(0x0405); // GL_BACK keeps the frame just shown
            glReadPixels(0, 0, w, h, 0x1908, 0x1401, px); // GL_RGBA, GL_UNSIGNED_BYTE
            return new Shot { W = w, H = h, Px = px };
        }

        [DllImport("libGL.so.1")] static extern void glReadBuffer(uint mode);
        [DllImport("libGL.so.1")] static extern void glReadPixels(int x, int y, int w, int h, uint format, uint type, byte[] pixels);

        public class Shot
        {
            public int W, H;
            public byte[] Px;

            public byte[] At(int x, int y)
            {
                int i = ((H - 1 - y) * W + x) * 4;
                return new[] { Px[i], Px[i + 1], Px[i + 2] };
            }

            public bool Lit(int x, int y) => At(x, y).Any(b => b > 60);

            /// <summary> Lit pixels in the rectangle. </summary>
            public int Count(int x0, int y0, int x1, int y1, Func<byte[], bool> test = null)
            {
                int n = 0;
                for (int y = Math.Max(0, y0); y < Math.Min(H, y1); y++)
                    for (int x = Math.Max(0, x0); x < Math.Min(W, x1); x++)
                        if (test == null ? Lit(x, y) : test(At(x, y))) n++;
                return n;
            }

            /// <summary> The bands of rows holding lit pixels in the rectangle (gaps under 4 rows, as over an i, joined). </summary>
            public List<int[]> Bands(int x0, int y0, int x1, int y1)
            {
                var bands = new List<int[]>();
                for (int y = Math.Max(0, y0); y < Math.Min(H, y1); y++)
                {
                    if (Count(x0, y, x1, y + 1) == 0) continue;
                    if (bands.Count > 0 && bands[bands.Count - 1][1] >= y - 4) bands[bands.Count - 1][1] = y;
                    else bands.Add(new[] { y, y });
                }
                return bands;
            }

            /// <summary> The columns from the leftmost to the rightmost lit pixel in the rectangle. </summary>
            public int Extent(int x0, int y0, int x1, int y1)
            {
                int min = int.MaxValue, max = -1;
                for (int y = Math.Max(0, y0); y < Math.Min(H, y1); y++)
                    for (int x = Math.Max(0, x0); x < Math.Min(W, x1); x++)
                        if (Lit(x, y)) { min = Math.Min(min, x); max = Math.Max(max, x); }
                return max < 0 ? 0 : max - min + 1;
            }
        }

        /// <summary> A private field of the game's own objects, read for observation. </summary>
        public static T Field<T>(object o, string name)
        {
            var t = o as Type ?? o.GetType();
            FieldInfo f = null;
            for (; f == null && t != null; t = t.BaseType)
                f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            return (T)f.GetValue(o is Type ? null : o);
        }

        /// <summary> Forgets what the sound pool played so far, so Played sees only later sounds. </summary>
        public static void QuietSounds()
        {
            var pool = Field<Sound[]>(typeof(AudioManager), "soundArray");
            for (int i = 0; i < pool.Length; i++)
            {
                pool[i].Dispose();
                pool[i] = new Sound();
            }
        }

        /// <summary> True when a sound of the cue went into AudioManager's pool since QuietSounds. </summary>
        public static bool Played(string cue)
        {
            var pool = Field<Sound[]>(typeof(AudioManager), "soundArray");
            var buffers = Field<SoundBuffer[]>(typeof(AudioManager), "soundBuffer");
            var c = AudioManager.soundcues.First(s => s.CueName == cue);
            return pool.Any(s => s.SoundBuffer != null && c.CueHistory.Any(i => i >= 0 && buffers[i] == s.SoundBuffer));
        }
    }
}
