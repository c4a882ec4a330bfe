/*
 * Defines the data objects passed with character events. Most classes derive from RoutedEventArgs
 * and carry the affected CharacterComponent in a readonly field that the constructor sets once.
 * The player-change, stun and unstun args use plain EventArgs instead. MeleeBlow bundles the
 * parameters of a melee hit, and RemoteCharacterSpeedMultiplier wraps a float that converts to
 * float implicitly.
 */
using System;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
	/// <summary>
	/// Parameters of a melee hit: a direction, a stun given as a duration plus locomotion and
	/// rotation multipliers, and a stumble given as a distance over a duration.
	/// </summary>
	public class MeleeBlow
	{
		public Vector3 Direction;
	
		public Time StunDuration;
		public float StunLocomotionMultiplier;
		public float StunRotationMultiplier;

		public float StumbleDistance;
		public Time StumbleDuration;
	
	}
	
	public class CharacterSpawnedEventArgs : RoutedEventArgs
	{
		public readonly CharacterComponent Character;

		public CharacterSpawnedEventArgs(CharacterComponent character)
		{
			Character = character;
		}
	}

	public class CharacterUnspawnedEventArgs : RoutedEventArgs
	{
		public readonly CharacterComponent Character;

		public CharacterUnspawnedEventArgs(CharacterComponent character)
		{
			Character = character;
		}
	}

	public class CharacterDeathEventArgs : RoutedEventArgs
	{
		public readonly CharacterComponent Character;
		public readonly PlayerComponent Killer;
		public readonly Damage DeathDamage;

		public CharacterDeathEventArgs(CharacterComponent character, Damage deathDamage)
		{
			Character = character;
			Killer = deathDamage.Inflictor;
			DeathDamage = deathDamage;

			// A null inflictor makes the dying character's own player the killer, so Killer is
			// null only when that player is also null.
			if (Killer is null) //suicide
				Killer = Character.Player;
		}
	}
	
	public class CharacterWaitsForDeathEventArgs : RoutedEventArgs
	{
		public readonly CharacterComponent Character;

		public CharacterWaitsForDeathEventArgs(CharacterComponent character)
		{
			Character = character;
		}
	}

	public class ShotFiredEventArgs : RoutedEventArgs
	{
		public readonly CharacterComponent Character;

		public ShotFiredEventArgs(CharacterComponent character)
		{
			Character = character;
		}
	}

	public class CharacterVisibilityChangedEventArgs : RoutedEventArgs
	{
		public readonly CharacterComponent Character;

		public CharacterVisibilityChangedEventArgs(CharacterComponent character)
		{
			Character = character;
		}
	}

	public class CharacterInvincibilityChangedEventArgs : RoutedEventArgs
	{
		public readonly CharacterComponent Character;

		public CharacterInvincibilityChangedEventArgs(CharacterComponent character)
		{
			Character = character;
		}
	}

	public class CharacterCloakedEventArgs : RoutedEventArgs
	{
		public readonly CharacterComponent Character;

		public CharacterCloakedEventArgs(CharacterComponent character)
		{
			Character = character;
		}
	}

	public class CharacterDeactivatedEventArgs : RoutedEventArgs
	{
		public readonly CharacterComponent Character;

		public CharacterDeactivatedEventArgs(CharacterComponent character)
		{
			Character = character;
		}
	}

	public class CharacterActivatedEventArgs : RoutedEventArgs
	{
		public readonly CharacterComponent Character;

		public CharacterActivatedEventArgs(CharacterComponent character)
		{
			Character = character;
		}
	}

	public class CharacterSwitchedWeaponEventArgs : RoutedEventArgs
	{
		public readonly CharacterComponent Character;

		public CharacterSwitchedWeaponEventArgs(CharacterComponent character)
		{
			Character = character;
		}
	}

	/// <summary>
	/// Derives from EventArgs rather than RoutedEventArgs, and keeps the player the character had
	/// before the change.
	/// </summary>
	public class CharacterPlayerChangedEventArgs : EventArgs
	{
		public readonly CharacterComponent Character;
		public readonly PlayerComponent PreviousPlayer;

		public CharacterPlayerChangedEventArgs(CharacterComponent character, PlayerComponent previousPlayer)
		{
			Character = character;
			PreviousPlayer = previousPlayer;
		}
	}

	public class CharacterEnhancementUsedArgs : RoutedEventArgs
	{
		public readonly CharacterComponent Character;
		public readonly PlayerComponent Player;
		public readonly CharacterEnhancement Enhancement;
		public readonly Time Cooldown;
		/// <summary>
		/// Both bounds may be null, so the event can report a use with no minimum or no maximum
		/// duration.
		/// </summary>
		public readonly Time? DurationMin;
		public readonly Time? DurationMax;

		public CharacterEnhancementUsedArgs(CharacterComponent character, PlayerComponent player,
			CharacterEnhancement enhancement, Time cooldown, Time? durationMin, Time? durationMax)
		{
			Character = character;
			Player = player;
			Enhancement = enhancement;
			Cooldown = cooldown;
			DurationMin = durationMin;
			DurationMax = durationMax;
		}
	}

	public class CharacterEnhancementFinishedArgs : RoutedEventArgs
	{
		public readonly CharacterComponent Character;
		public readonly PlayerComponent Player;
		public readonly CharacterEnhancement Enhancement;

		public CharacterEnhancementFinishedArgs(CharacterComponent character,PlayerComponent player, CharacterEnhancement enhancement)
		{
			Character = character;
			Player = player;
			Enhancement = enhancement;
		}
	}
	
	/// <summary>
	/// Stun and unstun notifications use plain EventArgs and carry only the character.
	/// </summary>
	public class CharacterStunnedEventArgs : EventArgs
	{
		public readonly CharacterComponent Character;

		public CharacterStunnedEventArgs(CharacterComponent character)
		{
			Character = character;
		}
	}
	
	public class CharacterUnStunnedEventArgs : EventArgs
	{
		public readonly CharacterComponent Character;

		public CharacterUnStunnedEventArgs(CharacterComponent character)
		{
			Character = character;
		}
	}
	
	public class CharacterSpawningStateChangedEventArgs : RoutedEventArgs
	{
		public readonly CharacterComponent Character;
		public readonly bool IsCharacterReady;

		public CharacterSpawningStateChangedEventArgs(CharacterComponent character, bool isCharacterReady)
		{
			Character = character;
			IsCharacterReady = isCharacterReady;
		}
	}
	
	/// <summary>
	/// Holds a speed multiplier for a character. It starts at 1.0, a neutral factor, until Set is
	/// called.
	/// </summary>
	public class RemoteCharacterSpeedMultiplier
	{
		readonly CharacterComponent character;

		float multiplier = 1.0f;

		public RemoteCharacterSpeedMultiplier(CharacterComponent character)
		{
			this.character = character;
		}

		/// <summary>
		/// Stores the value exactly as given, without clamping it.
		/// </summary>
		public void Set(float value)
		{
			multiplier = value;
		}

		/// <summary>
		/// The implicit conversion lets the object be used wherever a float is expected: after
		/// Set(0.5f), speed * multiplier gives half the speed.
		/// </summary>
		public static implicit operator float(RemoteCharacterSpeedMultiplier c) => c.multiplier;
	}

}
