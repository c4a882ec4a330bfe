/*
 * Keeps a list of the bombers currently in play, each paired with its squad-member component,
 * which is looked up once when the bomber is cached. OnStart hooks the world-wide bomber-spawned
 * event. Each spawn adds one entry and subscribes to that bomber's zone-leave event. Leaving
 * removes the entry, unsubscribes and re-raises the departure as BomberLeftEvent for listeners of
 * this component.
 */
using Ixtarex.Engine;
using Ixtarex.Util;
using System;
using System.Collections.Generic;
using Ixtarex.Templates;

namespace Game
{
    [Component("Game Specific/Cards/Bomber Cache")]
    public class BomberCacheComponent : Component
    {
        public event EventHandler<BomberComponent> BomberLeftEvent;

        [TemplateIgnore(true)]
        public List<BomberCacheInfo> Bombers { get; set; } = new List<BomberCacheInfo>();

        public override void OnStart()
        {
            base.OnStart();

            World.AddHandler<BomberSpawnedEventArgs>(BomberComponent.BomberSpawnedEvent, OnBomberSpawned);
        }

        public override void OnStop()
        {
            base.OnStop();

            World.RemoveHandler<BomberSpawnedEventArgs>(BomberComponent.BomberSpawnedEvent, OnBomberSpawned);
        }

        private void OnBomberSpawned(object sender, BomberSpawnedEventArgs e)
        {
            // The existence check keeps one entry and one leave subscription per bomber, so a
            // repeated spawn event for the same bomber neither duplicates the entry nor makes
            // OnBomberLeft run twice.
            if (!Bombers.Exists(x => x.Bomber == e.Bomber))
            {
                Bombers.Add(new BomberCacheInfo(e.Bomber));

                e.Bomber.BomberLeftZoneEvent += OnBomberLeft;
            }
        }

        private void OnBomberLeft(BomberComponent bomber)
        {
            Bombers.RemoveAll(x => x.Bomber == bomber);

            bomber.BomberLeftZoneEvent -= OnBomberLeft;

            BomberLeftEvent?.Invoke(this, bomber);
        }

        public class BomberCacheInfo
        {
            public BomberComponent Bomber { get; private set; }
            public SquadMemberComponent Squad { get; private set; }

            public BomberCacheInfo(BomberComponent bomber)
            {
                Bomber = bomber;
                Squad = Bomber.GetComponent<SquadMemberComponent>();
            }
        }
    }
}
