using UnityEngine;

namespace Skeletomb
{
	public class EnvironmentManager : Singleton<EnvironmentManager>
	{
		public Transform EnvironmentParent;

		public Environment CurrentEnvironment {
			get;
			private set;
		}

		public GameObject CurrentEnvironmentPrefab {
			get;
			private set;
		}

		void OnEnable()
		{
			Singleton<WorldBuilder>.Instance.OnLevelLoaded.AddListener(OnLevelLoaded);
			// The direct call covers a level that loaded before this listener was added.
			OnLevelLoaded();
		}

		void OnDisable()
		{
			if (Singleton<WorldBuilder>.Instance != null)
				Singleton<WorldBuilder>.Instance.OnLevelLoaded.RemoveListener(OnLevelLoaded);
		}

		public void SetEnvironment(GameObject prefab)
		{
			//Don't do anything if it hasn't changed.
			if (prefab == CurrentEnvironmentPrefab)
				return;

			//If there's a background, destroy it.
			if (CurrentEnvironment != null)
				DestroyImmediate(CurrentEnvironment.gameObject);

			// Null is recorded too, so a repeated null call returns early.
			CurrentEnvironmentPrefab = prefab;
			//Don't set an environment
			if (prefab == null)
				return;

			//Set and re-initialize the environment from the given prefab
			CurrentEnvironment = Spawn.InstantiatePrefab(prefab).GetComponent<Environment>();
			CurrentEnvironment.transform.SetParent (EnvironmentParent, true);
		}

		public void OnLevelLoaded()
		{
			//Don't set a background until after a level has loaded.
			if (Singleton<WorldBuilder>.Instance.CurrentStage == null)
				return;
			SetEnvironment(Singleton<WorldBuilder>.Instance.CurrentStage.Environment);
		}

		void LateUpdate()
		{
			if (CurrentEnvironment != null)
			{
				Vector3 playerPosition = Singleton<Player>.Instance.transform.position;
				Vector3 environmentPosition = CurrentEnvironment.transform.position;
				environmentPosition.z = playerPosition.z;
				// Z follows the player exactly, while Y eases toward it. At deltaTime 0.016 the
				// lerp closes about 1.6% of the gap per frame, and the clamp keeps the factor
				// within 0..1.
				environmentPosition.y = Mathf.Lerp(environmentPosition.y,playerPosition.y,Mathf.Clamp01(Time.deltaTime));
				CurrentEnvironment.SetPosition(environmentPosition);
			}
		}
	}
}
