using Ixtarex.Util;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Ordre à donner à un acteur: Maintenir sa position sur la position passée en paramètre
    /// </summary>
    class OrderActorHoldPosition : OrderActor
    {
        /// <summary>
        /// Paramètre inscrit dans la BB
        /// </summary>
        public static readonly string Param_HoldPosition = "Order_HoldPosition";

        /// <summary>
        /// Position devant être maintenue
        /// </summary>
        private Vector3 position;

        /// <summary>
        /// Accesseur de la position
        /// </summary>
        public Vector3 Position { get { return position; } }
        
        /// <summary>
        /// Pour fine optimization : dont re-allocate such item again and again
        /// </summary>
        private BlackBoardComponent.PositionKnowledge Param_HoldPosition_kn = null; 

        /// <summary>
        /// Constructeur commun: senderBB et actorBB sont requis, mais pas forcément les autres paramètres
        /// </summary>
        public OrderActorHoldPosition(BlackBoardComponent senderBB, BlackBoardComponent actorBB, float priority, Time dateBegin, Time dateEnd, bool isInfinite, Vector3 position, OrderContext context)
            : base(senderBB, actorBB, priority, dateBegin, dateEnd, isInfinite, context)
        {
            // The position is copied at construction; later changes by the sender do not reach
            // this order.
            this.position = position;
        }

        /// <summary>
        /// Activation de l'ordre: set des variables dans la BB de l'acteur
        /// </summary>
        public override void SetParameters()
        {
            //set variables
            actorBB.AddKnowledge(Param_HoldPosition, ref Param_HoldPosition_kn, position, -1f);
        }

        /// <summary>
        /// Desactivation de l'ordre: unset des variables dans la BB de l'acteur
        /// </summary>
        public override void UnsetParameters()
        {
            //remove keys
            actorBB.RemoveKnowledge(Param_HoldPosition);
        }

        /// <summary>
        /// Indique l'etat de l'ordre
        /// </summary>
        /// <returns>true si l'ordre est exécuté, false sinon</returns>
        public override bool IsCompleted()
        {
            // Never completes on its own; it only ends when removed or superseded.
            return false;
        }

    }
}
