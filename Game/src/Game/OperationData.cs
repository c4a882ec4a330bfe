/*
 * Pairs an operation event with the player's points for it. Id and Revision read through to
 * OperationEvent, so they throw until the event is set.
 */
using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;
using System;

namespace Game
{
    public class OperationData
    {
        public String Id { get => OperationEvent.Id; }
        public int Revision { get => OperationEvent.Revision;  }
        public OperationEvent OperationEvent { get; set; }
        /// <summary>
        /// Points holds a sentinel until a score is set. For example, the two-argument constructor
        /// given any other value makes this true.
        /// </summary>
        public bool IsProcessed
        {
            get
            {
                return Points != GameTimeLimitedEventsComponent.OPERATION_NOT_PROCESSED;
            }
        }
        /// <summary>
        /// OPERATION_NOT_PROCESSED by the constructors that take no points argument.
        /// </summary>
        public int Points { get; set; } = GameTimeLimitedEventsComponent.OPERATION_NOT_PROCESSED;

        public OperationData()
        {
         
        }

        public OperationData(OperationEvent operationEvent)
        {
            OperationEvent = operationEvent;
        }

        public OperationData(OperationEvent operationEvent, int points)
        {
            OperationEvent = operationEvent;
            Points = points;
        }
    }
}
