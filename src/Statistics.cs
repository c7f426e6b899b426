/*
 * Keeps game statistics by listening for new-game, level-loaded and before-save events: a new game
 * counts a play and clears the per-game counts, each loaded level saves prefs, and the two named
 * statistics are written just before prefs are saved.
 */
using System;
using UnityEngine;

namespace Skeletomb
{
	public class Statistics : Singleton<Statistics>
	{
		[NonSerialized] public Statistic GamesPlayed		= new Statistic("Stat_GamesPlayed");
		[NonSerialized] public Statistic AdsViewed			= new Statistic("Stat_AdsViewed");
		//This are used for achievements, but arn't currently saved since they are just counts to check against.
		[NonSerialized] public Statistic GameBaddiesKilled	= new Statistic(null);
		[NonSerialized] public Statistic GameStagesCleared	= new Statistic(null);


		void OnEnable()
		{
			Singleton<ThisGame>.Instance.OnNewGame.AddListener(OnNewGame);
			Singleton<WorldBuilder>.Instance.OnLevelLoaded.AddListener(OnLevelLoaded);
			SkelePrefs.OnBeforeSaved += OnBeforePrefsSaved;
		}

		private void OnBeforePrefsSaved()
		{
			Write();
		}

		public void OnNewGame()
		{
			GamesPlayed.Increment();

			// Clearing these here makes the achievement counts cover only the current game.
			GameBaddiesKilled.Reset();
			GameStagesCleared.Reset();
		}

		public void OnLevelLoaded()
		{
			Save();
		}

		/// <summary>
		/// Only the two statistics given a key are written; the per-game ones have a null key.
		/// </summary>
		void Write()
		{
			GamesPlayed.Write();
			AdsViewed.Write();
		}

		void Save()
		{
			SkelePrefs.Save();
		}
	}
}
