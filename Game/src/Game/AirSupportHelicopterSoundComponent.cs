/*
 * Plays the sound for an entity's gun and its explosion. OnStart wires up the components and
 * creates one looping emitter. OnUpdate watches the weapon's trigger and plays a start or stop cue
 * when the trigger state changes. The death handler silences the general SoundComponent and plays
 * the explosion. OnStop releases the emitter.
 */
using Ixtarex.Engine;
using Ixtarex.Aspects;
using Ixtarex.Util;
namespace Game
{
    [Component("Game Specific/Cards/Sounds/Air Support Helicopter Sound")]
    [KeepInHeadlessMode(false)]
    [FastAccess]
    public class AirSupportHelicopterSoundComponent : Component
    {
        [Sound]
        public string HelicopterWeaponSoundVXN { get; set; }

        [Sound]
        public string HelicopterExplosion { get; set; }

		/// <summary>
		/// The trigger state seen on the previous update, so each cue plays once per change rather
		/// than every frame.
		/// </summary>
		private bool wasShooting = false;
		private WeaponComponent weapon;
		private HealthComponent helicopterHealth;
		private SoundEmitter helicopterGunningSoundEmitter;

        public override void OnStart()
        {
            base.OnStart();
			helicopterHealth = GetComponent<HealthComponent>();
			var soundComponent = GetComponent<SoundComponent>();
			if (soundComponent != null)
			{
				soundComponent.SetEnabled(true);
			}
			// Subscribed here so a death at any later point mutes the component and plays the
			// explosion.
			helicopterHealth.DeathEvent += OnHelicopterDestroyed;
			weapon = GetComponent<WeaponComponent>();
			// Created once at start at the object's current world position, and reused for every
			// burst until OnStop disposes it.
			helicopterGunningSoundEmitter = World.Audio.CreateEmitter(GameObject, HelicopterWeaponSoundVXN, GameObject.WorldPosition);
        }

		private void OnHelicopterDestroyed(object sender, DamageReceivedEventArgs e)
		{
			var soundComponent = GetComponent<SoundComponent>();
			if (soundComponent != null)
			{
				soundComponent.SetEnabled(false);
			}
			World.Audio.PlaySound(GameObject, HelicopterExplosion);
		}

        public override void OnStop()
        {
            base.OnStop();

			// Nulling the emitter after disposal makes OnUpdate return early from then on.
			if (helicopterGunningSoundEmitter != null)
			{
				helicopterGunningSoundEmitter.Dispose();
				helicopterGunningSoundEmitter = null;
			}
        }

        public override void OnUpdate()
        {
			if (helicopterGunningSoundEmitter == null)
			{
				return;
			}

			// Trigger goes from released to pulled: starts the intro-and-loop cue. Trigger goes
			// from pulled to released: plays the tail cue.
			if (!wasShooting && weapon.TriggerPulled)
			{
				helicopterGunningSoundEmitter.PlayVXN("introloop");
				wasShooting = true;
			}
			else if (wasShooting && !weapon.TriggerPulled)
			{
				helicopterGunningSoundEmitter.PlayVXN("out");
				wasShooting = false;
			}
        }
    }
}
