/*
 * Carries the health component that left a healing zone to event handlers.
 */
using System;

namespace Game
{
    public class HealthExitedHealingZoneEventArgs : EventArgs
    {
        public readonly HealthComponent Health;
        public HealthExitedHealingZoneEventArgs(HealthComponent health)
        {
            Health = health;
        }
    }
}
