/*
 * Lays out one stage of the generated world. The constructor runs under the stage seed. For each
 * room it picks an entrance or a joint, then a room that avoids repeats until the pool runs out,
 * and after the last room an exit. It chooses transition entrances or exits when a neighbouring
 * stage uses another theme, and it builds the stage title. Load and Unload pass through the
 * segments in order while marking the stage as CurrentlyLoading. The derived properties forward to
 * the owning builder.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding.Serialization.JsonFx;
using Pathfinding.Ionic.Zip;
using Skeletomb;

namespace Skeletomb
{
    public class WorldBuilderStage
    {
        /// <summary>
        /// Set only while the constructor, Load or Unload runs.
        /// </summary>
        static public WorldBuilderStage CurrentlyLoading = null;

        public readonly string Title;
        public readonly int Seed;
        public readonly WorldBuilder Builder;
        public readonly int StageID;
        public List<WorldBuilderSegment> Segments;

        public WorldBuilderStage(WorldBuilder Builder, int StageID)
        {
            CurrentlyLoading = this;
            this.Seed = Chaos.GetSeed(Builder.Seed, StageID);
            Chaos.PushSeed(this.Seed);
            this.Builder = Builder;
            this.StageID = StageID;
            Segments = new List<WorldBuilderSegment>();

            List<PrefabEntry> usedRooms = new List<PrefabEntry>();

            // Theme reads Builder.ThemeOf(StageID), so the builder must already know this stage's
            // theme when construction starts.
            for (int i = 0; i < Theme.RoomCount; i++)
            {
                // The themes of the neighbouring stages decide whether the transition entrance or
                // exit collections replace the normal ones.
                var entranceTheme = Builder.ThemeOf(StageID - 1);
                var exitTheme = Builder.ThemeOf(StageID + 1);

                bool useEntranceTheme = (entranceTheme != this.Theme);
                bool useExitTheme = (exitTheme != this.Theme);

                switch (GameSettings.Instance.GameMode)
                {
                    case GameModes.Endless:
                        {
                            // Endless mode always uses the plain entrance and exit collections.
                            useEntranceTheme = useExitTheme = false;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

                PrefabCollection entranceCollection = Theme.Entrances;
                if (useEntranceTheme && Theme.TransitionEntrances != null)
                {
                    entranceCollection = Theme.TransitionEntrances;
                }

                PrefabCollection exitCollection = Theme.Exits;
                if (useExitTheme && Theme.TransitionExits != null)
                {
                    exitCollection = Theme.TransitionExits;
                }

                // The first room is preceded by an entrance and every later room by a joint. If
                // the entrance collection is null, the first room falls back to a joint; with no
                // joints, later rooms have nothing before them.
                if (i == 0 && entranceCollection != null)
                {
                    // Segments.Count at this moment is the new segment's index, which Load uses to
                    // find the previous segment.
                    Segments.Add(new WorldBuilderSegment(this, Segments.Count, entranceCollection.RandomPrefabEntry(null, false)));
                }
                else if (Theme.Joints != null)
                {
                    Segments.Add(new WorldBuilderSegment(this, Segments.Count, Theme.Joints.RandomPrefabEntry(null, false)));
                }

                // Rooms are drawn without repeats until every entry has been used; then the used
                // list is cleared and any room may be picked again. With three rooms and RoomCount
                // 4, the fourth pick resets the list.
                PrefabEntry entry = Theme.Rooms.RandomPrefabEntry((e) => { return !usedRooms.Contains(e); }, false);
                if (entry == null)
                {
                    usedRooms.Clear();
                    entry = Theme.Rooms.RandomPrefabEntry(null, false);
                }
                usedRooms.Add(entry);

                Segments.Add(new WorldBuilderSegment(this, Segments.Count, entry));

                // The exit follows only the last room.
                if (i == Theme.RoomCount - 1 && exitCollection != null)
                {
                    Segments.Add(new WorldBuilderSegment(this, Segments.Count, exitCollection.RandomPrefabEntry(null, false)));
                }
            }

            if (Theme.DisplayStageTitle)
            {
                switch (GameSettings.Instance.GameMode)
                {
                    case GameModes.Adventure:
                        {
                            // Adventure titles join world and level with a dash, such as 2-3.
                            Title = string.Format("{0}-{1}", World, Level);
                            break;
                        }
                    case GameModes.Endless:
                    case GameModes.Labyrinth:
                        {
                            // Endless and Labyrinth titles are the one-based stage number padded
                            // to two digits: StageID 4 gives "05".
                            Title = string.Format("{0:00}", StageID + 1);
                            break;
                        }
                    default:
                        {
                            Title = string.Empty;
                            break;
                        }
                }
            }
            else
            {
                Title = string.Empty;
            }
            // The seed pushed at the start is popped only here, so every random choice above uses
            // this stage's seed.
            Chaos.PopSeed();
            CurrentlyLoading = null;
        }

        public int Playthrough
        {
            get { return Builder.PlaythroughOf(StageID); }
        }

        public int World
        {
            get { return Builder.WorldOf(StageID); }
        }

        public int Level
        {
            get { return Builder.LevelOf(StageID); }
        }

        public WorldTheme Theme
        {
            get { return Builder.ThemeOf(StageID); }
        }

        public GameObject Environment
        {
            get { return Theme.Environments.PrefabEntries[Builder.EnvironmentIndexOf(StageID)].Prefab; }
        }

        public int SegmentCount
        {
            // Two segments per room plus one: RoomCount 4 gives 9, the count built when the
            // entrance or joint and exit collections are all present.
            get { return (Theme.RoomCount * 2) + 1; }
        }

        /// <summary>
        /// Searches every Door under the builder, not only this stage's segments, and returns the
        /// first entrance found, or null if there is none.
        /// </summary>
        public Door GetEntranceDoor()
        {
            foreach (var door in this.Builder.GetComponentsInChildren<Door>())
            {
                if (door.DoorType == Door.DoorTypes.Entrance)
                {
                    return door;
                }
            }
            return null;
        }

        public Door GetExitDoor()
        {
            foreach (var door in this.Builder.GetComponentsInChildren<Door>())
            {
                if (door.DoorType == Door.DoorTypes.Exit)
                {
                    return door;
                }
            }
            return null;
        }

        /// <summary>
        /// Segments load in list order, which their snapping requires. The stage seed stays pushed
        /// beneath each segment's own seed.
        /// </summary>
        public void Load()
        {
            CurrentlyLoading = this;
            Chaos.PushSeed(Seed);
            foreach (WorldBuilderSegment segment in this.Segments)
            {
                segment.Load();
            }
            Chaos.PopSeed();
            CurrentlyLoading = null;
        }

        public void Unload()
        {
            CurrentlyLoading = this;
            foreach (WorldBuilderSegment segment in this.Segments)
            {
                segment.Unload();
            }
            CurrentlyLoading = null;
        }
    }
}
