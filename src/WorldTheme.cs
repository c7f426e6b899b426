/*
 * Asset describing a world theme: stage and room counts, prefab collections for rooms, joints,
 * entrances, exits and sides, music and camera style. It also holds replacement pairs that swap
 * collections, meshes and materials. A static stack of themes lets generation code push the theme
 * in force and read it back through Current.
 */
using System.Collections.Generic;
using UnityEngine;
using Skeletomb;

namespace Skeletomb
{
    #region WorldTheme

    public class WorldTheme : ScriptableObject
    {
        [RangeAttribute(1, 4)]
        public int StageCount = 2;

        [RangeAttribute(1, 10)]
        public int RoomCount = 4;

        /// <summary>
        /// Shared by all callers, so each Push must be matched by a Pop, as the world builder
        /// classes do around their work.
        /// </summary>
        static Stack<WorldTheme> ThemeStack = new Stack<WorldTheme>();
        public static WorldTheme Current { get; private set; }

        /// <summary>
        /// Current becomes the pushed theme.
        /// </summary>
        public static void Push(WorldTheme theme)
        {
            ThemeStack.Push(theme);
            Current = theme;
        }

        public static void Pop()
        {
            Current = ThemeStack.Pop();
        }

        public int ScorePerStage;
        public SocialElement CompleteAchievement;
        public SocialElement CompleteAchievementPlay2;

        public WorldTheme NextTheme;
        public WorldTheme SideTheme;

        public PrefabCollection Environments;

        /// <summary>
        /// Endless mode always plays the audio manager's endless track; other modes use this
        /// theme's own music.
        /// </summary>
        public AudioAsset GetBackgroundMusic()
        {
            switch (GameSettings.Instance.GameMode)
            {
                case GameModes.Endless:
                    {
                        return AudioManager.Instance.EndlessMusic;
                    }
            }
            return BackgroundMusicAsset;
        }

        public CameraStyle DefaultCameraStyle;
        public AudioAsset BackgroundMusicAsset;

        #region Pairs for Replacement

        /// <summary>
        /// Original and Replacement form one swap entry. The empty subclasses below fix T so the
        /// arrays hold concrete pair types.
        /// </summary>
        [System.Serializable]
        public class GeneralPair<T> where T : UnityEngine.Object
        {
            public T Original;
            public T Replacement;
        }

        [System.Serializable]
        public class CollectionPair : GeneralPair<PrefabCollection>
        {
        }

        [System.Serializable]
        public class MaterialPair : GeneralPair<Material>
        {
        }

        [System.Serializable]
        public class MeshPair : GeneralPair<Mesh>
        {
        }

        #endregion

        #region Replacements

        public CollectionPair[] CollectionPairs;
        /// <summary>
        /// A single extra pair, applied only while the player's maximum health is 3 or less.
        /// </summary>
        public CollectionPair CollectionPairsForNewbiesOnly = null;
        public MaterialPair[] MaterialPairs;
        public MeshPair[] MeshPairs;
        public PrefabCollection Rooms;
        public PrefabCollection Joints;
        public PrefabCollection LeftSides;
        public PrefabCollection RightSides;
        public PrefabCollection TransitionEntrances;
        public PrefabCollection Entrances;
        public PrefabCollection Exits;
        public PrefabCollection TransitionExits;

        /// <summary>
        /// Returns the replacement of the first pair whose Original matches, otherwise the newbie
        /// pair if it applies, otherwise the input unchanged. A matching pair with a null
        /// Replacement returns null.
        /// </summary>
        public PrefabCollection ApplyTheme(PrefabCollection original)
        {
            for (int i = 0, c = CollectionPairs.Length; i < c; ++i)
            {
                CollectionPair pair = CollectionPairs[i];
                if (pair.Original == original)
                {
                    return pair.Replacement;
                }
            }

            // Checked only after no regular pair matches. With MaxHealth 3 the newbie swap
            // applies; with 4 it does not. The Original null check keeps an unset pair from
            // matching a null input.
            if (CollectionPairsForNewbiesOnly != null &&
                CollectionPairsForNewbiesOnly.Original != null &&
                Player.Instance.Character.Health.MaxHealth <= 3 &&
                CollectionPairsForNewbiesOnly.Original == original)
            {
                return CollectionPairsForNewbiesOnly.Replacement;
            }

            return original;
        }

        /// <summary>
        /// Same first-match lookup for meshes. MeshPairs is read without a null check, so it must
        /// be set.
        /// </summary>
        public Mesh ApplyTheme(Mesh original)
        {
            for (int i = 0, c = MeshPairs.Length; i < c; ++i)
            {
                MeshPair pair = MeshPairs[i];
                if (pair.Original == original)
                {
                    return pair.Replacement;
                }
            }
            return original;
        }

        /// <summary>
        /// Same first-match lookup for materials. MaterialPairs must be set as well.
        /// </summary>
        public Material ApplyTheme(Material original)
        {
            for (int i = 0, c = MaterialPairs.Length; i < c; ++i)
            {
                MaterialPair pair = MaterialPairs[i];
                if (pair.Original == original)
                {
                    return pair.Replacement;
                }
            }
            return original;
        }

        #endregion

        public string[] Names;
        public bool DisplayStageTitle = true;
        public bool CheckpointAllowed = true;
    }

    #endregion
}
