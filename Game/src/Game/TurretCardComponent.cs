/*
 * Declares the turret card as an ExclusiveCardComponent that keeps the default exclusivity, so the
 * owner's other cards are flagged UsingExclusiveCard while its server pre-execution runs.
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
using Ixtarex.Aspects;

namespace Game
{
    [Component("Game Specific/Cards/Turret", false)]
    public class TurretCardComponent : ExclusiveCardComponent, IFastAccess
    {
        /// <summary>
        /// The turret has no fields of its own, so every token at level 0 throws
        /// FastAccessException. Higher levels are forwarded to the base class one level lower.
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
