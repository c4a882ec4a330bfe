// Stand-in for the Ixtarex engine's sound component (not the engine's source): a sound playing on
// its object while the component is enabled; starting it writes one log line.
namespace Ixtarex.Engine
{
    public class SoundComponent : Component
    {
        [Sound]
        public string Sound { get; set; }

        public void SetEnabled(bool enabled)
        {
            Enabled = enabled;
        }

        public override void OnStart()
        {
            base.OnStart();
            World.Audio.PlaySound(GameObject, Sound);
        }
    }
}
