/*
 * Saves a run to SkelePrefs so it can be resumed. After the first frames, each level load and each
 * hit to the player saves mode, health, score, statistics, seed and stage. Ending the game or the
 * player's death clears the flag. LoadCheckpoint reads the values back and restarts the game at
 * the saved stage. A load counter drops a checkpoint that keeps being reloaded.
 */
namespace Skeletomb
{
    public class CheckpointManager : Singleton<CheckpointManager>
    {
        public const string CheckpointKey = "Checkpoint-Exists";
        public const string LoadKey = "Checkpoint-Loads";
        public const string ModeKey = "Checkpoint-Mode";
        public const string HealthKey = "Checkpoint-Health";
        public const string ScoreKey = "Checkpoint-Score";
        public const string BaddiesKilledKey = "Checkpoint-BaddiesKilled";
        public const string StagesClearedKey = "Checkpoint-StagesCleared";
        public const string SeedKey = "Checkpoint-Seed";
        public const string StageKey = "Checkpoint-Stage";

        public bool HasCheckpoint
        {
            // True only while the flag set by Checkpoint has not been cleared or dropped.
            get { return SkelePrefs.GetBool(CheckpointKey); }
        }

        private void OnEnable()
        {
            // OnDamage also saves, so the stored health follows each hit.
            Singleton<WorldBuilder>.Instance.OnLevelLoaded.AddListener(ReachedCheckpoint);
            Singleton<Player>.Instance.Character.Health.OnDamage.AddListener(ReachedCheckpoint);
            Singleton<ThisGame>.Instance.OnEndGame.AddListener(Clear);
            Singleton<Player>.Instance.Character.Health.OnKill.AddListener(Clear);
        }

        private void ReachedCheckpoint()
        {
            // Calls in the first 60 frames are ignored.
            if (UnityEngine.Time.frameCount > 60)
            {
                Checkpoint();
            }
        }

        public bool LoadCheckpoint()
        {
            if (!HasCheckpoint)
            {
                return false;
            }

            //If the player keeps dying, then stop using the checkpoint.
            int loads = SkelePrefs.GetInt(LoadKey) + 1;

            // Each save resets the counter to 0. The first load stores 1 and the second 2; the
            // third reaches 3 and drops the checkpoint instead.
            if (loads >= 3)
            {
                SkelePrefs.SetBool(CheckpointKey, false);
                SkelePrefs.Save();
                return false;
            }

            // The count is saved before the game restarts.
            SkelePrefs.SetInt(LoadKey, loads);
            SkelePrefs.Save();

            // Mode and seed are set before NewGame(stage) and StartGame; health, score and
            // statistics are set after them.
            Singleton<GameSettings>.Instance.GameMode = (GameModes)SkelePrefs.GetInt(ModeKey);
            Singleton<GameSettings>.Instance.WriteToUI();
            Singleton<WorldBuilder>.Instance.Seed = SkelePrefs.GetInt(SeedKey);

            int stage = SkelePrefs.GetInt(StageKey);

            Singleton<ThisGame>.Instance.NewGame(stage);
            Singleton<ThisGame>.Instance.StartGame();

            // A missing health key falls back to 3.
            Singleton<Player>.Instance.Character.Health.SetHealth(SkelePrefs.GetInt(HealthKey, 3));
            Singleton<PlayerProgress>.Instance.Score = SkelePrefs.GetInt(ScoreKey);

            Singleton<Statistics>.Instance.GameBaddiesKilled.Set(SkelePrefs.GetLong(BaddiesKilledKey));
            Singleton<Statistics>.Instance.GameStagesCleared.Set(SkelePrefs.GetLong(StagesClearedKey));

            return true;
        }

        public void Checkpoint()
        {
            // Nothing is saved outside a started game.
            if (!Singleton<ThisGame>.Instance.GameStarted)
            {
                return;
            }

            //Don't checkpoint on the title card
            if (Singleton<WorldBuilder>.Instance.CurrentStage.StageID == 0)
            {
                return;
            }

            UnityEngine.Debug.Log("Saving Checkpoint");

            SkelePrefs.SetBool(CheckpointKey, true);
            SkelePrefs.SetInt(ModeKey, (int)Singleton<GameSettings>.Instance.GameMode);
            SkelePrefs.SetInt(HealthKey, Singleton<Player>.Instance.Character.Health.CurrentHealth);
            SkelePrefs.SetInt(ScoreKey, Singleton<PlayerProgress>.Instance.Score);
            SkelePrefs.SetLong(BaddiesKilledKey, Singleton<Statistics>.Instance.GameBaddiesKilled.Value);
            SkelePrefs.SetLong(StagesClearedKey, Singleton<Statistics>.Instance.GameStagesCleared.Value);
            SkelePrefs.SetInt(SeedKey, Singleton<WorldBuilder>.Instance.Seed);

            int stage = Singleton<WorldBuilder>.Instance.CurrentStage.StageID;

            // The stage's theme, or any SegmentProperties in the scene, can forbid resuming here.
            // Then the next stage ID is stored instead, e.g. 4 becomes 5.
            bool checkpointAllowed = Singleton<WorldBuilder>.Instance.CurrentStage.Theme.CheckpointAllowed;

            foreach (var segmentProps in UnityEngine.Object.FindObjectsOfType<SegmentProperties>())
            {
                if (!segmentProps.CheckpointAllowed)
                {
                    checkpointAllowed = false;
                    break;
                }
            }

            if (!checkpointAllowed)
            {
                stage++;
            }

            SkelePrefs.SetInt(StageKey, stage);
            // A fresh save resets the reload counter.
            SkelePrefs.SetInt(LoadKey, 0);
            SkelePrefs.Save();
        }

        public void Clear()
        {
            // Only the flag is cleared; the other keys remain, but with HasCheckpoint false
            // LoadCheckpoint ignores them.
            SkelePrefs.SetBool(CheckpointKey, false);
            SkelePrefs.Save();
        }
    }
}
