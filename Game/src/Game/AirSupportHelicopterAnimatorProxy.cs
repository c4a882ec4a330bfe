/*
 * Adapts an AnimatorComponent to IWeaponAnimator. The constructor activates the animator, caches
 * the indexes of two variables and subscribes to its events. Setting WeaponTriggered or
 * WeaponFireRate writes those variables, and an animator event named "fire" raises
 * WeaponFireEvent.
 */
using Ixtarex.Engine;
using System;

namespace Game
{
	/// <summary>
	/// Animates a helicopter for the purpose of reproducing the behavior of a gun's equivalent <see cref="WeaponAnimatorComponent"/>.
	/// </summary>
	class AirSupportHelicopterAnimatorProxy : IWeaponAnimator
	{
		public event Action WeaponFireEvent;
		/// <summary>
		/// Empty accessors discard subscriptions, so these events are never raised.
		/// </summary>
		public event Action AmmoAddedEvent { add {} remove {} }
		public event Action WeaponReloadedEvent { add {} remove {} }
		public event Action MagazineGrabbed { add { } remove { } }
		public event Action<GrabMagazineEventArgs> GrabMagazine { add { } remove { } }
		public event Action MagazineReleased { add { } remove { } }

		private int weaponFireRate;
		private int weaponTriggered;
		private AnimatorComponent animator;
		/// <summary>
		/// Leaves animator unset; only the other constructor makes the setters usable.
		/// </summary>
		public AirSupportHelicopterAnimatorProxy()
		{
		}

		void OnEvent(object sender, AnimatorEventArgs animatorEvent)
		{
			string eventName = animatorEvent.Name;
			switch (eventName)
			{
			case "fire":
				WeaponFireEvent?.Invoke();
				break;
			}
		}

		public AirSupportHelicopterAnimatorProxy(AnimatorComponent animator)
		{
			this.animator = animator;
			animator.OnActivate();
			weaponTriggered = animator.GetVariableIndex("WeaponTriggered");
			weaponFireRate = animator.GetVariableIndex("WeaponFireRate");
			animator.EventHandlers += OnEvent;
		}

		public bool WeaponTriggered
		{
			set
			{
				animator.SetBoolValue(weaponTriggered, value);
			}
		}

		public float WeaponFireRate
		{
			set
			{
				animator.SetFloatValue(weaponFireRate, value);
			}
		}

		public bool InterruptReload
		{
			set {}
		}
	}
}
