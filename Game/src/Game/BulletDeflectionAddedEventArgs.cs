/*
 * Routed event arguments that carry one BulletDeflectionComponent, set in the constructor and
 * read-only afterwards.
 */
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
#region Events
    public class BulletDeflectionAddedEventArgs : RoutedEventArgs
    {
        public readonly BulletDeflectionComponent BulletDeflection;

        public BulletDeflectionAddedEventArgs(BulletDeflectionComponent bulletDeflection)
        {
            BulletDeflection = bulletDeflection;
        }
    }


#endregion

}
