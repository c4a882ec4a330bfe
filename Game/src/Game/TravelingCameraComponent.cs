using System.Linq;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Moves its camera object along a path: the children of <see cref="Path"/>, in order, are the
    /// waypoints.
    /// The camera travels at <see cref="Speed"/> times <see cref="SpeedMultiplier"/> metres a
    /// second; at the last waypoint it sends <see cref="CallbackStep"/> to the UI.
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/UI/Traveling Camera", false)]
    public class TravelingCameraComponent : Component
    {
        [Field]
        public GameObject Path { get; set; }
        [Field]
        public float Speed { get; set; } = 1f;

        public float SpeedMultiplier { get; set; } = 1f;

        /// <summary>The UI event sent when the travel ends; none when empty.</summary>
        public string CallbackStep { get; set; }

        /// <summary>Seconds the whole path takes at <see cref="Speed"/>, from <see cref="ComputeTotalTravelDuration"/>.</summary>
        public double totalTravelDuration;

        private Vector3[] path = new Vector3[0];
        private float travelled = -1f;

        public void ComputeTotalTravelDuration()
        {
            path = Path?.Children.Select(x => x.WorldPosition).ToArray() ?? new Vector3[0];
            var length = 0f;
            for (var i = 1; i < path.Length; i++)
                length += Vector3.Distance(path[i - 1], path[i]);
            totalTravelDuration = Speed > 0f ? length / Speed : 0.0;
        }

        /// <summary>Puts the camera back on the first waypoint and starts the travel.</summary>
        public void RestartTraveling()
        {
            ComputeTotalTravelDuration();
            travelled = 0f;
            Log.Info("camera travel: " + GameObject.Name + " " + path.Length + " waypoints");
            Move(0f);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (travelled >= 0f)
                Move(Speed * SpeedMultiplier * World.DeltaTime.Seconds);
        }

        private void Move(float distance)
        {
            travelled += distance;
            var left = travelled;
            for (var i = 1; i < path.Length; i++)
            {
                var segment = Vector3.Distance(path[i - 1], path[i]);
                if (left <= segment)
                {
                    GameObject.WorldPosition = Vector3.Lerp(path[i - 1], path[i], segment > 0f ? left / segment : 1f);
                    return;
                }
                left -= segment;
            }
            if (path.Length > 0)
                GameObject.WorldPosition = path[path.Length - 1];
            travelled = -1f;
            if (!string.IsNullOrEmpty(CallbackStep))
                World.GetUI()?.DispatchEvent(CallbackStep);
        }
    }
}
