/*
 * Routed event data for an activation change of a bullet deflection component. It holds the
 * component and the activated flag, both readonly and set only in the constructor.
 */
using Ixtarex.Engine;
using Ixtarex.Util;
using Math = Ixtarex.Engine.Math;


namespace Game
{
    public class BulletDeflectionActivationChangeEventArgs : RoutedEventArgs
    {
        public readonly BulletDeflectionComponent BulletDeflection;

        public readonly bool Activated;

        public BulletDeflectionActivationChangeEventArgs(BulletDeflectionComponent bulletDeflection, bool activated)
        {
            this.BulletDeflection = bulletDeflection;
            this.Activated = activated;
        }
    }
}
