using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
	/// <summary>
	/// The line a weapon shoots along: from Origin, along Direction, spread up to Spread.
	/// </summary>
	public struct AimCone
	{
		public Vector3 Origin;
		public Vector3 Direction;
		public Angle Spread;

		public AimCone(Vector3 origin, Vector3 direction, Angle spread)
		{
			Origin = origin;
			Direction = direction;
			Spread = spread;
		}
	}

	/// <summary>
	/// Gives a weapon the line it shoots along.
	/// </summary>
	public interface IWeaponAim
	{
		AimCone GetAimCone();
		bool IsZoomed();
	}

	public class GrabMagazineEventArgs : EventArgs
	{
	}

	/// <summary>
	/// Animates a weapon; its fire event times the shots while the trigger is pulled.
	/// </summary>
	public interface IWeaponAnimator
	{
		event Action WeaponFireEvent;
		event Action AmmoAddedEvent;
		event Action WeaponReloadedEvent;
		event Action MagazineGrabbed;
		event Action<GrabMagazineEventArgs> GrabMagazine;
		event Action MagazineReleased;
		bool WeaponTriggered { set; }
		float WeaponFireRate { set; }
		bool InterruptReload { set; }
	}

	/// <summary>
	/// What AddWeapon makes: the weapon's template and its attachments' templates.
	/// </summary>
	public class WeaponConfig
	{
		public string WeaponTemplate;
		public System.Collections.Generic.List<string> AttachmentTemplates;
	}

	/// <summary>
	/// A gun: while the trigger is pulled it fires FireRateHeld shots a second (timed by its
	/// animator when it has one), each a line test from its aim that damages the health it hits;
	/// the magazine empties and Reload refills it after ReloadDuration.
	/// </summary>
	[Component("Game Specific/Weapon/Weapon")]
	public partial class WeaponComponent : Component
	{
		/// <summary>
		/// Something that holds a weapon in hand.
		/// </summary>
		public interface ICurrentWeapon
		{
			WeaponComponent CurrentWeapon { get; }
		}

		private IWeaponAnimator weaponAnimator;
		private SceneTimer reloadTimer;
		private Time lastShotTime;
		private bool hasShot;

		public PlayerComponent Owner { get; set; }
		public DamageSourceComponent DamageSource { get; set; }
		public IWeaponAim WeaponAim { get; set; }
		public float DamageMin { get; set; } = 10f;
		public float DamageMax { get; set; } = 10f;
		public readonly MathCombo DamageMultiplier = new MathCombo();
		public Damage.Type DamageType { get; set; } = Damage.Type.Bullet;
		public float FireRateHeld { get; set; } = 10f;
		public float Range { get; set; } = 100f;
		public int MagazineSize { get; set; } = 30;
		public int Ammo { get; set; } = 30;
		public Time ReloadDuration { get; set; } = Time.FromSeconds(2);
		public bool InfiniteAmmo { get; set; }

		/// <summary>
		/// Shots still play and count, but deal no damage (a peer that does not decide damage).
		/// </summary>
		public bool FireBlanks { get; set; }
		public bool TriggerPulled { get; set; }
		public bool IsReloading => reloadTimer != null && reloadTimer.Started;
		public int ShotCount { get; private set; }
		public PointOfView PointOfView { get; private set; }
		public int CamoIndex { get; private set; }

		/// <summary>
		/// The point the shots leave from.
		/// </summary>
		public GameObject Firepoint => GameObject.GetChildByName("Firepoint", false) ?? GameObject.AddGameObject("Firepoint");

		/// <summary>
		/// The weapon's drawn model.
		/// </summary>
		public GameObject Visual => GameObject.GetChildByName("Visual", false) ?? GameObject;

		public event EventHandler<ShotFiredEventArgs> ShotFiredEvent;

		/// <summary>
		/// Each shot of a character's weapon, raised on the weapon's object so that the level hears it.
		/// </summary>
		public static readonly RoutedEvent<ShotFiredEventArgs> ShotFiredRoutedEvent = new RoutedEvent<ShotFiredEventArgs>(RoutingStrategy.Bubble);

		public IWeaponAnimator WeaponAnimator
		{
			get { return weaponAnimator; }
			set
			{
				if (weaponAnimator != null)
					weaponAnimator.WeaponFireEvent -= Shoot;
				weaponAnimator = value;
				if (weaponAnimator != null)
					weaponAnimator.WeaponFireEvent += Shoot;
			}
		}

		protected override void OnCreate()
		{
			base.OnCreate();
			reloadTimer = new SceneTimer(World);
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (IsReloading && reloadTimer.CurrentTime >= ReloadDuration)
			{
				reloadTimer.StopTimer();
				Ammo = MagazineSize;
			}
			if (weaponAnimator != null)
			{
				weaponAnimator.WeaponTriggered = TriggerPulled && CanShoot;
				weaponAnimator.WeaponFireRate = FireRateHeld;
			}
			else if (TriggerPulled && CanShoot && (!hasShot || Math.Round((World.TotalTime - lastShotTime).Milliseconds) >= 1000f / FireRateHeld))
			{
				Shoot();
			}
		}

		private bool CanShoot => !IsReloading && (InfiniteAmmo || Ammo > 0);

		/// <summary>
		/// Starts refilling the magazine; false when full, already reloading, or with infinite ammo.
		/// </summary>
		public bool Reload()
		{
			if (InfiniteAmmo || IsReloading || Ammo >= MagazineSize)
				return false;
			reloadTimer.StartTimer();
			return true;
		}

		/// <summary>
		/// One shot along the aim: the first collider within Range, not its holder's, that the level's
		/// weapon collision protections let this weapon hit takes the damage when it belongs to a health.
		/// </summary>
		private void Shoot()
		{
			if (!CanShoot)
				return;
			hasShot = true;
			lastShotTime = World.TotalTime;
			ShotCount++;
			if (!InfiniteAmmo)
				Ammo--;
			var holder = GameObject.Parent?.GetComponent<CharacterComponent>();
			var shot = new ShotFiredEventArgs(holder);
			ShotFiredEvent?.Invoke(this, shot);
			if (holder != null)
				GameObject.RaiseEvent(ShotFiredRoutedEvent, shot);
			if (FireBlanks)
				return;
			var cone = WeaponAim != null
				? WeaponAim.GetAimCone()
				: holder != null ? new AimCone(holder.EyesPosition + holder.LookDirection * 0.5f, holder.LookDirection, Angle.Zero) : new AimCone(Firepoint.WorldPosition, Firepoint.Front, Angle.Zero);
			var protections = World.LevelComponents.GetComponent<WeaponCollisionsProtectionCache>();
			var hit = World.CollideClosestWithLine(new Line3(cone.Origin, cone.Origin + cone.Direction * Range), CollisionMask.All, x => !x.GameObject.ParentsAndSelf.Contains(holder?.GameObject) && (protections == null || protections.CanCollideWith(x, this)));
			var target = hit.Collided ? hit.Collider.GameObject.ParentsAndSelf.Select(x => x.GetComponent<HealthComponent>()).FirstOrDefault(x => x != null) : null;
			if (target == null)
				return;
			var amount = (DamageMin + (DamageMax - DamageMin) * GameRandom.NonDeterministic.NextFloatInRange(0f, 1f)) * DamageMultiplier;
			var bodyPart = hit.Position.Y >= target.GameObject.WorldPosition.Y + CharacterComponent.CharacterHeight() - 0.2f ? BodyPart.Head : BodyPart.Body;
			target.ApplyDamage(new Damage(Owner, DamageSource, amount, DamageType, hit.Position, cone.Direction, bodyPart, ShotCount));
		}

		/// <summary>
		/// Draws the weapon for the config's weapon point of view; the character holding it takes
		/// the config's character point of view and runs its point-of-view callbacks.
		/// </summary>
		public async Task SetPointOfView(PointOfViewConfig config, CancellationToken ct)
		{
			PointOfView = config.WeaponPointOfView;
			Log.Info("render: " + GameObject.Name + " " + PointOfView);
			var holder = GameObject.Parent?.GetComponent<CharacterComponent>();
			if (holder != null && holder.CurrentWeapon == this)
			{
				holder.PointOfView = config.CharacterPointOfView;
				await holder.ApplySetPointOfViewEvent.InvokeAsync(config, ct);
			}
		}

		public void ApplyCamo(int camoIndex, bool immediate)
		{
			CamoIndex = camoIndex;
			Log.Info("render: " + GameObject.Name + " camo " + camoIndex);
		}
	}
}
