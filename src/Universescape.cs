/*
 * The dungeon play screen, which owns the dungeon, the entity factory and the entity list.
 * GenerateDungeon puts the player at index 0 and the stairs at index 1, and the stairs check in
 * UpdateInput depends on that order. When the player stands on the stairs, the level goes up by
 * one. Reaching MAX_LEVELS opens VictoryScreen; otherwise, a short "DESCENDING" delay is counted
 * down in Draw2D before a new dungeon is built.
 */
using System.Collections.Generic;
using SFML.System;
using SFML.Graphics;
using SFML.Window;
using privalia;

namespace privalia {
	public class Universescape : Screen {
#region declarations
		const int MAX_LEVELS = 10;
		const int LOS_RANGE = 8;
		const float ENVIRONMENT_Z = 0.1f; // what is the z coordinate for most sprites in the environment
		const float CHARACTER_Z = 0.3f; // what is the z coordinate for most characters in the environment
		Dungeon dungeon;
		List<Entity> entities;
		EntityFactory entityFactory;
		Text text_descending;
		/// <summary>
		/// While this is set, the stairs check cannot fire again.
		/// </summary>
		bool drawDescendingText;
		int timeToStartLoad;//(ms) wait this much time before we switch screens
		int dungeonLevel;
		Text levelText;
#endregion
#region Getters
		public Dungeon GetDungeon {
			get { return dungeon; }
		}
		public List<Entity> GetEntities {
			get { return entities; }
		}
		public EntityFactory GetFactory {
			get { return entityFactory; }
		}
		public int GetDungeonLevel {
			get { return dungeonLevel; }
		}
#endregion
		public Universescape() {
			text_descending = new Text("DESCENDING", TextManager.GetFont(Fonts.squib), 140);
			text_descending.Origin = TextManager.GetAlignment(TextAlign.centerCenter, text_descending);
			text_descending.Position = Helpers.GetScreenCenter();
			dungeonLevel = 1;
		}

		public override void Initialize() {
			// The right-top origin is worked out once, from this starting string.
			levelText = new Text("Dungeon level 90", TextManager.GetFont(Fonts.Default), 24);
			levelText.Origin = TextManager.GetAlignment(TextAlign.rightTop, levelText);
			levelText.Position = new Vector2f(Screenmanager.App.Size.X - 20, 10);
			levelText.Color = new Color(128, 128, 128);
			entityFactory = new EntityFactory();
			entities = new List<Entity>();
			// The player must be the first entity: GenerateDungeon keeps only index 0, and both
			// the stairs and line-of-sight checks read it.
			entities.Add(new Player(new Vector3f(0, 0, CHARACTER_Z)));
			GenerateDungeon();
			base.Initialize();
		}

		/// <summary>
		/// Removes every entity except the player, places the player on a random empty tile and
		/// adds stairs at a candidate tile. The stairs' tile is turned into pixels by TILESIZE, so
		/// tile (3, 5) becomes (3 * TILESIZE, 5 * TILESIZE). Populator then adds the rest through
		/// the factory, and line of sight is computed from the player's tile.
		/// </summary>
		private void GenerateDungeon() {
			dungeon = new Dungeon();
			//Spawn everything!
			if (entities.Count > 1) {
				for (int x = entities.Count - 1; x >= 1; --x) {
					entities.RemoveAt(x);
				}
			}
			entities[0].SetGridPosition(DungeonHelpers.FindRandomEmptyTile());
			Vector2i stairpos = DungeonHelpers.FindStairsCandidate(entities[0].GetGridPosition);
			Entity stairs = new Entity(new Vector3f(stairpos.X * Globals.TILESIZE, stairpos.Y * Globals.TILESIZE, ENVIRONMENT_Z));
			stairs.SetSprite("stairs");
			entities.Add(stairs);
			new Populator().Populate(entityFactory);
			levelText.DisplayedString = string.Format("Dungeon level {0}", dungeonLevel);
			DungeonHelpers.UpdateLOS(entities[0].GetGridPosition.X, entities[0].GetGridPosition.Y, LOS_RANGE);
		}

		public override void Update(int elapsedTime) {
			base.Update(elapsedTime);
		}


		/// <summary>
		/// Every entity takes its turn in list order, and line of sight is then refreshed from the
		/// player's new tile.
		/// </summary>
		public void UpdateTurn() {
			for (int x = 0; x < entities.Count; ++x) {
				entities[x].UpdateTurn();
			}
			DungeonHelpers.UpdateLOS(entities[0].GetGridPosition.X, entities[0].GetGridPosition.Y, LOS_RANGE);
		}

		public void RestartGame() {
			Screenmanager.KillAllScreens();
			Screenmanager.AddScreen(new DungeonLoad());
		}
		public override void UpdateInput(int elapsedTime) {
			// The loop runs backwards so that RemoveAt does not shift an entity that has not been
			// updated yet.
			for (int i = entities.Count - 1; i >= 0; --i) {
				entities[i].Update(elapsedTime);
				if (entities[i].GetMarkedForRemoval) {
					entities.RemoveAt(i);
				}
			}
			if (InputManager.PressKey(Keyboard.Key.F5)) {
				RestartGame();
			}
			if (InputManager.PressKey(Keyboard.Key.Escape)) {
				Screenmanager.AddScreen(new PauseScreen());
			}
			// This fires only when the player's tile matches the stairs' tile, no descent is
			// running and the timer has run out.
			if (entities[0].GetGridPosition.X == entities[1].GetGridPosition.X &&
			    entities[0].GetGridPosition.Y == entities[1].GetGridPosition.Y && !drawDescendingText
			    && timeToStartLoad <= 0) {
				dungeonLevel += 1;
				// Starting from level 1, the ninth descent brings the level to 10 and opens
				// VictoryScreen instead of a new dungeon.
				if (dungeonLevel >= MAX_LEVELS) {
					Screenmanager.AddScreen(new VictoryScreen());
				}
				else {
					drawDescendingText = true;
					AudioManager.PlaySound("stairs");
					// The delay in milliseconds before the next dungeon is built.
					timeToStartLoad = 100;
				}
			}
			dungeon.UpdateInput(elapsedTime);
			base.UpdateInput(elapsedTime);
		}

		public override void Draw3D(int elapsedTime) {
			dungeon.Draw3D(elapsedTime);
		}

		public override void Draw2D(int elapsedTime) {
			for (int i = 0; i < entities.Count; ++i) {
				entities[i].Draw2D();
			}
			DrawManager.Draw(levelText);
			if (drawDescendingText) {
				DrawManager.Draw(text_descending);
				// The countdown runs on each draw. With 16 ms frames, 100 ms needs 7 frames,
				// ending at -12, before GenerateDungeon runs.
				timeToStartLoad -= elapsedTime;
				if (timeToStartLoad <= 0) {
					GenerateDungeon();
					drawDescendingText = false;
				}
			}
			base.Draw2D(elapsedTime);
		}
	}
}
