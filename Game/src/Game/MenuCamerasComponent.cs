using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// The main menu's cameras, by their object's name: cuts and timed moves between them, the
    /// view's blur, the drag rotation of the shown model (or of the camera's pivot when no model is
    /// given) within limits, smooth rotations, and the slide of the crates list step by step. Each callback given
    /// is sent to the UI when its move or blur is done (at once for a cut).
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/UI/Menu Cameras", false)]
    public class MenuCamerasComponent : Component
    {
        public enum RotationMode
        {
            /// <summary>The shortest way from the start to the end orientation.</summary>
            Free,
            /// <summary>Around the vertical axis, the yaw only increasing (a whole turn for a small step back).</summary>
            IncreasingAngle,
        }

        private class SmoothRotation
        {
            public GameObject Target;
            public Quaternion Start, End;
            public float Duration, Elapsed;
            public RotationMode Mode;
        }

        private class CameraMove
        {
            public GameObject Camera;
            public Vector3 From, To;
            public Quaternion FromRotation, ToRotation;
            public float Duration, Elapsed;
            public string Callback;
        }

        [Field]
        public string StartCamera { get; set; } = "MercCamera";

        private readonly Dictionary<string, CameraComponent> cameras = new Dictionary<string, CameraComponent>();
        private readonly List<SmoothRotation> smoothRotations = new List<SmoothRotation>();
        private readonly List<CameraMove> cameraMoves = new List<CameraMove>();
        private readonly List<KeyValuePair<float, string>> blurCallbacks = new List<KeyValuePair<float, string>>();

        /// <summary>The name the current camera is known by.</summary>
        public string CurrentCameraId
        {
            get { return cameras.FirstOrDefault(x => x.Value == World.MainCamera).Key ?? World.MainCamera?.GameObject.Name; }
        }

        public override void OnStart()
        {
            base.OnStart();
            CreateCamerasList();
            if (World.MainCamera == null)
                MoveToCamera(null, StartCamera);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            var dt = World.DeltaTime.Seconds;

            foreach (var rotation in smoothRotations.ToList())
            {
                rotation.Elapsed += dt;
                if (rotation.Duration < 0f)
                {
                    // Endless: End is the step added each frame.
                    rotation.Target.LocalRotation = rotation.Target.LocalRotation * rotation.End;
                    continue;
                }
                var progress = rotation.Duration > 0f ? GameMath.Clamp01(rotation.Elapsed / rotation.Duration) : 1f;
                if (rotation.Mode == RotationMode.Free)
                {
                    rotation.Target.LocalRotation = Quaternion.Slerp(rotation.Start, rotation.End, progress);
                }
                else
                {
                    var angle = (rotation.Start.Inverse() * rotation.End).ToEulerDeg().Y;
                    if (angle <= 0f)
                        angle += 360f;
                    rotation.Target.LocalRotation = rotation.Start * Quaternion.FromEulerDeg(0f, angle * progress, 0f);
                }
                if (progress >= 1f)
                    smoothRotations.Remove(rotation);
            }

            foreach (var move in cameraMoves.ToList())
            {
                move.Elapsed += dt;
                var progress = move.Duration > 0f ? GameMath.Clamp01(move.Elapsed / move.Duration) : 1f;
                move.Camera.WorldPosition = Vector3.Lerp(move.From, move.To, progress);
                move.Camera.WorldRotation = Quaternion.Slerp(move.FromRotation, move.ToRotation, progress);
                if (progress >= 1f)
                {
                    cameraMoves.Remove(move);
                    DispatchCallback(move.Callback);
                }
            }

            for (var i = blurCallbacks.Count - 1; i >= 0; i--)
            {
                var left = blurCallbacks[i].Key - dt;
                var callback = blurCallbacks[i].Value;
                if (left > 0f)
                {
                    blurCallbacks[i] = new KeyValuePair<float, string>(left, callback);
                    continue;
                }
                blurCallbacks.RemoveAt(i);
                DispatchCallback(callback);
            }
        }

        /// <summary>Adds the cameras of the scene not yet known (e.g. those of assets just enabled).</summary>
        public void CreateCamerasList()
        {
            foreach (var camera in World.Root.AllComponents.OfType<CameraComponent>())
            {
                if (!cameras.ContainsKey(camera.GameObject.Name))
                    cameras[camera.GameObject.Name] = camera;
            }
        }

        /// <summary>
        /// Knows the camera refCamera of a weapon model (or, without one, the menu's camera of that
        /// name) as cameraId, for the beauty shot of weapon objectId.
        /// </summary>
        public void ReferenceNewWeaponCamera(GameObject target, string objectId, string cameraId, string refCamera)
        {
            var camera = target?.GetChildByName(refCamera)?.GetComponent<CameraComponent>() ?? GetCamera(refCamera);
            if (camera == null)
            {
                Log.Warning("No camera " + refCamera + " for " + objectId);
                return;
            }
            cameras[cameraId] = camera;
        }

        /// <summary>The camera at the end of a zoomed swipe right from fromCamera; fromCamera if it has none.</summary>
        public string GetZoomSwipeRightEndCamera(string fromCamera)
        {
            var camera = fromCamera + "ZoomSwipeRightEnd";
            return GetCamera(camera) != null ? camera : fromCamera;
        }

        /// <summary>Cuts to the camera.</summary>
        public void MoveToCamera(string callback, string cameraId)
        {
            var camera = GetCamera(cameraId);
            if (camera == null)
            {
                Log.Warning("No menu camera " + cameraId);
                return;
            }
            World.MainCamera = camera;
            DispatchCallback(callback);
        }

        /// <summary>Moves the view from the current camera to the camera positionId over duration seconds.</summary>
        public void MoveBgSceneCamera(string callback, string positionId, float duration)
        {
            var camera = GetCamera(positionId);
            if (camera == null)
            {
                Log.Warning("No menu camera " + positionId);
                return;
            }
            var from = World.MainCamera?.GameObject ?? camera.GameObject;
            var move = new CameraMove
            {
                Camera = camera.GameObject,
                From = from.WorldPosition,
                To = camera.GameObject.WorldPosition,
                FromRotation = from.WorldRotation,
                ToRotation = camera.GameObject.WorldRotation,
                Duration = duration,
                Callback = callback,
            };
            cameraMoves.RemoveAll(x => x.Camera == move.Camera);
            cameraMoves.Add(move);
            World.MainCamera = camera;
            camera.GameObject.WorldPosition = move.From;
            camera.GameObject.WorldRotation = move.FromRotation;
        }

        /// <summary>Blurs the current camera's view to finalBlur over duration seconds.</summary>
        public void ApplyBlur(string callback, float duration, float finalBlur, float sigmaHorizontal, float sigmaVertical)
        {
            World.MainCamera?.SetBlur(finalBlur, sigmaHorizontal, sigmaVertical, duration);
            blurCallbacks.Add(new KeyValuePair<float, string>(duration, callback));
        }

        /// <summary>
        /// Turns target (the camera's pivot when null) from startOrientation by a drag (delta: how
        /// far the drag has gone since it began, in screen widths): speed degrees a width, X around
        /// the vertical axis and Y around the horizontal one, within maxRotationX / maxRotationY
        /// (NaN: no limit).
        /// </summary>
        public void RotateObject(GameObject target, Quaternion startOrientation, Vector2 delta, Vector2 maxRotationX, Vector2 maxRotationY, float speed)
        {
            var go = target ?? World.MainCamera?.GameObject.Parent;
            if (go == null)
                return;
            var yaw = Limit(delta.X * speed, maxRotationX);
            var pitch = Limit(delta.Y * speed, maxRotationY);
            go.LocalRotation = startOrientation * Quaternion.FromEulerDeg(pitch, yaw, 0f);
        }

        /// <summary>
        /// Turns target (the camera's pivot when null) from start to end over duration seconds; a
        /// negative duration turns it by the step end each frame until stopped.
        /// </summary>
        public void RotateObjectSmooth(GameObject target, Quaternion start, Quaternion end, float duration, RotationMode mode)
        {
            var go = target ?? World.MainCamera?.GameObject.Parent;
            if (go == null)
                return;
            smoothRotations.RemoveAll(x => x.Target == go);
            smoothRotations.Add(new SmoothRotation { Target = go, Start = start, End = end, Duration = duration, Mode = mode });
        }

        public void StopSmoothRotation()
        {
            smoothRotations.Clear();
        }

        /// <summary>
        /// Slides the current camera (and the background stage) sideways by a drag delta; their
        /// offsets from the start positions stay within maxSlideX / maxBackgroundSlideX.
        /// </summary>
        public void SlideCratesList(Vector3 startPosition, Vector3 backgroundStartPosition, Vector2 delta, Vector2 maxSlideX, Vector2 maxBackgroundSlideX, float speed)
        {
            var camera = World.MainCamera?.GameObject;
            if (camera != null)
                camera.LocalPosition = camera.LocalPosition.WithX(startPosition.X + Limit(camera.LocalPosition.X + delta.X * speed - startPosition.X, maxSlideX));
            var background = GameObject.GetComponent<MainMenuComponent>()?.BackgroundStageGameObject;
            if (background != null)
                background.LocalPosition = background.LocalPosition.WithX(backgroundStartPosition.X + Limit(background.LocalPosition.X + delta.X * speed - backgroundStartPosition.X, maxBackgroundSlideX));
        }

        private static float Limit(float value, Vector2 range)
        {
            return range.IsNaN ? value : GameMath.Clamp(value, GameMath.Min(range.X, range.Y), GameMath.Max(range.X, range.Y));
        }

        private CameraComponent GetCamera(string cameraId)
        {
            CameraComponent camera;
            if (string.IsNullOrEmpty(cameraId))
                return null;
            if (!cameras.TryGetValue(cameraId, out camera))
            {
                CreateCamerasList();
                cameras.TryGetValue(cameraId, out camera);
            }
            return camera;
        }

        private void DispatchCallback(string callback)
        {
            if (!string.IsNullOrEmpty(callback))
                World.GetUI()?.DispatchEvent(callback);
        }
    }
}
