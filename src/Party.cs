/*
 * Tracks how far the music clip has played as a smoothed fraction from 0 to 1 and derives
 * beat-relative phases from it. Each Update reads the AudioManager music source, advances its own
 * estimate by frame time, and then snaps or nudges that estimate toward the real sample position.
 * The phase properties chain off one another: each one multiplies its parent and keeps the
 * fractional part. While enabled, the component adds ScoreForCompletion when the game ends and
 * sets PreventRecording. Once the game is no longer started, it switches itself off.
 */
using UnityEngine;

namespace Skeletomb
{
    public class Party : Singleton<Party>
    {
        public Transform Characters;
        public int ScoreForCompletion = 1000;
        public int SongMeasures = 24;

        /// <summary>
        /// Until the first Update with a clip, SongProgress reads -10; the first Repeat in Update
        /// brings it into the 0 to 1 range.
        /// </summary>
        float smoothedProgress = -10f;

        float SongProgress
        {
            get
            {
                return smoothedProgress;
            }
        }
        public float TwoMeasureProgress
        {
            get
            {
                // Converts song fraction into elapsed two-measure spans and keeps the fraction.
                // With SongMeasures 24 and progress 0.52, 0.52 * 24 / 2 = 6.24, so the result is
                // 0.24.
                return Mathf.Repeat(SongProgress * SongMeasures / 2f, 1);
            }
        }
        public float MeasureProgress
        {
            get
            {
                // Measure phase cycles twice per two-measure phase, so 0.6 becomes 1.2, which
                // wraps to 0.2; the half-measure, third and beat phases repeat this pattern with
                // factors 2, 3 and 4.
                return Mathf.Repeat(TwoMeasureProgress * 2f, 1);
            }
        }
        public float TwoBeatProgress
        {
            get
            {
                return Mathf.Repeat(MeasureProgress * 2f, 1);
            }
        }
        public float ThirdMeasureProgress
        {
            get
            {
                return Mathf.Repeat(MeasureProgress * 3f, 1);
            }
        }
        public float BeatProgress
        {
            get
            {
                return Mathf.Repeat(MeasureProgress * 4f, 1);
            }
        }
        public float Beat1Progress
        {
            get
            {
                // Beat ramps clamp instead of wrapping, so each rises over its own quarter of the
                // measure and holds. At MeasureProgress 0.3 (times 4 = 1.2), Beat1 is 1, Beat2 is
                // 0.2, and Beat3 and Beat4 are 0.
                return Mathf.Clamp01(MeasureProgress * 4f);
            }
        }
        public float Beat2Progress
        {
            get
            {
                return Mathf.Clamp01(MeasureProgress * 4f - 1f);
            }
        }
        public float Beat3Progress
        {
            get
            {
                return Mathf.Clamp01(MeasureProgress * 4f - 2f);
            }
        }
        public float Beat4Progress
        {
            get
            {
                return Mathf.Clamp01(MeasureProgress * 4f - 3f);
            }
        }

        void Update()
        {
            // With no clip there is nothing to measure against, so smoothedProgress keeps its last
            // value.
            if (Singleton<AudioManager>.Instance.MusicSource.clip == null)
                return;

            // Extreme smoothing...
            float immediateProgress = Singleton<AudioManager>.Instance.MusicSource.timeSamples;
            float totalAmount = Singleton<AudioManager>.Instance.MusicSource.clip.samples;

            float progress = immediateProgress / totalAmount;

            // Dead-reckons progress from frame time over clip length, wrapping at 1 so the
            // estimate loops with the clip.
            smoothedProgress = Mathf.Repeat(smoothedProgress + Time.deltaTime / Singleton<AudioManager>.Instance.MusicSource.clip.length, 1);

            // wrappedDiff is the distance around the loop. A gap above 0.1 snaps to the real
            // position; a smaller plain gap is closed by 1% per frame. Near the loop seam neither
            // branch runs: real 0.02 against estimate 0.97 gives diff 0.95 and wrappedDiff 0.05,
            // so the estimate runs free until it also wraps.
            float diff = Mathf.Abs(progress - smoothedProgress);
            float wrappedDiff = diff;

            if (wrappedDiff > 0.5f)
                wrappedDiff = 1f - wrappedDiff;

            if (wrappedDiff > 0.1f)
            {
                smoothedProgress = progress;
            }
            else if (diff <= 0.1f)
            {
                smoothedProgress = Mathf.Lerp(smoothedProgress, progress, 0.01f);
            }

            #region Disable parties when game stops
            if (!Singleton<ThisGame>.Instance.GameStarted)
            {
                // Deactivating triggers OnDisable, which removes the end-game listener and clears
                // PreventRecording.
                gameObject.SetActive(false);

                Camera mainCamera = Camera.main;
                if (mainCamera != null)
                {
                    mainCamera.transform.position += new Vector3(0, 1000, 0);
                }
            }
            else if (Singleton<HUD>.Instance.CurrentPage == Singleton<HUD>.Instance.GamePage)
            {
                // This runs every frame while the HUD shows the game page, so DisplayCredits is
                // called repeatedly.
                Singleton<HUD>.Instance.DisplayCredits();
            }
            #endregion
        }

        #region Event handling
        void OnEnable()
        {
            // Paired with the removal in OnDisable, so completion score is only added while this
            // object is active.
            Singleton<ThisGame>.Instance.OnEndGame.AddListener(OnBeforeEndGame);
            Singleton<ThisGame>.Instance.PreventRecording = true;
            Singleton<HUD>.Instance.DisplayCredits();
        }

        void OnDisable()
        {
            Singleton<ThisGame>.Instance.OnEndGame.RemoveListener(OnBeforeEndGame);
            Singleton<ThisGame>.Instance.PreventRecording = false;
        }

        void OnBeforeEndGame()
        {
            Singleton<PlayerProgress>.Instance.Score += ScoreForCompletion;
        }
        #endregion
    }
}
