/*
 * Moves an orthographic camera to follow the focus bounds reported by CameraFocusPoint, blending
 * between CameraStyle presets through smoothed rotation, offsets, zoom and shadow distance. Game,
 * level, room, player-move and attack events choose the style: the title style before the game
 * starts, the default on start or level load, and block or room styles as the player moves.
 * LateUpdate calls UpdateCamera every frame. UpdateCamera keeps the focus fixed under rotation
 * changes, eases toward the target offset plus a small bob, adds a short zoom after attacks and
 * pushes the shadow distance into QualitySettings.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
    [RequireComponent(typeof(Camera))]
    public class PlayerCamera : MonoBehaviour
    {
        Camera attachedCamera;

        public Transform Target;
        public float Speed = 5f;
        public Vector3 SpeedScale = new Vector3(1f, 0.5f, 1f);
        public AnimationCurve TransitionCurve;

        public CameraStyle DefaultStyle;
        public CameraStyle TitleStyle;

        [Range(0, 1)]
        public float BobRadius = 0.05f;
        [Range(1, 20)]
        public float BobDurationX = 7;
        [Range(1, 20)]
        public float BobDurationY = 13;
        [Range(1, 100)]
        public float MaxDelta = 8;

        /// <summary>
        /// Created in Start with TransitionCurve; SetStyle assigns new values and durations, and
        /// UpdateCamera reads them every frame.
        /// </summary>
        SmoothQuaternion selectedRotation;
        SmoothVector3 selectedLocalPosition;
        SmoothVector3 selectedWorldOffset;
        SmoothFloat selectedZoom;
        SmoothFloat selectedShadowDistance;
        [Range(0, 1)]
        public float FocusZoomAmount = 0.25f;
        [Range(0, 5)]
        public float FocusZoomDuration = 2f;

        OrthographicSquare orthographicHelper;
        SmoothFloat focusZoom;
        CameraStyle lastStyle;

        Vector3 lastBoundsCenter = Vector3.zero;

        /// <summary>
        /// Seconds remaining of the post-attack focus zoom, set by OnAttack and counted down in
        /// UpdateCamera.
        /// </summary>
        float attackTimer;

        void Start()
        {
            attachedCamera = GetComponent<Camera>();
            orthographicHelper = GetComponent<OrthographicSquare>();

            selectedRotation = new SmoothQuaternion(1f, TransitionCurve);
            selectedZoom = new SmoothFloat(1f, TransitionCurve);
            selectedShadowDistance = new SmoothFloat(1f, TransitionCurve);
            selectedLocalPosition = new SmoothVector3(1f, TransitionCurve);
            selectedWorldOffset = new SmoothVector3(1f, TransitionCurve);

            focusZoom = new SmoothFloat(FocusZoomDuration, TransitionCurve);

            if (Application.isPlaying)
            {
                // OnDestroy removes exactly these three listeners, each guarded by its own
                // play-mode and null check.
                Singleton<WorldBuilder>.Instance.OnLevelLoaded.AddListener(OnLevelLoaded);
                Singleton<PlayerProgress>.Instance.OnRoomChanged.AddListener(OnRoomChanged);
                Singleton<Player>.Instance.Character.OnMoveComplete.AddListener(OnPlayerMoved);
            }
            Singleton<Player>.Instance.Character.OnAttack.AddListener(OnAttack);
            Singleton<ThisGame>.Instance.OnStartGame.AddListener(OnStartGame);
            Singleton<ThisGame>.Instance.OnNewGame.AddListener(OnNewGame);

            // Called directly so the camera starts snapped to the title style without waiting for
            // the event.
            OnNewGame();
        }

        void OnDestroy()
        {
            if (Application.isPlaying)
            {
                if (Singleton<WorldBuilder>.Instance != null)
                    Singleton<WorldBuilder>.Instance.OnLevelLoaded.RemoveListener(OnLevelLoaded);

                if (Singleton<PlayerProgress>.Instance != null)
                    Singleton<PlayerProgress>.Instance.OnRoomChanged.RemoveListener(OnRoomChanged);

                if (Singleton<Player>.Instance != null)
                    Singleton<Player>.Instance.Character.OnMoveComplete.RemoveListener(OnPlayerMoved);
            }
        }

        void SetStyle(CameraStyle style, bool force = false)
        {
            // Before the game starts every request becomes TitleStyle, so block or room styles
            // cannot take over the title view.
            if (!Singleton<ThisGame>.Instance.GameStarted)
                style = TitleStyle;

            // Re-requesting the current style does nothing, even with force, so OnLevelLoaded does
            // not snap if DefaultStyle is already active.
            if (style == null || style == lastStyle)
                return;

            // Uses the longer of the two durations: going from a 2-second style to a 0.5-second
            // one still blends over 2 seconds.
            float duration = style.TransitionDuration;
            if (lastStyle != null)
                duration = Mathf.Max(duration, lastStyle.TransitionDuration);

            selectedRotation.SetDuration(duration);
            selectedZoom.SetDuration(duration);
            selectedShadowDistance.SetDuration(duration);
            selectedLocalPosition.SetDuration(duration);
            selectedWorldOffset.SetDuration(duration);

            selectedRotation.Value = Quaternion.Euler(style.Rotation);
            selectedZoom.Value = style.Zoom;
            // Shadow distance grows with the camera's local offset. ShadowDistance 20 with
            // LocalPosition (0, 0, -30) gives 50.
            selectedShadowDistance.Value = style.ShadowDistance + style.LocalPosition.magnitude;
            selectedLocalPosition.Value = style.LocalPosition;
            selectedWorldOffset.Value = style.WorldOffset;

            // Forcing jumps every blend to its end and repositions at once instead of waiting for
            // LateUpdate.
            if (force)
            {
                selectedRotation.SkipAnimation();
                selectedZoom.SkipAnimation();
                selectedShadowDistance.SkipAnimation();
                selectedLocalPosition.SkipAnimation();
                selectedWorldOffset.SkipAnimation();

                UpdateCamera(true);
            }

            lastStyle = style;
        }

        void OnNewGame()
        {
            SetStyle(TitleStyle, true);
        }

        void OnStartGame()
        {
            SetStyle(DefaultStyle);
        }

        void OnAttack(Character character)
        {
            attackTimer = FocusZoomDuration;
        }

        void OnLevelLoaded()
        {
            SetStyle(DefaultStyle, true);
        }

        void OnPlayerMoved(Character character)
        {
            // A block's own style wins; without one, the room's style is used; with no block
            // properties nothing changes.
            BlockProperties properties = Singleton<Player>.Instance.Character.CurrentBlockProperties;
            if (properties != null)
            {
                if (properties.CameraStyle != null)
                {
                    SetStyle(properties.CameraStyle);
                    return;
                }
                else
                {
                    OnRoomChanged();
                }
            }
        }

        void OnRoomChanged()
        {
            // Falls back from the room's style to the theme's default and then to DefaultStyle.
            if (Singleton<PlayerProgress>.Instance.CurrentRoom != null
                && Singleton<PlayerProgress>.Instance.CurrentRoom.InstanceProperties)
            {
                CameraStyle style = Singleton<PlayerProgress>.Instance.CurrentRoom.InstanceProperties.CameraStyle;
                if (style == null)
                {
                    style = WorldTheme.Current.DefaultCameraStyle;
                    if (style == null)
                    {
                        style = DefaultStyle;
                    }
                }

                SetStyle(style);
            }
        }

        void UpdateCamera(bool force = false)
        {
            Bounds boundedRange = CameraFocusPoint.GetLocalBounds(attachedCamera);
            Vector3 boundsCenter = boundedRange.center;

            // A jump of the focus center beyond MaxDelta, 8 units by default, forces ratio to 1
            // below, so the camera cuts instead of gliding.
            bool largeDelta = (boundsCenter - lastBoundsCenter).magnitude > MaxDelta;
            lastBoundsCenter = boundsCenter;

            Vector3 focusLocalPosition = selectedLocalPosition.Value;
            // The focus point is the bounds center in world space plus the style's world offset,
            // then expressed in the camera's local space.
            Vector3 focusWorldPosition = transform.TransformPoint(boundsCenter) + selectedWorldOffset.Value;
            Vector3 focusLocalOffset = transform.InverseTransformPoint(focusWorldPosition);

            Quaternion targetRotation = selectedRotation.Value;
            // When rotation changes, the position is recomputed so the focus keeps the same local
            // offset, which makes the camera orbit the focus.
            if (!transform.rotation.ActuallyEquals(targetRotation))
            {
                transform.rotation = targetRotation;
                transform.position = focusWorldPosition - transform.TransformDirection(focusLocalOffset);
            }

            // Offset from where the style wants the focus in local space to where it actually is.
            Vector3 targetLocalOffset = focusLocalOffset - focusLocalPosition;

            if (BobRadius > 0)
            {
                // Different periods on x and y trace a drifting loop; with 7 and 13 seconds the
                // pattern only repeats every 91 seconds.
                targetLocalOffset.x += Mathf.Sin(Time.timeSinceLevelLoad / BobDurationX * Mathf.PI * 2f) * BobRadius;
                targetLocalOffset.y += Mathf.Cos(Time.timeSinceLevelLoad / BobDurationY * Mathf.PI * 2f) * BobRadius;
            }

            Vector3 targetWorldOffset = transform.TransformDirection(targetLocalOffset);

            // Fraction of the remaining offset covered this frame. At 60 fps with Speed 5 this is
            // about 0.083 per frame, and the default SpeedScale halves it again on y.
            float ratio = Mathf.Clamp01(Time.deltaTime * Speed);

            if (!Application.isPlaying) ratio = 1;
            if (largeDelta) ratio = 1;

            Vector3 worldTranslation = targetWorldOffset * ratio;
            worldTranslation.x *= SpeedScale.x;
            worldTranslation.y *= SpeedScale.y;
            worldTranslation.z *= SpeedScale.z;
            transform.position += worldTranslation;

            // While the timer runs, the focus zoom targets -FocusZoomAmount, blending over
            // FocusZoomDuration. With zoom 5 and amount 0.25 the size settles at 4.75, then
            // returns to 5.
            if (attackTimer > 0)
            {
                attackTimer -= Time.deltaTime;
                focusZoom.Value = -FocusZoomAmount;
            }
            else
            {
                focusZoom.Value = 0;
            }

            orthographicHelper.OrthographicSize = selectedZoom.Value + focusZoom.Value;

            float shadowDistance = selectedShadowDistance.Value;
            // QualitySettings is only written when the value actually differs.
            if (QualitySettings.shadowDistance != shadowDistance)
                QualitySettings.shadowDistance = shadowDistance;
        }

        // Late update anchors the camera after everything has updated on its own
        void LateUpdate()
        {
            if (!Target) return;
            UpdateCamera();
        }
    }

    
}
