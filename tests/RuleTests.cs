// The rules the game rests on: level generation, paths and sight, the loaders' parsing, text entry
// and layout, the screen stack and the components' turns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SFML.Graphics;
using SFML.System;
using Xunit;
using static privalia.Tests.Game;

namespace privalia.Tests
{
    /// <summary>
    /// Checks the game's rules directly rather than through menus: generated level shape, path
    /// finding, line of sight, the text loaders for sprites, fonts, sounds, music, strings and
    /// settings, item templates, text box editing, text alignment and wrapping, the screen stack,
    /// and how items and monsters act in a turn. Rule tests paint a small tile map or set up an
    /// arena in the shared game's level, place entities, then call UpdateTurn or fire a component
    /// and check positions, health and removal marks. Loader tests build a throwaway content folder
    /// with Mod, load it after base, and reload base alone in a finally block so later tests see
    /// the usual assets.
    /// </summary>
    [Collection("game")]
    public class RuleTests
    {
        static Universescape Level()
        {
            // The current level is reused; a new game starts only when none exists.
            return Globals.universescape ?? NewGame();
        }

        /// <summary> A content folder of its own: pairs of relative path and text. </summary>
        static string Mod(params string[] files)
        {
            // A GUID makes each content folder unique, so tests never see each other's files.
            string dir = Path.Combine(Path.GetTempPath(), "privalia-mod-" + Guid.NewGuid().ToString("N"));
            // Arguments must come in pairs of path and text; an odd count makes files[i + 1] go
            // out of range.
            for (int i = 0; i < files.Length; i += 2)
            {
                string path = Path.Combine(dir, files[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // A null text copies the same relative file from base, so ("textures/sheet01.tga",
                // null) copies base/textures/sheet01.tga.
                if (files[i + 1] != null) File.WriteAllText(path, files[i + 1]);
                else File.Copy(Path.Combine("base", files[i]), path);
            }
            return dir;
        }

        static Vector2i V(int x, int y) { return new Vector2i(x, y); }

        [Fact]
        public void MapGeneratorMakesAClosedLevelOfTheConfiguredSize()
        {
            Level();
            // The random generator is seeded with 1, so the same level is generated on every run.
            Helpers.random = new Random(1);
            var t = new MapGenerator().GenerateDungeon();
            var json = new jsonreader("base/data/mapgen.json");
            int w = t.GetLength(0), h = t.GetLength(1);
            // The width and height come from the MAPWIDTH and MAPHEIGHT keys in mapgen.json.
            Assert.Equal(json.GetKeyInt("MAPWIDTH"), w);
            Assert.Equal(json.GetKeyInt("MAPHEIGHT"), h);
            var open = new List<Vector2i>();
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++)
                {
                    // Each tile in the generated grid must agree with the path finder's grid on
                    // whether it can be walked.
                    Assert.Equal(t[x, y].GetPassable, PathFinder.tiles[x, y].GetPassable);
                    // Walls never hold liquid, and every floor tile lies inside the outer ring, so
                    // the level is closed.
                    if (!t[x, y].GetPassable) { Assert.Equal(Liquid.none, t[x, y].GetLiquid); continue; }
                    Assert.True(x > 0 && y > 0 && x < w - 1 && y < h - 1, "the border is wall");
                    open.Add(V(x, y));
                }
            Assert.NotEmpty(open);
        }

        [Fact]
        public void FindPathWalksTheMazeAndFailsWithoutARoute()
        {
            Level();
            Paint("#########",
                  "#...#...#",
                  "#.#.#.#.#",
                  "#.#...#.#",
                  "#######.#",
                  "#.#######");
            var path = new List<Vector2i>();
            // The path is a linked list; following next from the start collects every node,
            // including both ends.
            for (var c = PathFinder.FindPath(1, 1, 7, 1, false); c != null; c = c.next) path.Add(V(c.posX, c.posY));
            // The route runs right to (3,1), down to (3,3), right to (5,3), up to (5,1), and right
            // to (7,1): eleven nodes, going around both inner walls.
            Assert.Equal(new[] { V(1, 1), V(2, 1), V(3, 1), V(3, 2), V(3, 3), V(4, 3), V(5, 3), V(5, 2), V(5, 1), V(6, 1), V(7, 1) }, path);
            Assert.True(PathFinder.FindPathCost(1, 1, 7, 1, false) > 0);
            // No path is returned when start and goal are the same, when the goal (x 60) is off
            // the map, or when the goal (1,5) has no route to it. An unreachable goal also costs
            // 0.
            Assert.Null(PathFinder.FindPath(1, 1, 1, 1, false));
            Assert.Null(PathFinder.FindPath(1, 1, 60, 1, false));
            Assert.Null(PathFinder.FindPath(1, 1, 1, 5, false));
            Assert.Equal(0, PathFinder.FindPathCost(1, 1, 1, 5, false));
        }

        [Theory]
        [InlineData(1, 1, 5, 1, true)]
        [InlineData(1, 3, 1, 1, true)]
        [InlineData(1, 2, 5, 2, false)]
        [InlineData(1, 1, 5, 3, false)]
        [InlineData(1, 1, 0, 1, true)]
        [InlineData(3, 3, 3, 2, true)]
        [InlineData(1, 1, -1, 1, false)]
        public void PathClearTestsEveryTileOnTheLineShortOfTheEnd(int x0, int y0, int x1, int y1, bool clear)
        {
            Level();
            Paint("#######", "#.....#", "#..#..#", "#.....#");
            // The pillar is at (3,2). A row-2 line from (1,2) to (5,2) crosses it, and so does the
            // diagonal from (1,1) to (5,3). A line ending on a wall, such as (0,1) or the pillar
            // itself, is clear because the last tile is not tested. Going to (-1,1) crosses the
            // wall at (0,1) before the end, so it is blocked.
            Assert.Equal(clear, PathFinder.PathClear(x0, y0, x1, y1));
        }

        [Fact]
        public void ClosestUnblockedTileIsTheTileItselfOrTheNearestFloor()
        {
            Level();
            var t = Paint("#######", "#.....#", "#..#..#", "#.....#");
            Vector2i v;
            // The inputs are in pixels at 16 per tile, so (83,57) is inside floor tile (5,3),
            // which is returned as is.
            Assert.True(PathFinder.GetClosestUnblockedTileToPosition(5 * 16 + 3, 3 * 16 + 9, out v));
            Assert.Equal(V(5, 3), v);
            // Pixel (48,32) is the pillar tile (3,2), so the answer is a floor tile one step away
            // (squared distance 1).
            Assert.True(PathFinder.GetClosestUnblockedTileToPosition(3 * 16, 2 * 16, out v));
            Assert.True(t[v.X, v.Y].GetPassable);
            Assert.Equal(1, Helpers.GetDistanceSquared(3, 2, v.X, v.Y));
            // In the repainted map the search starts from tile (1,1) and still reaches the floor
            // tile at (30,25), at the end of a row of 30 walls.
            Paint(Enumerable.Repeat("", 25).Concat(new[] { new string('#', 30) + "." }).ToArray());
            Assert.True(PathFinder.GetClosestUnblockedTileToPosition(16, 16, out v));
            Assert.Equal(V(30, 25), v);
        }

        [Fact]
        public void FreeTilesNeedDryFloorAndRandomEmptyTileUsesEveryRoomiestSpot()
        {
            Level();
            var t = Paint("##########",
                          "#....#...#",
                          "#....#...#",
                          "#....#.~.#");
            // A tile is free only when its whole 3×3 block is dry floor. In the left room only
            // (2,2) and (3,2) qualify; the right room's centre (7,2) is excluded because the water
            // at (7,3) is in its block.
            var free = DungeonHelpers.GetFreeTiles(Helpers.surroundingNineway);
            Assert.Equal(new[] { V(2, 2), V(3, 2) }, free);
            var picks = new HashSet<Vector2i>();
            // Over thirty seeds, the random pick must land on every free tile and on nothing else.
            for (int seed = 0; seed < 30; seed++)
            {
                Helpers.random = new Random(seed);
                picks.Add(DungeonHelpers.FindRandomEmptyTile());
                // Each stairs candidate must have its 2×2 block, to the right and below, made of
                // dry floor.
                var s = DungeonHelpers.FindStairsCandidate(V(2, 2));
                foreach (var d in new[] { V(0, 0), V(1, 0), V(0, 1), V(1, 1) })
                    Assert.True(t[s.X + d.X, s.Y + d.Y].GetPassable && t[s.X + d.X, s.Y + d.Y].GetLiquid == Liquid.none);
            }
            Assert.Equal(free, picks.OrderBy(p => p.X).ToArray());
        }

        [Fact]
        public void LineOfSightDiscoversSeenFloorAndTheWallsBesideIt()
        {
            Level();
            var t = Paint("############",
                          "#..........#",
                          "#..........#",
                          "#....#.....#",
                          "#..........#");
            // The viewer is at (2,3) with range 8, and the pillar is at (5,3).
            DungeonHelpers.UpdateLOS(2, 3, 8);
            Assert.True(t[4, 3].GetDiscovered);
            Assert.True(t[5, 3].GetDiscovered, "a wall beside seen floor");
            Assert.True(t[0, 0].GetDiscovered);
            // (7,3) is hidden behind the pillar. (9,1), 7 across and 2 up, is in range, while
            // (10,1), 8 across and 2 up, is not.
            Assert.False(t[7, 3].GetDiscovered, "behind the pillar");
            Assert.True(t[9, 1].GetDiscovered);
            Assert.False(t[10, 1].GetDiscovered, "out of range");
        }

        [Fact]
        public void TexturesTxtAddsAndOverridesSpritesAndSkipsBadLines()
        {
            // The comment line is skipped. The sprite name is the first word, the last four
            // numbers are the rectangle, and the sheet name in between may contain a space. Mixed
            // spaces and tabs are accepted. A line with three numbers, or one naming a missing
            // sheet, is skipped.
            string mod = Mod("textures.txt", "// mod sprites\nstairs other sheet 8 8 16 16\nnewsprite sheet01  1 2\t 3 4\nbroken sheet01 1 2 3\nlost nosuchfile 1 2 3 4\n",
                "textures/sheet01.tga", null);
            File.Copy("base/textures/sheet01.tga", Path.Combine(mod, "textures", "other sheet.tga"));
            int count = DrawManager.GetSpriteNames.Length;
            try
            {
                DrawManager.LoadAssets(new[] { "base", mod });
                var s = DrawManager.GetSpriteData("stairs");
                Assert.Equal(new[] { 8, 8, 16, 16 }, new[] { s.StartX, s.StartY, s.Width, s.Height });
                Assert.NotNull(DrawManager.GetImage("other sheet"));
                Assert.Equal(new IntRect(1, 2, 3, 4), DrawManager.GetSpriteTextureRect("newsprite"));
                Assert.Null(DrawManager.GetSpriteData("broken"));
                Assert.Null(DrawManager.GetSpriteData("lost"));
                // stairs is overridden in place, so newsprite is the only name added.
                Assert.Equal(count + 1, DrawManager.GetSpriteNames.Length);
            }
            finally { DrawManager.LoadAssets(new[] { "base" }); }
        }

        [Fact]
        public void FontsTxtReplacesAFontByKeyAndSkipsFontsThatFailToLoad()
        {
            // Default is pointed at a font file copied from base, while extra names a file that
            // fails to load and is dropped.
            string mod = Mod("fonts.txt", "Default LiberationSansNarrow-Bold.ttf\nextra nosuch.ttf\n", "fonts/LiberationSansNarrow-Bold.ttf", null);
            Func<float> width = () => TextManager.GetStringWidth("Privalia", Fonts.Default, 30);
            float plain = width();
            try
            {
                TextManager.LoadFonts(new[] { "base", mod });
                Assert.NotEqual(plain, width());
                // After the swap, Default measures the same as squib.
                Assert.Equal(TextManager.GetStringWidth("Privalia", Fonts.squib, 30), width());
            }
            finally { TextManager.LoadFonts(new[] { "base" }); }
        }

        [Fact]
        public void SoundsTxtBlocksOverrideByNameAndABrokenFileIsSkipped()
        {
            // Each block is a name with its sounds in braces; // comments and blank lines are
            // ignored. ghost names a sound that does not exist.
            string good = Mod("sounds.txt", "footstep {\n get // one sound now\n}\ntrio {\nfootstep1\n\nfootstep2\nget\n}\nghost { nosuchsound }\n");
            // The unclosed broken block makes this whole file fail, so its click override is not
            // applied either.
            string bad = Mod("sounds.txt", "click { get }\nbroken { get\n");
            int count = AudioManager.soundcues.Length;
            int foot = Array.FindIndex(AudioManager.soundcues, c => c.CueName == "footstep");
            try
            {
                AudioManager.LoadAssets(new[] { "base", good, bad });
                var cues = AudioManager.soundcues;
                // trio and ghost are added, while footstep is overridden at its old index.
                Assert.Equal(count + 2, cues.Length);
                Assert.Equal(new[] { "get" }, cues[foot].Sounds);
                Assert.Equal(new[] { "footstep1", "footstep2", "get" }, cues.First(c => c.CueName == "trio").Sounds);
                Assert.Equal(new[] { "click" }, cues.First(c => c.CueName == "click").Sounds);
                // Playing ghost logs a message that names it.
                AudioManager.PlaySound("ghost");
                Assert.Contains("ghost", Globals.debugMessages.Last());
                // A cue of several sounds plays each once per round, in a new order each round.
                var trio = cues.First(c => c.CueName == "trio");
                Helpers.random = new Random(5);
                var played = new List<int>();
                // CueHistory[PlayHistory] holds the index of the sound just played.
                for (int i = 0; i < 32; i++)
                {
                    AudioManager.PlaySound("trio");
                    played.Add(trio.CueHistory[trio.PlayHistory]);
                }
                // From the third play on, each group of three plays must use all three sounds, and
                // the groups must not all share one order.
                var rounds = Enumerable.Range(0, 10).Select(r => string.Join(",", played.Skip(2 + 3 * r).Take(3))).ToList();
                Assert.All(rounds, r => Assert.Equal(3, r.Split(',').Distinct().Count()));
                Assert.True(rounds.Distinct().Count() > 1);
            }
            finally { AudioManager.LoadAssets(new[] { "base" }); }
        }

        [Fact]
        public void MusicTxtDropsTracksThatFailToLoadAndLaterFoldersOverride()
        {
            string mod = Mod("music.txt", "theme nosuchtrack\nextra theme\n");
            try
            {
                MusicManager.LoadAssets(new[] { "base", mod });
                int before = Globals.debugMessages.Count;
                // No log message names "EXTRA" while it plays, and theme is reported not found.
                // The mod's theme entry replaced base's, and because its track failed to load, no
                // theme is left.
                MusicManager.PlayMusic("EXTRA");
                MusicManager.PlayMusic("theme");
                MusicManager.KillAllMusic();
                var log = Globals.debugMessages.Skip(before).ToList();
                Assert.DoesNotContain(log, m => m.Contains("\"EXTRA\""));
                Assert.Contains(log, m => m.Contains("\"theme\" not found"));
            }
            finally { MusicManager.LoadAssets(new[] { "base" }); }
        }

        [Fact]
        public void StringsCsvSplitsAtTheFirstCommaAndTheLastFileWins()
        {
            // A comment line and a blank line are skipped. Each entry splits at its first comma,
            // so "Privalia, again" keeps its comma. A literal \n becomes a newline, and the later
            // dup wins.
            string mod = Mod("strings/en/strings.csv", "// comment\n\"gametitle\",\"Privalia, again\"\r\n\"two\",\"line\\nbreak\"\n\n\"dup\",\"first\"\n\"dup\",\"second\"\n");
            try
            {
                Localization.LoadLanguage(new[] { "base", mod }, "en");
                Assert.Equal("Privalia, again", Localization.Get("gametitle"));
                Assert.Equal("line\nbreak", Localization.Get("two"));
                Assert.Equal("second", Localization.Get("dup"));
                // A missing key comes back as "ERR: " followed by the key.
                Assert.Equal("ERR: none", Localization.Get("none"));
                // Loading from a folder that does not exist keeps the strings already loaded.
                Localization.LoadLanguage(new[] { "nosuchfolder" }, "en");
                Assert.Equal("second", Localization.Get("dup"));
            }
            finally { Localization.LoadLanguage(new[] { "base" }, "en"); }
        }

        [Fact]
        public void SettingsFileRoundTripsAndKeepsDefaultsForBadValues()
        {
            var saved = Globals.optionsData;
            try
            {
                // Every field is set away from its default, so a lost field shows up in the round
                // trip.
                Globals.optionsData = new OptionsData { videoWidth = 800, videoHeight = 500, fullscreen = true, vSync = false, musicVolume = 5,
                    soundVolume = 6, soundEnabled = false, screenPosX = 7, screenPosY = 8, framelimit = 9, playerCount = 2, isNetbookMode = true };
                Assert.True(OptionsManager.WriteConfigFile());
                var r = OptionsManager.ReadConfigFile();
                Assert.Equal(new object[] { 800, 500, true, false, 5, 6, false, 7, 8, 9, 2, true },
                    new object[] { r.videoWidth, r.videoHeight, r.fullscreen, r.vSync, r.musicVolume, r.soundVolume, r.soundEnabled, r.screenPosX, r.screenPosY,
                        r.framelimit, r.playerCount, r.isNetbookMode });
                // A bad number, a bad boolean, and two values on one line all keep the defaults.
                // Keys are matched regardless of case, leading tabs are allowed, and an unknown
                // key is ignored.
                File.WriteAllText(Path.Combine(Settings, "settings.txt"), "videowidth abc\nfullscreen maybe\nVSYNC false\n\tsoundvolume\t55\nmusicvolume 7 8\nbogus\n");
                r = OptionsManager.ReadConfigFile();
                var d = new OptionsData();
                Assert.Equal(new object[] { d.videoWidth, d.fullscreen, false, 55, d.musicVolume },
                    new object[] { r.videoWidth, r.fullscreen, r.vSync, r.soundVolume, r.musicVolume });
            }
            finally
            {
                // The real options are restored and written back, so the settings file is left as
                // other tests expect.
                Globals.optionsData = saved;
                OptionsManager.WriteConfigFile();
            }
        }

        [Fact]
        public void ItemJsonBuildsTypedComponentsAndThePoolLeavesOutFingers()
        {
            var pawn = new jsonreader("base/data/items/pawn.json").ParseEntity();
            Assert.Equal("Pawn", pawn.GetName);
            // The pawn's components are built in file order, so its CDeath is at index 2 and
            // carries the gasburst effect.
            Assert.Equal(new[] { typeof(CPawnMove), typeof(CPawnAttack), typeof(CDeath), typeof(CGasBurst) }, pawn.GetComponents.Select(c => c.GetType()));
            Assert.Equal("gasburst", ((CDeath)pawn.GetComponents[2]).effect);
            var orb = new jsonreader("base/data/items/orb.json").ParseEntity().GetComponents;
            Assert.Equal(4, orb.OfType<CThrowable>().Single().distance);
            Assert.Equal("createwall", orb.OfType<CThrowHit>().Single().effect);
            Assert.Equal("createwall", orb.OfType<CInventoryUse>().Single().effect);
            // finger_teleport's CItemPool value is true.
            Assert.True(new jsonreader("base/data/items/finger_teleport.json").ParseEntity().GetComponents.OfType<CItemPool>().Single().value);
            var factory = new EntityFactory();
            // Of the seven item templates, only the glass orb, pawn, rook and scroll are in the
            // random pool, so no finger template is among them.
            Assert.Equal(7, factory.GetItemTemplates.Length);
            Assert.Equal(new[] { "Glass orb", "Pawn", "Rook", "Scroll" }, factory.GetItemPoolTemplates.Select(e => e.GetName).OrderBy(n => n));
        }

        /// <summary>
        /// A bare screen hosting a single TextBox at (100,300) with size 22; it forwards input
        /// updates and drawing to the box.
        /// </summary>
        class BoxScreen : Screen
        {
            public TextBox Box = new TextBox(new Vector2f(100, 300), Fonts.Default, 22);
            public override void UpdateInput(int elapsedTime) { Box.Update(elapsedTime); }
            public override void Draw2D(int elapsedTime) { Box.Draw(elapsedTime); }
        }

        [Fact]
        public void TextBoxLimitsRepeatsHeldKeysAndPlacesTheCursorByClicks()
        {
            var b = Show(new BoxScreen()).Box;
            b.maxLength = 3;
            b.onlyNumbers = true;
            // The letter and the space are dropped, and the 4 would exceed the three-character
            // limit, leaving "123".
            Type("1a23 4");
            Assert.Equal("123", b.FinalString);
            // BackSpace at the start and Delete at the end change nothing.
            Key("Home");
            Key("BackSpace");
            Key("End");
            Key("Delete");
            Assert.Equal("123", b.FinalString);
            b.maxLength = -1;
            b.onlyNumbers = false;
            b.allowCarriageReturn = true;
            b.SetFinalString("abcdefghijklmnop");
            b.SetCursorToEnd();
            // Held for 40 frames of 16 ms: one step, a 300 ms wait, then a step every other frame.
            KeyState("Left", true);
            Pump(39);
            KeyState("Left", false);
            // The held Left moves the cursor from 16 to 4, and Return is allowed to insert a
            // newline, so the break falls after "abcd".
            Key("Return");
            Assert.Equal("abcd\nefghijklmnop", b.FinalString);
            b.SetFinalString("abc");
            // A click well to the right of the three letters puts the cursor after them.
            Click(300, 310);
            Type("d");
            Assert.Equal("abcd", b.FinalString);
        }

        [Theory]
        [InlineData(TextAlign.leftTop)]
        [InlineData(TextAlign.leftCenter)]
        [InlineData(TextAlign.leftBottom)]
        [InlineData(TextAlign.centerTop)]
        [InlineData(TextAlign.centerCenter)]
        [InlineData(TextAlign.centerBottom)]
        [InlineData(TextAlign.rightTop)]
        [InlineData(TextAlign.rightCenter)]
        [InlineData(TextAlign.rightBottom)]
        public void AlignmentPutsTheNamedPointOfTheTextOnItsPosition(TextAlign align)
        {
            var text = new Text("Wrap me", TextManager.GetFont(Fonts.Default), 30) { Position = new Vector2f(500, 300) };
            text.Origin = TextManager.GetAlignment(align, text);
            FloatRect g = text.GetGlobalBounds(), l = text.GetLocalBounds();
            string n = align.ToString();
            // Global left minus local left is the drawn origin; adding 0, half, or the whole width
            // gives the named point, which must lie within a pixel of (500,300).
            float x = g.Left - l.Left + (n.StartsWith("left") ? 0 : n.StartsWith("center") ? l.Width / 2 : l.Width);
            // For the Center alignments, the middle of the global bounds is used; for Top and
            // Bottom, the origin plus 0 or the local height.
            float y = n.EndsWith("Center") ? g.Top + g.Height / 2 : g.Top - l.Top + (n.EndsWith("Top") ? 0 : l.Height);
            Assert.InRange(x, 499, 501);
            Assert.InRange(y, 299, 301);
        }

        [Fact]
        public void WrapKeepsLinesInsideTheWidthAndTheTextsOwnBreaks()
        {
            string wrapped = TextManager.StringWrap("the quick  brown fox jumps\nover the lazy dog and keeps on running", 150, Fonts.Default, 19);
            var lines = wrapped.Split('\n').Select(l => l.TrimEnd()).ToArray();
            Assert.True(lines.Length > 3);
            // After trailing spaces are trimmed, every line is narrower than 150 pixels, and one
            // line ends at "jumps", where the text had its own break.
            Assert.All(lines, l => Assert.True(TextManager.GetStringWidth(l, Fonts.Default, 19) < 150, l));
            Assert.Contains(lines, l => l.EndsWith("jumps"));
            // Joining the lines with spaces gives back every word in order, with the double space
            // collapsed.
            Assert.Equal("the quick brown fox jumps over the lazy dog and keeps on running", string.Join(" ", lines));
        }

        /// <summary>
        /// Counts calls to UpdateInput, Update and Exited. Update still calls the base method so
        /// transitions keep advancing.
        /// </summary>
        class Rec : Screen
        {
            public int Inputs, Updates, Exits;
            public override void UpdateInput(int elapsedTime) { Inputs++; }
            public override void Update(int elapsedTime) { Updates++; base.Update(elapsedTime); }
            public override void Exited() { Exits++; }
        }

        [Fact]
        public void ScreensTransitionTakeInputOnlyOnTopAndAreSweptWhenDone()
        {
            var low = Show(new Rec());
            var top = new Rec();
            SM.AddScreen(top);
            int inputs = low.Inputs, updates = low.Updates;
            // Transitioning on takes 13 updates: after 12 the top screen is still TransitionOn,
            // and after the 13th it is Active with Transition at 1.
            Pump(12);
            Assert.Equal(ScreenState.TransitionOn, top.State);
            Pump();
            Assert.Equal(ScreenState.Active, top.State);
            Assert.Equal(1f, top.Transition);
            Assert.Equal(0, top.Inputs);
            // Input goes only to the top screen, and it starts one update after the screen becomes
            // active. The lower screen gets no input, but still gets all 14 updates.
            Pump();
            Assert.Equal(1, top.Inputs);
            Assert.Equal(inputs, low.Inputs);
            Assert.Equal(updates + 14, low.Updates);
            top.ExitScreen();
            // Transitioning off is shorter: after 6 updates the screen is still TransitionOff, and
            // the 7th removes it, calls Exited once, and puts low back on top.
            Pump(6);
            Assert.Equal(ScreenState.TransitionOff, top.State);
            Pump();
            Assert.Equal(1, top.Exits);
            Assert.Same(low, TopScreen);
            var blank = new Blank();
            SM.AddScreen(blank);
            // Removal takes effect on the next update, so blank stays on top until then.
            SM.RemoveScreen(typeof(Blank));
            Assert.Same(blank, TopScreen);
            Pump();
            Assert.Same(low, TopScreen);
            SM.KillAllScreens();
            Pump();
            Assert.Equal(1, low.Exits);
            // A Blank is added so the stack holds a screen again for later tests.
            SM.AddScreen(new Blank());
        }

        [Fact]
        public void GettableItemsArePickedUpOnlyFromThePlayersTileAndFollowThePlayer()
        {
            var u = Level();
            Arena();
            var p = u.GetEntities[0];
            var orb = Put("Glass orb", 6, 5);
            int items = Inventory(u);
            // An item next to the player is not picked up; only an item on the player's own tile
            // is.
            u.UpdateTurn();
            Assert.False(orb.GetMarkedForRemoval);
            Assert.Equal(items, Inventory(u));
            p.SetGridPosition(V(6, 5));
            u.UpdateTurn();
            Assert.True(orb.GetMarkedForRemoval);
            // The new inventory button, at the old item count, holds the picked-up orb, which is
            // marked as in the inventory.
            var held = Field<Entity>(Field<IList>(p, "inventoryButtons")[items], "item");
            Assert.True(held.GetInInventory);
            p.SetGridPosition(V(10, 9));
            u.UpdateTurn();
            // The held item's grid position follows the player.
            Assert.Equal(V(10, 9), held.GetGridPosition);
        }

        [Fact]
        public void TeleportAndDeathblossomMoveThePlayerOrClearMonstersAndAreSpent()
        {
            var u = Level();
            // The only dry floor is the row (2,2) to (4,2), inside a ring of water.
            Paint("#######", "#~~~~~#", "#~...~#", "#~~~~~#");
            // Across eight seeds, the scroll always puts the player on (3,2) and is spent.
            for (int seed = 0; seed < 8; seed++)
            {
                Helpers.random = new Random(seed);
                var scroll = Put("Scroll", 1, 1);
                scroll.FireComponent("InventoryUse");
                Assert.True(scroll.GetMarkedForRemoval);
                Assert.Equal(V(3, 2), u.GetEntities[0].GetGridPosition);
            }
            var t = Arena();
            u.GetEntities[1].SetGridPosition(V(6, 5));
            // With the player at (5,5) and the stairs at (6,5), the pawn is four tiles away and
            // the rook nine.
            var near = Put("Pawn", 9, 5);
            var far = Put("Rook", 14, 5);
            var blossom = Put("Blossom finger", 0, 0);
            // The blossom removes the near pawn and turns its tile into wall. The far rook, the
            // stairs and the player are untouched, and their tiles stay floor.
            blossom.FireComponent("InventoryUse");
            Assert.True(blossom.GetMarkedForRemoval);
            Assert.True(near.GetMarkedForRemoval);
            Assert.False(t[9, 5].GetPassable);
            Assert.False(far.GetMarkedForRemoval || u.GetEntities[1].GetMarkedForRemoval || u.GetEntities[0].GetMarkedForRemoval);
            Assert.True(t[14, 5].GetPassable && t[6, 5].GetPassable);
        }

        [Fact]
        public void WallFingerRaisesWallsTwoAndThreeTilesFromThePlayerAndHurtsWhatStandsThere()
        {
            var u = Level();
            var t = Arena();
            var p = u.GetEntities[0];
            p.SetGridPosition(V(10, 7));
            // The rook stands two tiles right of the player, where a wall will rise.
            var rook = Put("Rook", 12, 7);
            // The first inventory button holds the Wall finger.
            var finger = Field<Entity>(Field<IList>(p, "inventoryButtons")[0], "item");
            Assert.Equal("Wall finger", finger.GetName);
            finger.FireComponent("InventoryUse");
            // Walls rise two and three tiles away in each of the four directions, while the tile
            // in between stays floor and the rook's health drops below zero.
            foreach (var d in new[] { V(2, 0), V(3, 0), V(-2, 0), V(-3, 0), V(0, 2), V(0, 3), V(0, -2), V(0, -3) })
                Assert.False(t[10 + d.X, 7 + d.Y].GetPassable);
            Assert.True(t[11, 7].GetPassable);
            Assert.True(rook.GetHealth < 0);
        }

        [Fact]
        public void PawnGoesAroundWallsStaysWithoutAPathAndBurstsOnce()
        {
            var u = Level();
            Paint("#######",
                  "#.....#",
                  "#.###.#",
                  "#.#.#.#");
            // The player is at the bottom of the left column. The pawn at (5,3) has to go up the
            // right column, and the pawn at (3,3) is walled in.
            u.GetEntities[0].SetGridPosition(V(1, 3));
            var pawn = Put("Pawn", 5, 3);
            var shut = Put("Pawn", 3, 3);
            u.UpdateTurn();
            u.UpdateTurn();
            // After two turns, the outer pawn has climbed to (5,1) and the shut-in pawn has not
            // moved.
            Assert.Equal(V(5, 1), pawn.GetGridPosition);
            Assert.Equal(V(3, 3), shut.GetGridPosition);
            // After two one-point blows the pawn is removed, and exactly one GasManager exists.
            pawn.SetHealthDelta(-1);
            pawn.SetHealthDelta(-1);
            Assert.True(pawn.GetMarkedForRemoval);
            Assert.Single(u.GetEntities.OfType<GasManager>());
        }

        [Fact]
        public void RookMovesAStepAtATimeToATileInLineAndInSightOfThePlayer()
        {
            var u = Level();
            var t = Arena();
            t[7, 5].SetPassable(false);
            var rook = Put("Rook", 9, 5);
            // The rook is lined up when it shares row 5 or column 5 with the player at (5,5) and
            // nothing blocks the line between them.
            Func<bool> lined = () => (rook.GetGridPosition.X == 5 || rook.GetGridPosition.Y == 5)
                && PathFinder.PathClear(rook.GetGridPosition.X, rook.GetGridPosition.Y, 5, 5);
            // The rook starts on row 5, but the wall at (7,5) blocks its line to the player.
            Assert.False(lined());
            for (int i = 0; i < 8 && !lined(); i++)
            {
                var was = rook.GetGridPosition;
                u.UpdateTurn();
                // Each turn, the rook moves exactly one tile up, down, left or right.
                Assert.Equal(1, Math.Abs(was.X - rook.GetGridPosition.X) + Math.Abs(was.Y - rook.GetGridPosition.Y));
            }
            Assert.True(lined());
            var at = rook.GetGridPosition;
            u.UpdateTurn();
            // Once lined up, the rook stays where it is.
            Assert.Equal(at, rook.GetGridPosition);
        }

        [Fact]
        public void GasHurtsEverythingOnItsTileEachTurnAndFadesOnTheTwentieth()
        {
            var u = Level();
            Arena();
            var gas = new Gas(new Vector3f());
            gas.SetGridPosition(V(8, 8));
            u.GetEntities.Add(gas);
            // Entities are created at the pixel centres of their tiles: two on the gas tile (8,8)
            // and one beside it at (9,8).
            var things = new[] { V(8, 8), V(8, 8), V(9, 8) }.Select(v => new Entity(new Vector3f(v.X * 16 + 8, v.Y * 16 + 8, 0))).ToArray();
            u.GetEntities.AddRange(things);
            for (int i = 0; i < 19; i++) u.UpdateTurn();
            // One point of damage per turn for 19 turns takes the two on the gas from 1 health to
            // -18, while the one beside it keeps 1.
            Assert.Equal(new[] { -18, -18, 1 }, things.Select(e => e.GetHealth));
            Assert.False(gas.GetMarkedForRemoval);
            // The twentieth turn removes the gas without hurting further, so health stays at -18.
            u.UpdateTurn();
            Assert.True(gas.GetMarkedForRemoval);
            Assert.Equal(-18, things[0].GetHealth);
        }

        [Fact]
        public void GasSpreadsFromTheBurstAndTheBurstEnds()
        {
            var u = Level();
            Paint("##########",
                  "#....#...#",
                  "#....#...#",
                  "#....#...#");
            var burst = new GasManager(new Vector3f(3 * 16 + 8, 2 * 16 + 8, 0));
            u.GetEntities.Add(burst);
            // Right after the burst is added there are three clouds, each on (3,2) or a tile next
            // to it.
            var first = u.GetEntities.OfType<Gas>().ToList();
            Assert.Equal(3, first.Count);
            Assert.All(first, g => Assert.True(Helpers.GetDistanceSquared(3, 2, g.GetGridPosition.X, g.GetGridPosition.Y) <= 1));
            // Within 25 turns the burst marks itself for removal.
            for (int i = 0; i < 25; i++) u.UpdateTurn();
            Assert.True(burst.GetMarkedForRemoval);
        }

        [Fact]
        public void SoundViewerKeysStayInsideANarrowedList()
        {
            Show(new SoundViewer());
            MoveMouse(1000, 10);
            // Up at the top of the full list must not leave the list.
            Key("Up");
            Type("foot");
            Key("space");
            QuietSounds();
            // In the list narrowed to footstep, Up stays on that row and plays it again.
            Key("Up");
            Assert.True(Played("footstep"));
            // "zz" matches nothing, and Down on the empty list leaves the viewer on top.
            Type("zz");
            Key("Down");
            Assert.Equal("SoundViewer", Top);
        }
    }
}
