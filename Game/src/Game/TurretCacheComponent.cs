/*
 * Keeps a list of spawned turrets, each paired with its squad-member component, which is looked up
 * once when the turret is cached. OnStart hooks the world-wide turret-spawned event. Each new
 * turret adds an entry and a subscription to its destroyed event. Destruction removes the entry,
 * unsubscribes and raises TurretDestroyedEvent with this component as sender.
 */
using System;
using System.Collections.Generic;
using Ixtarex.Engine;
using Ixtarex.Templates;
using Ixtarex.Util;

namespace Game
{
    [Component("Game Specific/Weapon/Turret Cache")]
    public class TurretCacheComponent : Component
    {
        public event EventHandler<TurretComponent> TurretDestroyedEvent;

        [TemplateIgnore(true)]
        public List<TurretCacheInfo> Turrets { get; set; } = new List<TurretCacheInfo>();

        public override void OnStart()
        {
            base.OnStart();

            World.AddHandler<TurretSpawnedEventArgs>(TurretComponent.TurretSpawnedEvent, OnTurretSpawned);
        }

        public override void OnStop()
        {
            base.OnStop();

            World.RemoveHandler<TurretSpawnedEventArgs>(TurretComponent.TurretSpawnedEvent, OnTurretSpawned);
        }

        private void OnTurretSpawned(object sender, TurretSpawnedEventArgs e)
        {
            // One entry and one subscription per turret: a repeated spawn notice is ignored, so
            // OnTurretDestroyed runs once per destruction.
            if (!Turrets.Exists(x => x.Turret == e.Turret))
            {
                Turrets.Add(new TurretCacheInfo(e.Turret));

                e.Turret.DestroyedEvent += OnTurretDestroyed;
            }
        }

        private void OnTurretDestroyed(object sender, TurretComponent turret)
        {
            // The entry is removed before TurretDestroyedEvent fires, so listeners reading Turrets
            // already see the list without this turret.
            Turrets.RemoveAll(x => x.Turret == turret);

            turret.DestroyedEvent -= OnTurretDestroyed;

            TurretDestroyedEvent?.Invoke(this, turret);
        }

        public class TurretCacheInfo
        {
            public TurretComponent Turret { get; private set; }
            public SquadMemberComponent Squad { get; private set; }

            public TurretCacheInfo(TurretComponent turret)
            {
                Turret = turret;
                Squad = Turret.GetComponent<SquadMemberComponent>();
            }
        }
    }
}
