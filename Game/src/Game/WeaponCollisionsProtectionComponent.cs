/*
 * Lets parts of the scene refuse weapon collisions. Each protection component announces its start
 * and stop through direct routed events on the world. A cache maps physics-object colliders to the
 * protection found on their game object or its parents. The cache's CanCollideWith allows
 * collisions for unmapped colliders and otherwise defers to that protection. The cache fills
 * itself from all existing physics objects when it starts, then follows the spawn and unspawn
 * events, and empties on stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
    public class WeaponCollisionsProtectionSpawnedEventArgs : RoutedEventArgs
    {
        public WeaponCollisionsProtectionComponent WeaponCollisionsProtection;
        public WeaponCollisionsProtectionSpawnedEventArgs(WeaponCollisionsProtectionComponent weaponCollisionsProtection)
        {
            WeaponCollisionsProtection = weaponCollisionsProtection;
        }
    }

    public class WeaponCollisionsProtectectionUnspawnedEventArgs : RoutedEventArgs
    {
        public WeaponCollisionsProtectionComponent WeaponCollisionsProtection;
        public WeaponCollisionsProtectectionUnspawnedEventArgs(WeaponCollisionsProtectionComponent weaponCollisionsProtection)
        {
            WeaponCollisionsProtection = weaponCollisionsProtection;
        }
    }

    public abstract class WeaponCollisionsProtectionComponent : Component
    {
        public static readonly RoutedEvent<WeaponCollisionsProtectionSpawnedEventArgs> WeaponCollisionsProtectionSpawnedEvent = new RoutedEvent<WeaponCollisionsProtectionSpawnedEventArgs>(RoutingStrategy.Direct);

        public static readonly RoutedEvent<WeaponCollisionsProtectectionUnspawnedEventArgs> WeaponCollisionsProtectionUnspawnedEvent = new RoutedEvent<WeaponCollisionsProtectectionUnspawnedEventArgs>(RoutingStrategy.Direct);

        public abstract bool CanCollideWith(WeaponComponent weapon);

        public override void OnStart()
        {
            base.OnStart();
            // Raised on start so that a running cache picks up this object's colliders.
            World.RaiseEvent(WeaponCollisionsProtectionSpawnedEvent, new WeaponCollisionsProtectionSpawnedEventArgs(this));
        }

        public override void OnStop()
        {
            base.OnStop();
            World.RaiseEvent(WeaponCollisionsProtectionUnspawnedEvent, new WeaponCollisionsProtectectionUnspawnedEventArgs(this));
        }
    }

    class WeaponCollisionsProtectionCache : Component
    {
        /// <summary>
        /// Each collider key maps to one protection, and the first one recorded wins.
        /// </summary>
        private Dictionary<ICollider, WeaponCollisionsProtectionComponent> protectedColliders = new Dictionary<ICollider, WeaponCollisionsProtectionComponent>();

        public override void OnStart()
        {
            base.OnStart();
            // Existing physics objects are scanned before subscribing, because events raised
            // before these handlers are added never reach the cache.
            World.Root.AllComponents.OfType<PhysicsObjectComponent>().ForEach(x => AddPhysicsObject(x));
            World.AddHandler(WeaponCollisionsProtectionComponent.WeaponCollisionsProtectionSpawnedEvent, OnWeaponCollisionsProtectionSpawned);
            World.AddHandler(WeaponCollisionsProtectionComponent.WeaponCollisionsProtectionUnspawnedEvent, OnWeaponCollisionsProtectionUnspawned);
        }

        public override void OnStop()
        {
            base.OnStop();
            World.RemoveHandler(WeaponCollisionsProtectionComponent.WeaponCollisionsProtectionSpawnedEvent, OnWeaponCollisionsProtectionSpawned);
            World.RemoveHandler(WeaponCollisionsProtectionComponent.WeaponCollisionsProtectionUnspawnedEvent, OnWeaponCollisionsProtectionUnspawned);
            protectedColliders.Clear();
        }

        public bool CanCollideWith(ICollider collider, WeaponComponent weapon)
        {
            // For example, a collider that is not in the map returns true without consulting any
            // protection.
            return !protectedColliders.ContainsKey(collider) || protectedColliders[collider].CanCollideWith(weapon);
        }

        private void AddPhysicsObject(PhysicsObjectComponent physicsObject)
        {
            // The physics object itself is the key. Its protection is the first one found across
            // its own game object and its parents.
            var weaponCollisionsProtection = physicsObject.GameObject.ParentsAndSelf.SelectMany(x => x.Components).OfType<WeaponCollisionsProtectionComponent>().FirstOrDefault();
            if (weaponCollisionsProtection != null)
            {
                // Skipping known keys keeps Add from throwing when a collider is reported again.
                if (!protectedColliders.ContainsKey(physicsObject))
                {
                    protectedColliders.Add(physicsObject, weaponCollisionsProtection);
                }
            }
        }

        private void OnWeaponCollisionsProtectionSpawned(object sender, WeaponCollisionsProtectionSpawnedEventArgs e)
        {
            // Only the physics objects in the protection's own GameObject.AllComponents are added
            // here.
            e.WeaponCollisionsProtection.GameObject.AllComponents.OfType<PhysicsObjectComponent>().ForEach(x => AddPhysicsObject(x));
        }

        private void OnWeaponCollisionsProtectionUnspawned(object sender, WeaponCollisionsProtectectionUnspawnedEventArgs e)
        {
            // Keys are gathered first so the dictionary is not changed while it is being
            // enumerated. Every collider mapped to the stopping protection is then dropped.
            var objectsToRemove = new List<ICollider>(protectedColliders.Count);
            foreach (var kvp in protectedColliders)
            {
                if (kvp.Value == e.WeaponCollisionsProtection)
                    objectsToRemove.Add(kvp.Key);
            }

            objectsToRemove.ForEach(x => protectedColliders.Remove(x));
        }
    }
}
