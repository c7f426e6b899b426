/*
 * Drives the global shader state for height fog, trilight ambient lighting and a scrolling canopy
 * texture from inspector fields, and it runs in edit mode as well as in play. OnEnable sets the
 * fog, ambient and canopy values and hooks the player's move-complete event for footstep effects.
 * OnDisable resets the fog and unhooks that event. LateUpdate refreshes the values that change
 * every frame: the canopy scroll offset, the player position and, while playing with
 * FollowPlayerHeight set, the fog start height. SetPosition moves FollowRoot, or this object when
 * FollowRoot is unset, and keeps the old height unless FollowPlayerHeight is set.
 */
using Rendering = UnityEngine.Rendering;
using UnityEngine;

namespace Skeletomb
{
    [ExecuteInEditMode]
    public class Environment : MonoBehaviour
    {
        /// <summary>
        /// For example, with FollowPlayerHeight off, an old position of (0,3,0) and a request for
        /// (5,9,2) give (5,3,2): only X and Z are taken.
        /// </summary>
        public void SetPosition(Vector3 position)
        {
            var t = FollowRoot != null ? FollowRoot : transform;
            var oldPos = t.position;

            if (!FollowPlayerHeight)
                position.y = oldPos.y;

            t.position = position;
        }

        /// <summary>
        /// The two canopy keywords never end up enabled together. With a texture, CanopyAsMask
        /// picks CANOPY_MASK, otherwise CANOPY_SHADOWS is used. With no texture, both are disabled.
        /// </summary>
        public void SetupEnvironment()
        {
            RenderSettings.ambientMode = Rendering.AmbientMode.Trilight;
            RenderSettings.ambientGroundColor = AmbientGroundColor;
            RenderSettings.ambientEquatorColor = AmbientEquatorColor;
            RenderSettings.ambientSkyColor = AmbientSkyColor;
            RenderSettings.ambientIntensity = AmbientIntensity;

            if (CanopyTexture != null && CanopyAsMask == true)
                Shader.EnableKeyword("CANOPY_MASK");
            else
                Shader.DisableKeyword("CANOPY_MASK");

            if (CanopyTexture != null && CanopyAsMask == false)
                Shader.EnableKeyword("CANOPY_SHADOWS");
            else
                Shader.DisableKeyword("CANOPY_SHADOWS");

            // Falls back to Unity's white texture, so the global canopy texture is bound even when
            // CanopyTexture is null.
            Shader.SetGlobalTexture(ShadowCanopyTextureProp.ID, CanopyTexture != null ? CanopyTexture : Texture2D.whiteTexture);
            // Packs each value with its complement. For example, strength 0.25 and chance 0.85
            // give (0.25, 0.75, 0.85, 0.15).
            Shader.SetGlobalVector(CanopyDataProp.ID, new Vector4(CanopyStrength, 1.0f - CanopyStrength, CanopyChance, 1.0f - CanopyChance));
        }

        /// <summary>
        /// The base fog color. SetupFog also copies it to the main camera's background and
        /// subtracts it from MistColor to form the mist delta.
        /// </summary>
        public Color Color;
        public Color AmbientSkyColor = Color.blue;
        public Color AmbientEquatorColor = Color.grey;
        public Color AmbientGroundColor = Color.black;
        [Range(0.0f, 1.0f)]
        public float AmbientIntensity = 1.0f;

        /// <summary>
        /// SetupFog adds the height offset to this value, and the sum becomes the x component of
        /// _SkelefogRange.
        /// </summary>
        [Range(-50.0f, 50.0f)]
        public float StartHeight;
        [Range(-50.0f, 50.0f)]
        public float Range;
        [Range(-10.0f, 10.0f)]
        public float StartZ;
        [Range(0.0f, 1.0f)]
        public float IntensityZ;
        /// <summary>
        /// Read by SetPosition, by OnEnable's height offset and by LateUpdate's per-frame fog
        /// refresh.
        /// </summary>
        public bool FollowPlayerHeight;
        public Transform FollowRoot;
        public bool EnableFog = true;

