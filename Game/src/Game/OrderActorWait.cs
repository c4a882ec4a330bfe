using Ixtarex.Util;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Ordre à donner à un acteur: Rester sur place
    /// </summary>
    class OrderActorWait : OrderActor
    {

        /// <summary>
        /// Paramètre inscrit dans la BB afin de signaler qu'on devrait attendre
        /// </summary>
        public static readonly string Param_Wait = "Order_Wait";

        /// <summary>
        /// Constructeur commun: senderBB et actorBB sont requis, mais pas forcément les autres paramètres
        /// </summary>
        public OrderActorWait(BlackBoardComponent senderBB, BlackBoardComponent actorBB, float priority, Time dateBegin, Time dateEnd, OrderContext context)
            : base(senderBB, actorBB, priority, dateBegin, dateEnd, false, context)
        {
        }

        /// <summary>
        /// Activation de l'ordre: set des variables dans la BB de l'acteur
        /// </summary>
        public override void SetParameters()
        {
            //nothing to do
        }

        
        /// <summary>
        /// Desactivation de l'ordre: unset des variables dans la BB de l'acteur
        /// </summary>
        public override void UnsetParameters()
        {
            //remove key
            actorBB.RemoveKnowledge(Param_Wait);
        }

        /// <summary>
        /// Indique l'etat de l'ordre
        /// </summary>
        /// <returns>true si l'ordre est exécuté, false sinon</returns>
        public override bool IsCompleted()
        {
            // Strictly after dateEnd; with a dateEnd of zero this is true as soon as world time is
            // past zero.
            return actor.World.TotalTime > dateEnd;
        }

    }
}
