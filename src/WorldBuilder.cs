/*
 * Singleton that maps stage IDs to world, level, playthrough, theme and environment for the
 * current game mode, and rebuilds the level. LoadStage may unlock a theme-completion achievement,
 * then unloads the old stage and destroys its children. It then loads a new WorldBuilderStage with
 * time paused, fires the one-shot OnNextLevelLoaded and then OnLevelLoaded, and rescans the
 * pathfinding graphs. Theme lookups use ShuffledThemes, which ShuffleThemes builds from Seed. Most
 * members read GameSettings.GameMode on each call, so results follow mode changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
	public class WorldBuilder : Singleton<WorldBuilder>
	{
		[Range(0, 100000)]
		public int Seed = 0;
		[Range(1, 20)]
		public int RoomsPerStage = 4; // without middle segment+room
		public int SegmentsPerStage
		{
			get
			{
				// RoomsPerStage 4 gives 9 segments.
				return (RoomsPerStage * 2) + 1; // with middle segment+room
			}
		}
		[Range(1, 20)]
		public int StagesPerWorldAdventure = 5;
		[Range(1, 20)]
		public int StagesPerWorldEndless = 1;
		[Range(1, 20)]
		public int StagesPerWorldLabyrinth = 1;
		public int LabyrinthWorldCount = 8;
		public int StagesPerWorld
		{
			get
			{
				// Modes without their own count, such as Tutorial, use one stage per world.
				switch (Singleton<GameSettings>.Instance.GameMode)
				{
				case GameModes.Adventure: return StagesPerWorldAdventure;
				case GameModes.Endless: return StagesPerWorldEndless;
				case GameModes.Labyrinth: return StagesPerWorldLabyrinth;
				default: return 1;
				}
			}
		}
		[Range(0, 100)]
		public int Worlds = 6;
		public WorldTheme[] Themes
		{
			get
			{
				switch (Singleton<GameSettings>.Instance.GameMode)
				{
				case GameModes.Tutorial: return TutorialThemes;
				case GameModes.Adventure: return AdventureThemes;
				case GameModes.Endless: return EndlessThemes;
				case GameModes.Labyrinth: return LabyrinthThemes;
				default: return null;
				}
			}
		}
		public WorldTheme[] TutorialThemes;
		public WorldTheme[] AdventureThemes;
		public WorldTheme[] EndlessThemes;
		public WorldTheme[] LabyrinthThemes;
		public WorldTheme[] LabyrinthEndingThemes;
		public WorldTheme FinalTheme;
		public WorldTheme TestingTheme;

		public UnityEvent OnLevelLoaded;
		public UnityEvent OnLevelUnloaded;
		public UnityEvent OnNextLevelLoaded;

		[NonSerialized]
		public WorldBuilderStage CurrentStage;
		public WorldTheme CurrentTheme
		{
			get
			{
				return (CurrentStage != null) ? CurrentStage.Theme : null;
			}
		}
		/// <summary>
		/// Adventure with 5 stages per world and 6 themes: stage 32 gives 32/5=6, 6/6=1, +1 = 2.
		/// Endless with 6 themes: stage 7 gives 2. Other modes give 0.
		/// </summary>
		public int PlaythroughOf(int stageID) // specific to current Themes
		{
			switch (Singleton<GameSettings>.Instance.GameMode)
			{
			case GameModes.Adventure:
			case GameModes.Labyrinth:
			{
				return (stageID / StagesPerWorld / Themes.Length) + 1;
			}
			case GameModes.Endless:
			{
				return (stageID / Themes.Length) + 1;
			}
			}
			return 0;
		}
		/// <summary>
		/// World and level are 1-based; with 5 stages per world, stage 7 is world 2, level 3.
		/// </summary>
		public int WorldOf(int stageID)
		{
			return stageID / StagesPerWorld + 1;
		}
		public int LevelOf(int stageID)
		{
			return stageID % StagesPerWorld + 1;
		}
		private int ThemeBaseIndexOf(int stageID) // specific to current Themes
		{
			switch (Singleton<GameSettings>.Instance.GameMode)
			{
			case GameModes.Adventure:
			case GameModes.Labyrinth:
			{
				// Cycles worlds through the themes. Max clamps negative stage IDs, since C# %
				// keeps the sign.
				return Mathf.Max(0, stageID / StagesPerWorld % Themes.Length);
			}
			case GameModes.Endless:
			{
				return Mathf.Max(0, stageID % Themes.Length);
			}
			}
			return 0;
		}
		public WorldTheme BaseThemeOf(int stageID) // specific to current Themes, ignoring 'sub' World Themes defined by PlayThrough
		{
			// Rebuilt when no shuffle exists or the theme count has changed, for example after a
			// mode switch.
			if (ShuffledThemes == null || ShuffledThemes.Count != Themes.Length)
			{
				ShuffleThemes();
			}
			stageID = Mathf.Max(0, stageID);
			switch (Singleton<GameSettings>.Instance.GameMode)
			{
			case GameModes.Adventure:
			{
				if (WorldOf(stageID) > Worlds)
				{
					return FinalTheme;
				}
				break;
			}
			case GameModes.Endless:
			{
				return ShuffledThemes[ThemeBaseIndexOf(stageID)];
			}
			case GameModes.Labyrinth:
			{
				if (WorldOf(stageID) > LabyrinthWorldCount)
				{
					// Past the labyrinth worlds, themes cycle through the ending themes by level
					// number.
					return LabyrinthEndingThemes[LevelOf(stageID) % LabyrinthEndingThemes.Length];
				}
				else
				{
					return Themes[ThemeBaseIndexOf(stageID)];
				}
			}
			}
			return Themes[ThemeBaseIndexOf(stageID)];
		}
		public WorldTheme ThemeOf(int stageID) // specific to current Themes
		{
			WorldTheme currentTheme = BaseThemeOf(stageID);
			switch (Singleton<GameSettings>.Instance.GameMode)
			{
			case GameModes.Adventure:
			case GameModes.Labyrinth:
			{
				int currentStage = LevelOf(stageID);
				// Walks the NextTheme chain while the level exceeds the theme's StageCount: level
				// 4 with StageCount 3 becomes level 1 of the next theme. Without a NextTheme, it
				// stays on the same theme and keeps subtracting.
				while (currentStage >= 0 && currentTheme.StageCount < currentStage)
				{
					currentStage -= currentTheme.StageCount;
					if (currentTheme.NextTheme != null)
					{
						currentTheme = currentTheme.NextTheme;
					}
				}
				break;
			}
			case GameModes.Endless:
			{
				break;
			}
			}
			return currentTheme;
		}
		public int EnvironmentIndexOf(int stageID)
		{
			// Uses CurrentStage's playthrough and CurrentTheme rather than those of stageID. With
			// playthrough 3 and 2 environments, the index is (3-1)%2 = 0.
			int playthrough = CurrentStage.Playthrough - 1;
			switch (Singleton<GameSettings>.Instance.GameMode)
			{
			case GameModes.Adventure:
			case GameModes.Labyrinth:
			{
				PrefabEntry[] prefabEntries = CurrentTheme.Environments.PrefabEntries;
				return playthrough % prefabEntries.Length;
			}
			case GameModes.Endless:
			{
				// Each stage gets a day flag, flipped on every other playthrough; day maps to 0
				// and night to 1. The flags are filled only by the Endless and Labyrinth shuffle.
				bool isDay = ShuffledIsDay[stageID % ShuffledIsDay.Count];
				if (playthrough % 2 == 1)
				{
					isDay = !isDay;
				}
				return isDay ? 0 : 1;
			}
			}
			return 0;
		}
		public void LoadNextStage()
		{
			LoadStage(CurrentStage.StageID + 1);
		}
		public void LoadPreviousStage()
		{
			LoadStage(CurrentStage.StageID - 1);
		}
		public void Randomize()
		{
			// Gives a seed from 0 to 59999, within Seed's range.
			Seed = DateTime.UtcNow.Second * 1000 + DateTime.UtcNow.Millisecond;
		}
		public void LoadStage(int stageID, bool force = false)
		{
			if (CurrentStage != null)
			{
				switch (Singleton<GameSettings>.Instance.GameMode)
				{
				case GameModes.Adventure:
				case GameModes.Labyrinth:
				{
					if (stageID > 0)
					{
						// When the base theme changes between stages, the previous theme's
						// achievement unlocks; the second playthrough prefers its Play2 variant
						// and falls back to the default.
						WorldTheme prevTheme = BaseThemeOf(stageID - 1);
						if (BaseThemeOf(stageID) != prevTheme)
						{
							int playThroughIndex = PlaythroughOf(stageID - 1);
							SocialElement achievement = playThroughIndex == 2 ? prevTheme.CompleteAchievementPlay2 : prevTheme.CompleteAchievement;
							if (achievement == null)
							{
								achievement = prevTheme.CompleteAchievement;
							}
							if (achievement != null)
							{
								achievement.UnlockAchievement();
							}
						}
					}
					break;
				}
				}
				// Reloading the same stage is skipped unless forced, but the achievement check
				// above has already run. With no current stage there is no skip.
				if (!force && stageID == currentLoadedStage)
				{
					Debug.Log(string.Format("Stage {0} already loaded", currentLoadedStage + 1));
					return;
				}
				CurrentStage.Unload();
			}
			// destroy any previous
			foreach (Transform child in this.transform)
			{
				// Destroy is deferred to the end of the frame.
				GameObject.Destroy(child.gameObject);
			}
			if (OnLevelUnloaded != null)
			{
				OnLevelUnloaded.Invoke();
			}
			// prepare for new
			float timeScale = Time.timeScale;
			Time.timeScale = 0.0f; // allow for a frame to unload then load
			CurrentStage = new WorldBuilderStage(this, stageID);
			CurrentStage.Load();
			// Restored only if loading left time paused, so a Load that set its own time scale
			// keeps it.
			if (Time.timeScale <= 0.0f)
			{
				Time.timeScale = timeScale;
			}
			currentLoadedStage = stageID;
			if (OnNextLevelLoaded != null)
			{
				OnNextLevelLoaded.Invoke();
				// Listeners are cleared after firing, so each one runs for one load only.
				OnNextLevelLoaded.RemoveAllListeners();
			}
			if (OnLevelLoaded != null)
			{
				OnLevelLoaded.Invoke();
			}
			// Rescans after the new geometry is in place, then updates a 1000-unit cube around the
			// origin.
			AstarPath.active.Scan();
			AstarPath.active.UpdateGraphs(new Bounds(Vector3.zero, Vector3.one * 1000));
			Debug.Log(string.Format("Stage {0} loaded", currentLoadedStage + 1));
		}
		/// <summary>
		/// Starts at 0, so an unforced LoadStage(0) with an existing stage is skipped.
		/// </summary>
		private int currentLoadedStage = 0;

		private List<WorldTheme> ShuffledThemes = new List<WorldTheme>();
		private List<bool> ShuffledIsDay = new List<bool>();
		public void ShuffleThemes()
		{
			Chaos.PushSeed(Seed);

			ShuffledThemes.Clear();
			switch (Singleton<GameSettings>.Instance.GameMode)
			{
			case GameModes.Adventure:
			{
				// Adventure keeps the authored order and leaves ShuffledIsDay untouched.
				ShuffledThemes.AddRange(Themes);
				break;
			}
			case GameModes.Endless:
			case GameModes.Labyrinth:
			{
				List<WorldTheme> queue = new List<WorldTheme>();
				queue.AddRange(Themes);
				// Takes a random remaining theme each round, giving a random permutation that is
				// fixed by Seed.
				while (queue.Count > 0)
				{
					int index = UnityEngine.Random.Range(0, queue.Count);
					ShuffledThemes.Add(queue[index]);
					queue.RemoveAt(index);
				}
				queue.Clear();

				ShuffledIsDay.Clear();
				for (int i = 0; i < ShuffledThemes.Count; i++)
				{
					// One day flag per theme; Range(0,2) returns 0 or 1, so each flag is a coin
					// flip.
					ShuffledIsDay.Add(UnityEngine.Random.Range(0, 2) == 0);
				}
				break;
			}
			}

			Chaos.PopSeed();
		}
	}
}