        #region Mist

        /// <summary>
        /// Only its RGB difference from Color and its own alpha reach the shader.
        /// </summary>
        public Color MistColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        [Range(0.0f, 15.0f)]
        public float SideStart = 5.0f;
        [Range(0.0f, 10.0f)]
        public float SideRange = 6.0f;

        [Range(1.0f, 100.0f)]
        public float RangeZ = 20.0f;

        public float FollowSpeed = 1.0f;

        #endregion // Mist

        #region ShadowCanopy

        public Texture2D CanopyTexture;
        public bool CanopyAsMask;

        public Vector2 CanopyOffset = Vector2.zero;
        public Vector2 CanopySpeed = Vector2.zero;
        [Range(1.0f, 100.0f)]
        public float CanopyScale = 10.0f;
        [Range(0.0f, 1.0f)]
        public float CanopyStrength = 0.25f;
        [Range(0.0f, 1.0f)]
        public float CanopyChance = 0.85f;

        #endregion // ShadowCanopy

        #region Effects

        public EffectAction FootstepEffect;
        /// <summary>
        /// OnEnable sets this when it subscribes, and OnFootstep ignores events that arrive within
        /// 0.5 s after it.
        /// </summary>
        private float footstepStartTimestamp;

        #endregion // Effects

        /// <summary>
        /// Searches by the MainCamera tag on every read. Returns null when no object has the tag or
        /// that object has no Camera.
        /// </summary>
        private Camera mainCamera
        {
            get
            {
                var cameraObj = GameObject.FindGameObjectWithTag("MainCamera");
                if (cameraObj != null)
                    return cameraObj.GetComponent<Camera>();
                return null;
            }
        }

        #region Shader Properties

        /// <summary>
        /// Each property resolves its shader ID on first use and caches it.
        /// </summary>
        private readonly GlobalShaderProperty SkelefogColorProp = new GlobalShaderProperty("_SkelefogColor");
        private readonly GlobalShaderProperty SkelefogMistColorDeltaProp = new GlobalShaderProperty("_SkelefogMistColorDelta");
        private readonly GlobalShaderProperty SkelefogRangeProp = new GlobalShaderProperty("_SkelefogRange");
        private readonly GlobalShaderProperty SkelefogZDataProp = new GlobalShaderProperty("_SkelefogZData");

        private readonly GlobalShaderProperty ShadowCanopyTextureProp = new GlobalShaderProperty("shadowCanopyTexture");
        private readonly GlobalShaderProperty CanopyOffsetScaleProp = new GlobalShaderProperty("_CanopyOffsetScale");
        private readonly GlobalShaderProperty CanopyDataProp = new GlobalShaderProperty("_CanopyData");
        private readonly GlobalShaderProperty PlayerPosProp = new GlobalShaderProperty("_PlayerPos");

        #endregion // Shader Properties

        /// <summary>
        /// Holds the object's Y at enable time when FollowPlayerHeight is set, otherwise 0.
        /// </summary>
        private float initialHeightOffset;

        private void LateUpdate()
        {
            #region Shader properties
            // The offset grows linearly with time since the level loaded, and zw hold the
            // reciprocal scale. For example, CanopySpeed (0.1,0) after 20 s adds 2 to x, and
            // CanopyScale 10 gives 0.1.
            Shader.SetGlobalVector(CanopyOffsetScaleProp.ID, new Vector4(
                CanopyOffset.x + CanopySpeed.x * Time.timeSinceLevelLoad,
                CanopyOffset.y + CanopySpeed.y * Time.timeSinceLevelLoad,
                1.0f / CanopyScale,
                1.0f / CanopyScale
            ));

            // With no player instance, _PlayerPos keeps whatever value it last held.
            Player p = Singleton<Player>.Instance;
            if (p != null)
            {
                Shader.SetGlobalVector(PlayerPosProp.ID, p.transform.position);
            }

            // Uses this object's current Y as the offset, so the fog start height follows it. In
            // edit mode the fog is set only on enable.
            if (FollowPlayerHeight && Application.isPlaying)
            {
                SetupFog(transform.position.y);
            }
            #endregion // Shader properties
        }

