// The game played end to end, driven through its own screens with real X input.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SFML.Graphics;
using SFML.System;
using SFML.Window;
using Xunit;
using static privalia.Tests.Game;

namespace privalia.Tests
{
    /// <summary>
    /// Plays the running shared game end to end: tests show a screen or start a new game, feed
    /// keys, clicks, wheel turns and focus changes, then check the screen stack's top, the sounds
    /// played, entity state and pixel counts in captured frames. Window-size, restart-prompt and
    /// quit checks run inside a second screen manager built from command-line arguments. The crash
    /// test launches a copy of the game as its own process, answers its message boxes, and receives
    /// its report through the one-message SMTP receiver. Because every test shares one game, most
    /// begin by showing a screen or starting a new game rather than relying on the last test's
    /// state.
    /// </summary>
    [Collection("game")]
    public class PlayTests
    {
        /// <summary>
        /// A pixel counts as white only when every channel is above 240, so (255, 250, 245) counts
        /// and (255, 240, 255) does not.
        /// </summary>
        static bool White(byte[] c) => c.All(b => b > 240);

        [Fact]
        public void LoadScreenLoadsInOrderWithSixPipsThenTitle()
        {
            // The shared game recorded its own start: the pips of each frame of the load screen.
            Assert.All(LoadPips, pips => Assert.True(pips.SkipWhile(p => p).All(p => !p), "pips turn white from the left"));
            // The number of white pips in each recorded frame; the assertion above already
            // requires white pips to form an unbroken run from the left, so [T,T,F] passes and
            // [T,F,T] fails.
            var white = LoadPips.Select(pips => pips.Count(p => p)).ToList();
            // Distinct keeps first-appearance order, so the counts must first appear as exactly 0,
            // 1, 2 … 6, with no count skipped.
            Assert.Equal(Enumerable.Range(0, 7), white.Distinct());
            // The counts must also never fall, so a pip never goes back to dark once lit.
            Assert.Equal(white.OrderBy(n => n), white);
            Assert.NotEqual("", Wid);
            // The start-up log is read from the settings folder that the game writes to.
            string log = File.ReadAllText(Path.Combine(Settings, "log.txt"));
            var steps = new[] { "Starting game", "AddScreen: privalia.LoadScreen", "loading language: en", "Font: loaded",
                "Texture: loaded", "AudioManager: loaded", "MusicManager: loaded", "Loadscreen done", "AddScreen: privalia.Titlescreen" };
            // Each step's first position in the log; a step that was never logged gives -1.
            var at = steps.Select(s => log.IndexOf(s)).ToArray();
            Assert.DoesNotContain(-1, at);
            // The positions must already be ascending, so the steps were logged in the listed
            // order: the load screen finishes before the title screen is added.
            Assert.Equal(at.OrderBy(i => i), at);
        }

        [Fact]
        public void CommandLineOverridesSizeModeFramerateSoundAndPosition()
        {
            // Every overridable option is passed at once; the lambda checks the window and options
            // of the screen manager started with those arguments.
            Second(new[] { "-width", "800", "-height", "600", "-fullscreen", "0", "-framerate", "30", "-sound", "0", "-x", "100", "-y", "50" }, sm =>
            {
                Assert.Equal(new uint[] { 800, 600 }, new[] { sm.App.Size.X, sm.App.Size.Y });
                Assert.Equal(new Vector2i(100, 50), sm.App.Position);
                Assert.False(Globals.optionsData.fullscreen);
                Assert.Equal(30, Globals.optionsData.framelimit);
                // With -sound 0, a click played after the record is cleared must not show up as
                // played.
                QuietSounds();
                AudioManager.PlaySound("click");
                Assert.False(Played("click"));
            });
        }

