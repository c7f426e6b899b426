/*
 * One piece of a generated stage. The constructor reads its prefab from the given entry while the
 * stage theme and this segment's seed are in place. Load later instantiates that prefab snapped
 * after the previous segment, adds themed left and right side pieces, and attaches a Batcher. The
 * constructor, Load and Unload all set the static Current, so code run during them can find its
 * segment. Unload hides the instance, moves it away and destroys it.
 */
using UnityEngine;
using System;
using Pathfinding.Serialization.JsonFx;
using Pathfinding.Ionic.Zip;
using Skeletomb;

namespace Skeletomb
{
    public class WorldBuilderSegment
    {
        /// <summary>
        /// Obtained from Chaos from the stage seed and this segment's index.
        /// </summary>
        public readonly int Seed;
        public readonly WorldBuilderStage Stage;
        public readonly int SegmentID;

        public GameObject Prefab;
        public SegmentProperties InstanceProperties;

        /// <summary>
        /// Set only while this segment's constructor, Load or Unload runs, and null otherwise. Get
        /// checks it first.
        /// </summary>
        static public WorldBuilderSegment Current = null;

        public WorldBuilderSegment(WorldBuilderStage Stage, int SegmentIndex, PrefabEntry PrefabEntry)
        {
            this.SegmentID = SegmentIndex;
            this.Stage = Stage;
            this.Seed = Chaos.GetSeed(Stage.Seed, SegmentID);

            Current = this;
            // The theme is pushed before the seed, and the pops below run in reverse order so both
            // stacks stay balanced.
            WorldTheme.Push(Stage.Theme);
            Chaos.PushSeed(this.Seed);
            Prefab = PrefabEntry.Prefab;
            Chaos.PopSeed();
            WorldTheme.Pop();
            Current = null;
        }

        /// <summary>
        /// Stays zero until Load has created the instance.
        /// </summary>
        public int Points
        {
            get
            {
                int points = 0;
                if (InstanceProperties)
                {
                    points = InstanceProperties.TotalPoints;
                }
                return points;
            }
        }

        public int WorldSegmentID
        {
            get
            {
                // Index across the whole run: StageID 2, with 9 segments per stage and SegmentID
                // 4, gives 22.
                return (Stage.StageID * Stage.Builder.SegmentsPerStage) + SegmentID;
            }
        }

        /// <summary>
        /// Finds the segment a transform belongs to. During a segment's construction, Load or
        /// Unload, that segment is Current. Otherwise the nearest SegmentProperties in the
        /// transform's parents decides, and the result is null if there is none.
        /// </summary>
        static public WorldBuilderSegment Get(Transform t)
        {
            if (Current != null)
            {
                return Current;
            }
            SegmentProperties segmentProperties = t.GetComponentInParent<SegmentProperties>();
            if (segmentProperties)
            {
                return segmentProperties.Segment;
            }
            return null;
        }

        SegmentProperties SpawnSegment(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            // The prefab root must carry SegmentProperties, since the result is used directly.
            // Listeners of the global spawned event run before Segment and the parent are
            // assigned.
            SegmentProperties spawnedSegment = (UnityEngine.Object.Instantiate(prefab, position, rotation) as GameObject).GetComponent<SegmentProperties>();
            Spawn.FireGlobalOnSpawned(prefab, spawnedSegment.gameObject);
            spawnedSegment.Segment = this;
            spawnedSegment.transform.SetParent(this.Stage.Builder.transform);
            return spawnedSegment;
        }

        public void Load()
        {
            Current = this;
            WorldTheme.Push(Stage.Theme);
            Chaos.PushSeed(Seed);

            Vector3 segPosition = Vector3.zero;
            Quaternion segRotation = Quaternion.identity;
            // The first segment sits at the origin. Later ones snap after the previous segment's
            // instance, so segments must be loaded in index order for that instance to exist.
            if (SegmentID > 0)
            {
                var prevSegment = Stage.Segments[SegmentID - 1];
                var currProp = Prefab.GetComponent<SegmentProperties>();
                if (prevSegment != null && currProp != null)
                {
                    segPosition = Prefab.GetComponent<SegmentProperties>().SnapAfterPosition(prevSegment.InstanceProperties);
                }
            }

            InstanceProperties = SpawnSegment(Prefab, segPosition, segRotation);
            // A side theme, if present, is pushed on top while the side pieces spawn, and it is
            // popped before the stage theme.
            if (Stage.Theme.SideTheme != null)
            {
                WorldTheme.Push(Stage.Theme.SideTheme);
            }

            if (InstanceProperties.HasLeftSide)
            {
                // LeftSides and RightSides are read from the stage theme directly, not from the
                // pushed side theme.
                GameObject sidePrefab = Stage.Theme.LeftSides.RandomPrefab(null);
                Vector3 sidePosition = sidePrefab.GetComponent<SegmentProperties>().SnapLeftPosition(InstanceProperties);
                SegmentProperties spawnedSegment = SpawnSegment(sidePrefab, sidePosition, Quaternion.identity);
                // SpawnSegment first parents side pieces to the builder. They are then moved under
                // the segment instance, keeping their world position, so Unload destroys them
                // along with it.
                spawnedSegment.transform.SetParent(InstanceProperties.transform, true);
            }
            if (InstanceProperties.HasRightSide)
            {
                GameObject sidePrefab = Stage.Theme.RightSides.RandomPrefab(null);
                Vector3 sidePosition = sidePrefab.GetComponent<SegmentProperties>().SnapRightPosition(InstanceProperties);
                SegmentProperties spawnedSegment = SpawnSegment(sidePrefab, sidePosition, Quaternion.identity);
                spawnedSegment.transform.SetParent(InstanceProperties.transform, true);
            }

            if (this.Stage.Theme.SideTheme != null)
            {
                WorldTheme.Pop();
            }

            Chaos.PopSeed();
            WorldTheme.Pop();
            Current = null;

            // The Batcher is added after all pieces are under the instance and the stacks have
            // been popped.
            InstanceProperties.gameObject.AddComponent<Batcher>();
        }

        public void Unload()
        {
            Current = this;
            if (InstanceProperties != null && InstanceProperties.gameObject != null)
            {
                InstanceProperties.gameObject.SetActive(false);
                // Destroy takes effect only at the end of the frame, so the object is first
                // deactivated and moved 1000 units down to stop it acting in the meantime.
                InstanceProperties.transform.position += Vector3.down * 1000;
                GameObject.Destroy(InstanceProperties.gameObject);
            }
            Current = null;
        }
    }
}
