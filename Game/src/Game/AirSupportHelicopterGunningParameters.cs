/*
 * Groups the firing settings for a helicopter's gun: rate, damage per bullet, radius, burst and
 * lock timings, and the owning player. Outside code can only build it through the seven-argument
 * constructor, which sets every field at once.
 */
using Ixtarex.Engine;

namespace Game
{
    public class AirSupportHelicopterGunningParameters
    {
        public int fireRate;
        public float damagePerBullet;
        public float shootingRadius;
        public Time burstTime;
        public Time timeBetweenBurst;
        public Time lockTime;
        public PlayerComponent owner;

        private AirSupportHelicopterGunningParameters()
        {
        }

        public AirSupportHelicopterGunningParameters(int fireRate, float damagePerBullet, float shootingRadius, Time burstTime, Time timeBetweenBurst, Time lockTime, PlayerComponent owner)
        {
            this.fireRate = fireRate;
            this.damagePerBullet = damagePerBullet;
            this.shootingRadius = shootingRadius;
            this.burstTime = burstTime;
            this.timeBetweenBurst = timeBetweenBurst;
            this.lockTime = lockTime;
            this.owner = owner;
        }

    }
}