        [Fact]
        public void SettingsFileIsWrittenWhenMissingAndSetsTheWindow()
        {
            string file = Path.Combine(Settings, "settings.txt");
            // Deleting the settings file makes the next start write a fresh one.
            File.Delete(file);
            // A fresh install opens at the desktop's size, as the settings file it writes says.
            Second(new[] { "-fullscreen", "0" }, sm => Assert.Equal(VideoMode.DesktopMode.Width, sm.App.Size.X));
            // The written file pads each key to a column before its value, here the desktop width.
            Assert.Contains("videoWidth          " + VideoMode.DesktopMode.Width, File.ReadAllText(file));
            // A requested size of 5000 by 4000 is not used; the window opens at 1024 by 768
            // instead.
            File.WriteAllText(file, "videowidth 5000\nvideoheight 4000\nfullscreen false\n");
            Second(new string[0], sm => Assert.Equal(new uint[] { 1024, 768 }, new[] { sm.App.Size.X, sm.App.Size.Y }));
            // Keys match regardless of case, CRLF endings and tab separators are accepted, and
            // screenposy is absent, so y stays 0 while x becomes 30.
            File.WriteAllText(file, "videowidth 640\r\nVIDEOHEIGHT\t480\nfullscreen false\nscreenposx 30\n");
            Second(new string[0], sm =>
            {
                Assert.Equal(new uint[] { 640, 480 }, new[] { sm.App.Size.X, sm.App.Size.Y });
                Assert.Equal(new Vector2i(30, 0), sm.App.Position);
            });
        }

        [Theory]
        [InlineData("key")]
        [InlineData("click")]
        public void TitleScreenPlaysIntroAndEnterOrClickStartsTheDungeon(string how)
        {
            QuietSounds();
            Show(new Titlescreen());
            Assert.True(Played("guitar_intro"));
            // More than 5000 white pixels in the middle band means the title text was drawn.
            Assert.True(Frame().Count(100, 300, 924, 460, White) > 5000, "title drawn");
            MoveMouse(900, 700);
            // The start input is held down while the check runs, so DungeonLoad is on top and its
            // WAIT text is visible before the release.
            if (how == "key") KeyState("Return", true);
            else Button(true, 1);
            Assert.Equal("DungeonLoad", Top);
            Assert.True(Frame(false).Count(400, 330, 624, 440, White) > 500, "WAIT drawn");
            if (how == "key") KeyState("Return", false);
            else Button(false);
            // Only after the key or button is released does the dungeon screen reach the top.
            Until(() => Top == "Universescape");
        }

        [Fact]
        public void DungeonIsDrawnWithLevelHealthAndTheFingers()
        {
            var u = NewGame();
            // The level grid is 48 tiles wide and 32 tall.
            Assert.Equal(48, u.GetDungeon.GetTiles.GetLength(0));
            Assert.Equal(32, u.GetDungeon.GetTiles.GetLength(1));
            var f = Frame();
            // A pixel with low red, high green and low blue belongs to the player; more than 50
            // such pixels must appear anywhere in the frame.
            Assert.True(f.Count(0, 0, f.W, f.H, c => c[0] < 150 && c[1] > 200 && c[2] < 150) > 50, "the player is drawn");
            Assert.True(f.Count(700, 0, 1024, 50) > 100, "level text");
            Assert.True(f.Count(0, 0, 300, 45) > 100, "health text");
            // The three finger templates are the starting inventory, one button each.
            Assert.Equal(3, Inventory(u));
            for (int i = 0; i < 3; i++)
                Assert.Equal(new byte[] { 90, 76, 67 }, f.At(32, 77 + 36 * i));
            var tiles = u.GetDungeon.GetTiles;
            var p = u.GetEntities[0].GetGridPosition;
            // The player's tile is discovered while some other tile is not, so the map starts only
            // partly revealed.
            Assert.True(tiles[p.X, p.Y].GetDiscovered);
            Assert.Contains(tiles.Cast<TerrainTile>(), t => !t.GetDiscovered);
        }