        private void OnEnable()
        {
            initialHeightOffset = FollowPlayerHeight ? transform.position.y : 0;
            SetupFog(initialHeightOffset);
            SetupEnvironment();

            // If we're playing, regist for footsteps
            if (FootstepEffect != null && Singleton<Player>.Instance != null)
            {
                Singleton<Player>.Instance.Character.OnMoveComplete.AddListener(OnFootstep);
                // Recording the time here lets OnFootstep skip the first half second after
                // enabling.
                footstepStartTimestamp = Time.timeSinceLevelLoad;
            }
        }

        /// <summary>
        /// Unsubscribes under the same condition used to subscribe. Ambient and canopy globals keep
        /// their last values.
        /// </summary>
        private void OnDisable()
        {
            DisableFog();

            if (FootstepEffect != null && Singleton<Player>.Instance != null)
            {
                Singleton<Player>.Instance.Character.OnMoveComplete.RemoveListener(OnFootstep);
            }
        }


        /// <summary>
        /// Leaves early through DisableFog when EnableFog is off. Otherwise the range x is
        /// StartHeight plus the offset; for example, StartHeight 2 with offset 3 gives 5.
        /// </summary>
        private void SetupFog(float heightOfset)
        {
            if (EnableFog == false)
            {
                DisableFog();
                return;
            }

            float realStartHeight = StartHeight + heightOfset;

            Shader.SetGlobalColor(SkelefogColorProp.ID, Color);

            // For example, Color (0.2,0.2,0.2) with MistColor (1,1,1,0) gives a delta of
            // (0.8,0.8,0.8,0).
            var mistColorDelta = new Vector4(
                MistColor.r - Color.r,
                MistColor.g - Color.g,
                MistColor.b - Color.b,
                MistColor.a);

            Shader.SetGlobalVector(SkelefogMistColorDeltaProp.ID, mistColorDelta);
            Shader.SetGlobalVector(SkelefogRangeProp.ID, new Vector4(realStartHeight, Range, SideStart, SideRange));
            // The Vector3 converts implicitly to a Vector4 whose w is 0.
            Shader.SetGlobalVector(SkelefogZDataProp.ID, new Vector3(StartZ, RangeZ, IntensityZ));

            var mainCam = mainCamera;
            if (mainCam != null)
                mainCam.backgroundColor = Color;
        }

        /// <summary>
        /// Writes a fully transparent fog color and fixed range and Z vectors. It leaves the mist
        /// delta and the camera background as they were.
        /// </summary>
        private void DisableFog()
        {
            Shader.SetGlobalColor(SkelefogColorProp.ID, new Color(0.0f, 0.0f, 0.0f, 0.0f));
            Shader.SetGlobalVector(SkelefogRangeProp.ID, new Vector4(0.0f, -1.0f, 1000.0f, 10.0f));
            Shader.SetGlobalVector(SkelefogZDataProp.ID, new Vector3(0.0f, 1000.0f, 0.0f));
        }

        /// <summary>
        /// Receives the player's Character.OnMoveComplete. The effect plays only when the character
        /// is out of water and its current block is not dynamic.
        /// </summary>
        private void OnFootstep(Character character)
        {
            // Don't play at start
            if (Time.timeSinceLevelLoad < footstepStartTimestamp + 0.5f)
                return;

            if (FootstepEffect != null && character != null && character.IsInWater == false && character.CurrentBlockProperties.IsDynamic == false)
            {
                FootstepEffect.InvokeEffectsAtCharacter(character);
            }
        }
    }
}
