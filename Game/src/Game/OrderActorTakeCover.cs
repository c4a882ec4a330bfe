/*
 * Defines an order that sends an actor to a given cover, and a helper that builds the full
 * go-to-cover order for a soldier. The helper computes a path to the chosen position and, if one
 * is found, bundles a take-cover order and a follow-path order under one list order. The
 * take-cover order holds the cover's position and look-at under the cover request keys. For
 * blackboard localisation it reports the cover's location as its single point.
 */
using System.Collections.Generic;
using Ixtarex.Util;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Ordre après utilisation de l'ordre: l'acteur doit couvrir à l'aide du couvert passé en paramètre
    /// </summary>
    class OrderActorTakeCover : OrderActorSetBBVar, BlackBoardComponent.ILocalizable
    {
        public CoverEnvironmentComponent.Cover cover;

        /// <summary>
        /// First and last locations both return this, so the order is localised to one point. Each
        /// read goes through cover, so it follows the cover if its Location changes later.
        /// </summary>
        public Vector3 Location { get { return cover.Location; } }

        public Vector3 FirstLocation
        {
            get { return Location; }
        }

        public Vector3 LastLocation
        {
            get { return Location; }
        }

        /// <summary>
        /// In this class it only sets the radius of the debug target circle.
        /// </summary>
        private readonly float distanceArrived = 0.3f;

        public OrderActorTakeCover(BlackBoardComponent senderBB, BlackBoardComponent actorBB, float priority, Time dateBegin, Time dateEnd, bool isInfinite, OrderContext context, CoverEnvironmentComponent.Cover cover)
            : base(senderBB, actorBB, priority, dateBegin, dateEnd, isInfinite, null, context)
        {
            //Init liste des paramètres à set
            paramList = new List<KeyValuePair<string, object>>();
            // The base constructor gets null, and the list is filled here instead with the
            // requested cover position and look-at. Both are read from the cover argument at
            // construction.
            paramList.Add(new KeyValuePair<string, object>(CoverComponent.BB_Key_RequestCoverPosition, cover.Location));
            paramList.Add(new KeyValuePair<string, object>(CoverComponent.BB_Key_RequestCoverLookAt, cover.LookAt));
			
			this.cover = cover;
        }

        /// <summary>
        /// Construit le squelette d'ordres de commencement de mise à couvert: aller au couvert, y rester
        /// </summary>
        public static OrderActorListSubOrders ConstructOrderGotoCover(BlackBoardComponent commanderBB, BlackBoardComponent soldierBB, Time now,
                                                                          TacticalPositioningComponent.WeightElement chosenWeightElement, NavQueryCommanderComponent navQueryCommanderComp,
																							float danger)
        {
            OrderActorListSubOrders newOrder = null;

            //On calcule le chemin qu'on donnera au soldat, jusqu'au couvert visé
            List<Vector3> waypoints;
            byte[] nodeIndexPath;

            // The path cost context is built from the soldier's blackboard, current health and
            // path-finding courage.
            NavQueryCommanderComponent.PathfindingContext pathFindingContext = new NavQueryCommanderComponent.PathfindingContext(soldierBB, soldierBB.Health.Amount, false, soldierBB.Awareness.PathFindingCourage);
            bool success = navQueryCommanderComp.ComputePathWithContext(soldierBB.CharacterPosition, chosenWeightElement.Position, NavArea.AllAreaFlags, NavQueryComponent.GetDefaultExtends(), pathFindingContext, out waypoints, out nodeIndexPath);

			// When no path is found, nothing is built and null is returned, so callers must check
			// for it.
			if (success)
			{
				//construction du squelette d'ordres ------------------
				OrderContext orderContext = new OrderContext(danger);

				// The cover comes from the weight element, while the path targets its Position.
				// The danger value reaches both sub-orders through the shared context.
				OrderActorTakeCover order_GotoCover= new OrderActorTakeCover(commanderBB, soldierBB, 
                                                                                 OrderActor.DefaultPriority, 
			                                                                     now, Time.Zero, true, 
			                                                                     orderContext, 
																				 chosenWeightElement.Cover);
        
	            OrderActorFollowPath followPath = new OrderActorFollowPath(commanderBB, soldierBB, 
	                                                                       OrderActor.DefaultPriority, 
	                                                                       now, Time.Zero, true,
                                                                           orderContext,
	                                                                       waypoints, nodeIndexPath);



	            List<OrderActor> listOrders = new List<OrderActor>();
	            // The take-cover order is added to the list before the follow-path order.
	            listOrders.Add(order_GotoCover);
	            listOrders.Add(followPath);
	                               
	            // The list order gets a fresh default context, not the danger context its
	            // sub-orders share.
	            newOrder = new OrderActorListSubOrders(commanderBB,
	                                                  soldierBB,
	                                                  OrderActor.DefaultPriority, 
	                                                  now, Time.Zero, true, 
	                                                  listOrders,
                                                      new OrderContext());
			}
            return newOrder;
        }

        private BT_Debug.DebugCircle circleTarget = null;
        private BT_Debug.DebugLine lineToTarget = null;

        public override void DrawDebug()
        {
            base.DrawDebug();

            // The circle and line are created on the first draw and then reused. The line is built
            // after base.DrawDebug has run and joins the base's actorPositionCircle to the target
            // circle.
            if (circleTarget == null)
                circleTarget = new BT_Debug.DebugCircle(Vector3.Zero, distanceArrived, Color.Orange);

            if (lineToTarget == null)
                lineToTarget = new BT_Debug.DebugLine(actorPositionCircle, circleTarget, Color.Orange);


            // Re-centred on every draw so the marker tracks the cover.
            circleTarget.Center = cover.Location;

            circleTarget.Draw();
            lineToTarget.Draw();
        }

    }
}