        [Fact]
        public void ArrowsMoveOntoPassableTilesAndAdvanceTurns()
        {
            var u = NewGame();
            var t = Arena();
            var p = (Player)u.GetEntities[0];
            var probe = Watch();
            // The player starts at (5,5) and "Up" raises y, so the tiles above become shallow
            // water and then deep water, and the tile to the left becomes wall.
            t[5, 6].SetWater(Liquid.waterShallow);
            t[5, 7].SetWater(Liquid.waterDeep);
            t[4, 5].SetPassable(false);
            int mana = p.GetMana;
            // Each row gives the key, the expected position afterwards, and the sound; a null
            // sound marks a key that must take no turn. Left into the wall at (4,5) leaves the
            // player in place, while space waits in place and still takes a turn.
            var steps = new[] {
                new { key = "Up", x = 5, y = 6, sound = "shallow" }, new { key = "Up", x = 5, y = 7, sound = "swim" },
                new { key = "Down", x = 5, y = 6, sound = "shallow" }, new { key = "Down", x = 5, y = 5, sound = "footstep" },
                new { key = "Left", x = 5, y = 5, sound = (string)null }, new { key = "space", x = 5, y = 5, sound = "footstep" } };
            // The turn count rises only for moves that played a sound, so after the six keys the
            // probe must show five turns.
            int turns = 0;
            foreach (var s in steps)
            {
                QuietSounds();
                Key(s.key);
                Assert.Equal(new Vector2i(s.x, s.y), p.GetGridPosition);
                if (s.sound != null) { turns++; Assert.True(Played(s.sound), s.sound); }
                Assert.Equal(turns, probe.Turns);
            }
            // Across those five turns the player's mana falls by exactly one.
            Assert.Equal(mana - 1, p.GetMana);
            // (13,5) is eight tiles from (5,5); one step right to (6,5) brings it within sight and
            // marks it discovered.
            Assert.False(t[13, 5].GetDiscovered);
            Key("Right");
            Assert.True(t[13, 5].GetDiscovered);
        }

        [Fact]
        public void WalkingOntoAnItemPicksItUpAndClickingItUsesIt()
        {
            var u = NewGame();
            Arena();
            // The scroll is placed directly right of the player's start, so one Right step lands
            // on it.
            var scroll = Put("Scroll", 6, 5);
            QuietSounds();
            Key("Right");
            Assert.True(Played("get"));
            Pump();
            Assert.DoesNotContain(scroll, u.GetEntities);
            // The three fingers plus the scroll make four inventory entries.
            Assert.Equal(4, Inventory(u));
            var probe = Watch();
            // A fixed seed makes the scroll's random effect repeatable.
            Helpers.random = new Random(3);
            QuietSounds();
            // Buttons are 36 pixels tall starting at y 50, so 50 + 3·36 + 15 = 173 is the middle
            // of the fourth button, which holds the scroll.
            Click(90, 50 + 3 * 36 + 15);
            MoveMouse(900, 700);
            Assert.True(Played("laser"));
            Assert.Equal(3, Inventory(u));
            Assert.Equal(1, probe.Turns);
            // Using the scroll takes one turn, removes it from the inventory and moves the player
            // off (6,5).
            Assert.NotEqual(new Vector2i(6, 5), u.GetEntities[0].GetGridPosition);
        }

        [Fact]
        public void PawnClosesInAndBurstsIntoGasThatKillsThenEnterRestarts()
        {
            var u = NewGame();
            Arena();
            var p = u.GetEntities[0];
            // The pawn starts four tiles right of the player at (5,5) and closes in by one tile
            // per waited turn.
            var pawn = Put("Pawn", 9, 5);
            Key("space");
            Assert.Equal(new Vector2i(8, 5), pawn.GetGridPosition);
            Key("space");
            QuietSounds();
            // On the third wait the pawn reaches (6,5), next to the player, and bursts: it is
            // removed and leaves a GasManager with at least three clouds.
            Key("space");
            Assert.Equal(new Vector2i(6, 5), pawn.GetGridPosition);
            Assert.True(Played("burst"));
            Assert.DoesNotContain(pawn, u.GetEntities);
            Assert.Contains(u.GetEntities, e => e is GasManager);
            int clouds = u.GetEntities.Count(e => e is Gas);
            Assert.True(clouds >= 3);
            // The player keeps waiting, for up to 30 turns or until the dungeon screen is no
            // longer on top; by then the gas has spread and the player's health has reached zero.
            for (int i = 0; i < 30 && Top == "Universescape"; i++) Key("space");
            Assert.True(u.GetEntities.Count(e => e is Gas) > clouds);
            Assert.True(p.GetHealth <= 0);
            Until(() => Top == "DeathScreen");
            Settle();
            // A fresh DeathScreen in an 800 by 600 window must keep the bottom of its "anykey"
            // prompt inside the window height.
            Second(new[] { "-width", "800", "-height", "600", "-fullscreen", "0" }, sm =>
            {
                var death = new DeathScreen();
                sm.AddScreen(death);
                var prompt = Field<Text>(death, "anykey").GetGlobalBounds();
                Assert.True(prompt.Top + prompt.Height <= 600, "the restart prompt shows in an 800x600 window");
            });
            // Return on the shared game's death screen starts a new game whose player begins with
            // 5 health.
            Key("Return");
            Until(() => Top == "Universescape");
            Assert.NotSame(u, Globals.universescape);
            Assert.Equal(5, Globals.universescape.GetEntities[0].GetHealth);
        }

