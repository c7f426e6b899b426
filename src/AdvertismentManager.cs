/*
 * Initializes the ad service with the app ID of the campaign for the running platform, then shows
 * adverts on request. A finished view bumps a statistic and fires both the per-call callback and
 * the scene event, and any result resumes a started game.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Advertisements;

namespace Skeletomb
{
	public class AdvertismentManager : Singleton<AdvertismentManager>
	{
		[System.Serializable]
		public class PlatformCampaign
		{
			public RuntimePlatform Platform;
			public string AppID;
		}

		/// <summary>
		/// Returns the first entry whose Platform equals the running platform, or null when none
		/// matches.
		/// </summary>
		public PlatformCampaign Campaign
		{
			get
			{
				foreach (var campaign in Campaigns)
				{
					if (campaign.Platform == Application.platform)
					{
						return campaign;
					}
				}

				return null;
			}
		}

		public PlatformCampaign[] Campaigns;

		public UnityEvent OnSuccess;

		private void Start()
		{
			var campaign = this.Campaign;

			if (campaign != null && Advertisement.isSupported)
			{
				Advertisement.Initialize(campaign.AppID);
			}
		}

		public static bool IsReady(string zoneId = null) { return Advertisement.IsReady(zoneId); }

		public void ShowAdvert(string zoneId = null, CallbackHandler onSuccess = null, System.Action<ShowResult> onHandleResult = null)
		{
			// When no advert is ready, nothing is shown and no callback of either kind runs.
			if (IsReady(zoneId) == false)
			{
				return;
			}

			ShowOptions options = new ShowOptions();
			options.resultCallback = (result) =>
			{
				if (onHandleResult != null) onHandleResult(result);
				if (result == ShowResult.Finished)
				{
					Singleton<Statistics>.Instance.AdsViewed.Increment();

					if (onSuccess != null) onSuccess();
					if (OnSuccess != null) OnSuccess.Invoke();
				}

				// This runs for every result, skipped or failed included.
				if (Singleton<ThisGame>.Instance.GameStarted)
				{
					Singleton<ThisGame>.Instance.ResumeGameImmediately();
				}
			};

			Advertisement.Show(zoneId, options);
		}
	}
}
