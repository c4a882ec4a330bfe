/*
 * Declares the missile strike card as a CardComponent that adds no members beyond fast access, so
 * its behaviour comes from CardComponent.
 */
using Ixtarex.Collections;
using Ixtarex.Engine;
using Ixtarex.Engine.Math;
using Ixtarex.Templates;
using Ixtarex.Util;
using Ixtarex.OnlinePlatform;
using Ixtarex.OnlinePlatform.Network;
using Newtonsoft.Json.Linq;
using Ixtarex.OnlinePlatform.Analytics;
using Ixtarex.OnlinePlatform.Client;
using Game.TeamGame;
using Ixtarex.Aspects;

namespace Game
{
    [Component("Game Specific/Cards/Missile Strike Card", false)]
    public class MissileStrikeCardComponent : CardComponent, IFastAccess
    {
        /// <summary>
        /// The class has no fields of its own, so every token at level 0 throws
        /// FastAccessException. Any inherited value needs a level of 1 or more, which is forwarded
        /// to the base class one level lower.
        /// </summary>
        void IFastAccess.SetFastValue(int token, int level, object value)
        {
            if (level == 0)
            {
                switch (token)
                {

                    default: throw new FastAccessException(token);
                }
            }
            else
            {
                base.SetFastValue(token, level - 1, value);
            }
        }

        object IFastAccess.GetFastValue(int token, int level)
        {
            if (level == 0)
            {
                switch (token)
                {

                    default: throw new FastAccessException(token);
                }
            }
            else
            {
                return base.GetFastValue(token, level - 1);
            }
        }
    }
}