        [Fact]
        public void StairsDescendToNewLevelsAndLevelTenIsVictory()
        {
            var u = NewGame();
            Arena();
            // Entity 1 is the stairs; moving it to (6,5) puts them one Right step from the player.
            u.GetEntities[1].SetGridPosition(new Vector2i(6, 5));
            var before = u.GetDungeon;
            QuietSounds();
            Key("Right");
            Assert.True(Played("stairs"));
            // More than 2000 white pixels in the middle band means the DESCENDING text is shown
            // while the next level loads.
            Assert.True(Frame().Count(100, 300, 924, 470, White) > 2000, "DESCENDING drawn");
            Until(() => u.GetDungeonLevel == 2 && u.GetDungeon != before);
            // Once level 2 is in place, the band holds no white pixels at all, so the text is
            // gone.
            Assert.Equal(0, Frame().Count(100, 300, 924, 470, White));
            var p = u.GetEntities[0];
            // The new level never starts the player on its stairs, which is what lets the loop
            // detect each descent.
            Assert.NotEqual(p.GetGridPosition, u.GetEntities[1].GetGridPosition);
            // For levels 3 through 9, the player is dropped onto the stairs directly, and the test
            // waits for the level number to rise and the player to land off the new stairs.
            for (int level = 3; level < 10; level++)
            {
                p.SetGridPosition(u.GetEntities[1].GetGridPosition);
                Until(() => u.GetDungeonLevel == level && p.GetGridPosition != u.GetEntities[1].GetGridPosition);
            }
            QuietSounds();
            // Stepping onto the stairs from level 9 is the tenth descent; it brings up the
            // VictoryScreen with the intro music instead of another level.
            p.SetGridPosition(u.GetEntities[1].GetGridPosition);
            Until(() => Top == "VictoryScreen");
            Assert.True(Played("guitar_intro"));
            Settle();
            Key("Return");
            Until(() => Top == "Universescape");
            // Return on the victory screen starts over at level 1.
            Assert.Equal(1, Globals.universescape.GetDungeonLevel);
        }

        [Fact]
        public void EscapePausesF5RestartsF10Quits()
        {
            var u = NewGame();
            // Escape pauses the game, and a second Escape returns to the same Universescape
            // object.
            Key("Escape");
            Assert.Equal("PauseScreen", Top);
            Key("Escape");
            Until(() => Top == "Universescape");
            Assert.Same(u, Globals.universescape);
            // Pressing F5 from the pause screen builds a new game.
            Key("Escape");
            Key("F5");
            Until(() => Top == "Universescape");
            Assert.NotSame(u, Globals.universescape);
            u = Globals.universescape;
            Settle();
            // F5 pressed in the dungeon itself also builds a new game.
            Key("F5");
            Until(() => Top == "Universescape");
            Assert.NotSame(u, Globals.universescape);
            Second(new[] { "-width", "640", "-height", "480", "-fullscreen", "0" }, sm =>
            {
                var blank = new Blank();
                sm.AddScreen(blank);
                X("windowfocus " + Out("search --name .Engine$"));
                X("key F10");
                // The test allows up to fifty 16 ms updates for F10 to close the second window.
                for (int i = 0; i < 50 && sm.App.IsOpen; i++) sm.Update(16);
                Assert.False(sm.App.IsOpen);
                Assert.False(blank.DrawnClosed);
            });
            // Closing the second window leaves the shared game's window open.
            Assert.True(SM.App.IsOpen);
        }

