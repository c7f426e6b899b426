/*
 * Turns game events into analytics custom events. Start subscribes to the game's start, end,
 * level-unload, player-death and unlock notifications. Each handler builds a dictionary of current
 * values from other singletons and sends it through CustomEvent. Those singletons must already
 * exist when Start runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Analytics;

namespace Skeletomb
{
	public class AnalyticsManager : Singleton<AnalyticsManager>
	{
		/// <summary>
		/// Shared empty payload for events that carry no data, so CustomEvent never passes null on.
		/// </summary>
		private static Dictionary<string, object> noEventData = new Dictionary<string, object>();

		private void Start()
		{
			Singleton<ThisGame>.Instance.OnStartGame.AddListener(() =>
			{
				WorldBuilderStage currentStage = Singleton<WorldBuilder>.Instance.CurrentStage;
				// A current stage ID above zero is reported as continueGame, and zero as
				// startGame.
				string eventName = (Singleton<WorldBuilder>.Instance.CurrentStage.StageID > 0) ? "continueGame" : "startGame";

				CustomEvent(eventName,
					new Dictionary<string, object>()
					{
						{ "gameMode", (int)Singleton<GameSettings>.Instance.GameMode},
						{ "world", currentStage.World },
						{ "level", currentStage.Level },
						{ "health", Singleton<Player>.Instance.Character.Health.CurrentHealth },
						{ "heartContainers", Singleton<PlayerProgress>.Instance.HeartContainers },
						{ "character", Singleton<PlayerProgress>.Instance.SelectedCharacter.Name },
						{ "controlScheme", Singleton<GameSettings>.Instance.TapBehaviour.ToString() },
						{ "graphicsQuality", Singleton<GameSettings>.Instance.GraphicsQuality }
					});
			});

			Singleton<ThisGame>.Instance.OnEndGame.AddListener(() =>
			{
				CustomEvent("endGame");
			});

			Singleton<WorldBuilder>.Instance.OnLevelUnloaded.AddListener(() =>
			{
				WorldBuilderStage stage = Singleton<WorldBuilder>.Instance.CurrentStage;

				// A level can be unloaded with no current stage, and then no event is sent.
				if (stage != null)
				{
					CustomEvent("completedStage",
						new Dictionary<string, object>()
						{
							{ "world", stage.World },
							{ "level", stage.Level },
							{ "health", Singleton<Player>.Instance.Character.Health.CurrentHealth },
							{ "heartContainers", Singleton<PlayerProgress>.Instance.HeartContainers }
						});
				}
			});

			Singleton<Player>.Instance.Character.Health.OnKill.AddListener(() =>
			{
				// The enum is cast to int so it is sent as a number.
				CustomEvent("killed", new Dictionary<string, object>() { { "damageType", (int)Singleton<Player>.Instance.Character.Health.LastDamageType } });
			});

			Singleton<PlayerProgress>.Instance.OnUnlockable += (Unlockable unlockable) =>
			{
				// Fires once per unlock with the item's name and its UnlockCount.
				CustomEvent("unlocked", new Dictionary<string, object>() { { "unlockable", unlockable.Name }, { "unlockCount", unlockable.UnlockCount } });
			};
		}

		public static void CustomEvent(string customEventName, Dictionary<string, object> eventData = null)
		{
			if (eventData == null) eventData = noEventData;

			Analytics.CustomEvent(customEventName, eventData);
		}
	}
}