        [Fact]
        public void CameraPansZoomsTurnsAndResets()
        {
            // The camera is read from the dungeon's private "camera" field.
            var cam = Field<Camera>(NewGame().GetDungeon, "camera");
            var start = cam.Position;
            // With Control held, w and a pan the camera: three presses of w lower Y and three
            // presses of a raise X.
            X("keydown Control_L");
            Key("w", 3);
            Assert.True(cam.Position.Y < start.Y);
            Key("a", 3);
            Assert.True(cam.Position.X > start.X);
            X("keyup Control_L");
            float z = cam.Position.Z;
            // "equal" raises Z and "minus" lowers it, three presses each.
            Key("equal", 3);
            Assert.True(cam.Position.Z > z);
            z = cam.Position.Z;
            Key("minus", 3);
            Assert.True(cam.Position.Z < z);
            // A Control drag from (500,500) to (560,480) moves 60 pixels right and 20 up. This
            // turns Z to 60 degrees and tilts X from 90 to 70, one degree per pixel.
            MoveMouse(500, 500);
            X("keydown Control_L");
            MoveMouse(560, 480);
            X("keyup Control_L");
            Pump();
            Assert.Equal(60, cam.Angle.Z, 1);
            Assert.Equal(70, cam.Angle.X, 1);
            // BackSpace followed by 20 updates returns X to 90 and Z to a whole turn, which is
            // checked modulo 360.
            Key("BackSpace");
            Pump(20);
            Assert.Equal(90, cam.Angle.X, 1);
            Assert.Equal(0, cam.Angle.Z % 360, 1);
        }

        [Theory]
        [InlineData("1", "Blank")]
        [InlineData("2", "SoundViewer")]
        [InlineData("3", "SpriteViewer")]
        [InlineData("4", "JoystickViewer")]
        [InlineData("Escape", "Blank")]
        [InlineData("F11", "Blank")]
        [InlineData("click", "SoundViewer")]
        public void DebugMenuOpensItsToolsAndCloses(string input, string top)
        {
            Show(new Blank());
            MoveMouse(900, 700);
            // F11 opens the DebugMenu over the Blank screen. Keys 1 to 4 open its tools, Escape
            // and F11 close it back to Blank, and a click at (400,90) opens the SoundViewer.
            Key("F11");
            Until(() => Top == "DebugMenu");
            Settle();
            if (input == "click") Click(400, 90);
            else Key(input);
            Until(() => Top == top, 30);
        }

        [Fact]
        public void SoundViewerListsPlaysAndFiltersCues()
        {
            Show(new SoundViewer());
            MoveMouse(1000, 10);
            var f = Frame();
            // Below y 48 there must be one text band per sound cue.
            Assert.Equal(AudioManager.soundcues.Length, f.Bands(20, 48, 1024, 768).Count);
            // Down selects and plays burst, and Up plays whoosh; space then replays the selected
            // cue, which is whoosh again.
            var plays = new[] { new[] { "Down", "burst" }, new[] { "Up", "whoosh" }, new[] { "space", "whoosh" } };
            foreach (var p in plays)
            {
                QuietSounds();
                Key(p[0]);
                Assert.True(Played(p[1]), p[1]);
            }
            // List rows are 24 pixels apart starting near y 60, so y 324 is the row that plays
            // stairs.
            MoveMouse(120, 60 + 24 * 11);
            QuietSounds();
            Click(120, 60 + 24 * 11);
            Assert.True(Played("stairs"));
            MoveMouse(1000, 10);
            // Typing "foot" leaves one row, and its label is at least as wide as "footstep (2)",
            // less 3 pixels.
            Type("foot");
            f = Frame();
            Assert.Single(f.Bands(20, 48, 1024, 768));
            Assert.True(f.Extent(20, 48, 1024, 768) >= TextManager.GetStringWidth("footstep (2)", Fonts.Default, 19) - 3, "label shows the count");
            QuietSounds();
            // In the narrowed list, Down plays the only remaining cue.
            Key("Down");
            Assert.True(Played("footstep"));
        }

        [Fact]
        public void SpriteViewerListsHoversScrollsAndFilters()
        {
            var sv = Show(new SpriteViewer());
            MoveMouse(1000, 740);
            var f = Frame();
            var rows = f.Bands(0, 40, 1024, 700);
            Assert.True(rows.Count >= 2);
            // The viewer has one button per sprite name.
            Assert.Equal(DrawManager.GetSpriteNames.Length, Field<MenuButton[]>(sv, "buttons").Length);
            var b = Field<MenuButton[]>(sv, "buttons").First(m => m.name == "stairs");
            int x = b.PositionX + 5, y = b.PositionY + 5;
            // The band 30 to 75 pixels below the stairs button's corner is counted idle first;
            // hovering must add more than 50 drawn pixels there.
            int idle = f.Count(x, y + 30, x + 150, y + 75);
            MoveMouse(x, y);
            Assert.True(Frame().Count(x, y + 30, x + 150, y + 75) > idle + 50, "size and place shown");
            MoveMouse(1000, 740);
            // Five wheel notches move the rows so that the first row shown sits about 100 pixels
            // above where the second row was, within 2 pixels either way.
            Wheel(5);
            f = Frame();
            Assert.InRange(f.Bands(0, 40, 1024, 700)[0][0], rows[1][0] - 102, rows[1][0] - 98);
            Type("water");
            f = Frame();
            Assert.Single(f.Bands(0, 40, 1024, 700));
            // "water" leaves two buttons, which fit in a single row.
            Assert.Equal(2, Field<MenuButton[]>(sv, "buttons").Length);
        }

        [Fact]
        public void JoystickViewerShowsEightDisconnectedSlots()
        {
            Show(new JoystickViewer());
            MoveMouse(1010, 5);
            var f = Frame();
            float w = TextManager.GetStringWidth("DISCONNECTED", Fonts.Default, 19);
            // Slots are 150 pixels apart from x 50. In each of the first six, the drawn text must
            // be within 8 pixels narrower or 2 wider than "DISCONNECTED".
            for (int i = 0; i < 6; i++)
                Assert.InRange(f.Extent(50 + 150 * i, 80, 199 + 150 * i, 104), w - 8, w + 2);
            Assert.Equal(16, f.Bands(50, 165, 190, 768).Count);
        }

        [Fact]
        public void DebugConsoleShowsNumberedLinesErrorsInRedAndScrolls()
        {
            Show(new Blank());
            MoveMouse(1010, 5);
            // The error is logged before the console opens, so it is the newest line.
            Helpers.WriteLogError("console test error");
            Key("grave");
            Until(() => Top == "DebugConsole");
            // Red here means a strong red channel with green and blue both between 100 and 160.
            Func<byte[], bool> red = c => c[0] > 200 && c[1] > 100 && c[1] < 160 && c[2] > 100 && c[2] < 160;
            // Despite its name, redTop returns the lowest row with any red pixel right of the
            // line-number column. It returns 0 when there is none.
            Func<Shot, int> redTop = s => Enumerable.Range(0, s.H).LastOrDefault(y => s.Count(60, y, s.W, y + 1, red) > 0);
            var f = Frame();
            int r = redTop(f);
            // The error's last red row sits near the bottom, between y 660 and 730, with a line
            // number in the column left of x 55 just above it.
            Assert.InRange(r, 660, 730);
            Assert.True(f.Count(0, r - 20, 55, r) > 10, "line number");
            // One Up moves the text down by about 48 pixels (45 to 51), and End brings it back to
            // exactly the same row.
            Key("Up", 1);
            Assert.InRange(redTop(Frame()), r + 45, r + 51);
            Key("End");
            Assert.Equal(r, redTop(Frame()));
            Key("Home");
            f = Frame();
            Assert.NotEqual(r, redTop(f));
            // After Home, the first line number starts between y 50 and 60.
            int top = f.Bands(0, 0, 55, 768)[0][0];
            Assert.InRange(top, 50, 60);
            // "c" lifts the lines by 20 to 24 pixels, and four wheel notches then leave them 24 to
            // 28 pixels below the Home position.
            Key("c");
            Assert.InRange(Frame().Bands(0, 0, 55, 768)[0][0], top - 24, top - 20);
            Wheel(4);
            Assert.InRange(Frame().Bands(0, 0, 55, 768)[0][0], top + 24, top + 28);
            Key("grave");
            Until(() => Top == "Blank");
        }

        [Fact]
        public void FilterBoxEditsTypedText()
        {
            var sv = Show(new SoundViewer());
            var box = Field<TextBox>(sv, "filterBox");
            MoveMouse(1000, 10);
            // Typing "step", then Home, then "foot" inserts at the start, giving "footstep".
            Type("step");
            Key("Home");
            Type("foot");
            Assert.Equal("footstep", box.FinalString);
            Key("End");
            // From the end of "footstep" (cursor at 8), three Lefts put the cursor at 5, and
            // Delete removes the 't' after it, giving "footsep".
            Key("Left"); Key("Left"); Key("Left");
            Key("Delete");
            Assert.Equal("footsep", box.FinalString);
            // BackSpace removes the 's' before the cursor, giving "footep" with the cursor at 4.
            // "st" restores "footstep", and End plus "s" gives "footsteps".
            Key("BackSpace");
            Type("st");
            Key("End");
            Type("s");
            Assert.Equal("footsteps", box.FinalString);
            // This is the screen point of character 4 in a size-22 copy of the text. Clicking just
            // right of it and 12 pixels down puts the cursor before that character, so "x" lands
            // after "foot".
            var pos = new Text(box.FinalString, TextManager.GetFont(Fonts.Default), 22).FindCharacterPos(4) + box.Position;
            Click((int)pos.X + 1, (int)pos.Y + 12);
            Type("x");
            Assert.Equal("footxsteps", box.FinalString);
            // The Windows Forms clipboard needs a single-threaded apartment, so the text is set on
            // an STA thread that is joined before pasting.
            var t = new Thread(() => System.Windows.Forms.Clipboard.SetText("stairs"));
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            X("keydown Control_L");
            Key("v");
            X("keyup Control_L");
            Pump();
            // After Control+V the box holds exactly the clipboard text, so the paste replaces the
            // contents rather than inserting at the cursor.
            Assert.Equal("stairs", box.FinalString);
            Assert.True(Frame().Count(100, 10, 400, 40) > 50, "typed text drawn");
        }

        [Fact]
        public void LosingFocusSilencesSoundsAndRegainingRestoresThem()
        {
            Show(new Blank());
            // The private static soundArray is the pool of sounds; the first one with a buffer is
            // the one just played.
            var pool = Field<SFML.Audio.Sound[]>(typeof(AudioManager), "soundArray");
            try
            {
                // Focus is taken away first and then given back. With focus the played sound's
                // volume equals the options' sound volume, and without focus it is 0. The finally
                // block ends with the game window focused again for later tests.
                foreach (bool focus in new[] { false, true })
                {
                    X("windowfocus " + (focus ? Wid : "0"));
                    Until(() => AudioManager.SystemVolumeModifier == (focus ? 1 : 0), 100);
                    QuietSounds();
                    AudioManager.PlaySound("guitar_intro");
                    Assert.Equal(focus ? Globals.optionsData.soundVolume : 0, pool.First(s => s.SoundBuffer != null).Volume);
                }
            }
            finally { X("windowfocus " + Wid); }
        }

        [Fact]
        public void CrashIsWrittenToTheFirstFreeFileAndMailedOnYes()
        {
            // The game is copied to a folder without base/, so it crashes while loading; its own
            // config is kept, with the mail server moved to this test's port.
            string bin = Path.GetDirectoryName(new Uri(typeof(Game1).Assembly.CodeBase).LocalPath);
            // The folder is named by this process's id, so parallel runs do not collide.
            string dir = Path.Combine(Path.GetTempPath(), "privalia-crash-" + Process.GetCurrentProcess().Id);
            string home = Path.Combine(dir, "home"), settings = Path.Combine(home, "My Games", "privalia");
            Directory.CreateDirectory(settings);
            // Only the executable and two libraries are copied, so there is no base folder and
            // loading crashes.
            foreach (string file in new[] { "privalia.exe", "SFML.dll", "Newtonsoft.Json.dll" })
                File.Copy(Path.Combine(bin, file), Path.Combine(dir, file), true);
            // Because crash0000.txt already exists, the report must go to crash0001.txt and leave
            // the older file untouched.
            File.WriteAllText(Path.Combine(settings, "crash0000.txt"), "older crash");
            // Port 0 lets the system choose a free port, which is then written into the copied
            // config in place of 2525.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            string config = File.ReadAllText(Path.Combine(bin, "privalia.exe.config"));
            Assert.Contains("\"2525\"", config);
            File.WriteAllText(Path.Combine(dir, "privalia.exe.config"), config.Replace("\"2525\"", "\"" + port + "\""));
            string mail = null;
            // If the receiver throws, the error is swallowed and mail stays null, so the first
            // Answer runs out of tries and fails the test.
            new Thread(() => { try { mail = Smtp(listener); } catch { } }) { IsBackground = true }.Start();
            // Setting HOME inside the temp folder makes the crashed game use the settings folder
            // prepared above.
            var psi = new ProcessStartInfo("mono", "privalia.exe") { UseShellExecute = false, WorkingDirectory = dir };
            psi.EnvironmentVariables["HOME"] = home;
            using (var game = Process.Start(psi))
            {
                try
                {
                    // Enter is pressed on the "Catastrophic" box until the mail arrives, and later
                    // on "Message sent" until the process exits.
                    Answer("Catastrophic", () => mail != null);
                    Assert.Equal("older crash", File.ReadAllText(Path.Combine(settings, "crash0000.txt")));
                    Assert.Contains("blank.png", File.ReadAllText(Path.Combine(settings, "crash0001.txt")));
                    Assert.Contains("crash]", mail);
                    Assert.Contains("blank.png", mail);
                    Answer("^Message.sent$", () => game.HasExited);
                }
                finally
                {
                    // Whether the test passed or failed, the game is killed if still running, the
                    // port is freed, and focus goes back to the shared game.
                    if (!game.HasExited) game.Kill();
                    listener.Stop();
                    X("windowfocus " + Wid);
                }
            }
        }

        /// <summary> Answers the game's message box of that title with Enter (its Yes) until done holds. </summary>
        static void Answer(string title, Func<bool> done)
        {
            // Up to 60 tries of about 300 ms each, plus 100 ms whenever a box is found, before the
            // final assertion fails with the title.
            for (int i = 0; i < 60 && !done(); i++)
            {
                // Only the first matching window is used; an empty result means the box is not up
                // yet.
                string box = Out("search --onlyvisible --name " + title).Split('\n')[0];
                if (box != "") { X("windowfocus " + box); Thread.Sleep(100); X("key Return"); }
                Thread.Sleep(300);
            }
            Assert.True(done(), title);
        }

        /// <summary> A one-message SMTP receiver; returns the message's header and body. </summary>
        static string Smtp(TcpListener listener)
        {
            // Only one connection is accepted, and its client, stream, reader and writer are
            // disposed when the method returns.
            using (var client = listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            using (var r = new StreamReader(stream))
            using (var w = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" })
            {
                var data = new System.Text.StringBuilder();
                // The greeting is sent first. Every command gets 250 except DATA and QUIT, and
                // commands are compared in upper case, so lower-case commands work too.
                w.WriteLine("220 test");
                for (string line; (line = r.ReadLine()) != null;)
                {
                    string cmd = line.ToUpperInvariant();
                    if (cmd.StartsWith("DATA"))
                    {
                        w.WriteLine("354 go on");
                        while ((line = r.ReadLine()) != null && line != ".") data.AppendLine(line);
                        w.WriteLine("250 ok");
                    }
                    else if (cmd.StartsWith("QUIT")) { w.WriteLine("221 bye"); break; }
                    else w.WriteLine("250 ok");
                }
                // If the client disconnects without QUIT, ReadLine returns null, and whatever data
                // arrived is still returned.
                return data.ToString();
            }
        }
    }
}
