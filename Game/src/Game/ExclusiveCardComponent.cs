/*
 * Keeps a list of the cards owned by the same player as this card. While this card's server
 * pre-execution runs, it sets UsingExclusiveCard on each of those other cards and clears it again
 * when pre-execution stops. InitializeCard fills the list from the card manager's current cards.
 * It then follows the manager's registration event so that later registrations and unregistrations
 * keep the list current. Subclasses can turn the behaviour off by overriding
 * IsExclusiveDuringPreExecution.
 */
using System.Collections.Generic;
using Ixtarex;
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
    public abstract class ExclusiveCardComponent : CardComponent, IFastAccess
    {
        /// <summary>
        /// Holds the cards whose PlayerOwner matches this card's. It can contain this card itself,
        /// which is why both loops below skip this.
        /// </summary>
        private List<CardComponent> ownerCards = new List<CardComponent>();
        protected ExclusiveCardComponent()
        {
        }

        /// <summary>
        /// An override that returns false turns off both the setting in StartPreExecutionServer and
        /// the clearing in StopPreExecutionServer.
        /// </summary>
        protected virtual bool IsExclusiveDuringPreExecution()
        {
            return true;
        }

        /// <summary>
        /// Every card the manager already holds is replayed as a registration before subscribing,
        /// so cards registered earlier are not missed.
        /// </summary>
        protected override void InitializeCard(Card card)
        {
            CardManagerComponent cardManager = World.LevelComponents.GetComponent<CardManagerComponent>();
            foreach (CardComponent ownerCard in cardManager.AllCards)
            {
                OnCardRegistered(this, new CardRegisteredEventArgs(ownerCard, true));
            }
            World.LevelComponents.GetComponent<CardManagerComponent>().CardRegisteredEvent += OnCardRegistered;
        }

        private void OnCardRegistered(object sender, CardRegisteredEventArgs args)
        {
            if (args.Card.PlayerOwner == PlayerOwner) // Only consider own cards for exclusivity
            {
                if (args.Register)
                {
                    ownerCards.Add(args.Card);
                }
                else
                {
                    ownerCards.Remove(args.Card);
                }
            }
        }

        /// <summary>
        /// Flags are set before the base pre-execution starts, and StopPreExecutionServer clears
        /// them only after the base stop, so the other cards see UsingExclusiveCard for the whole
        /// span. Example: with own cards A, B and this one, A and B become true and this card is
        /// left as it was.
        /// </summary>
        protected override bool StartPreExecutionServer()
        {
            if (IsExclusiveDuringPreExecution())
            {
                foreach (CardComponent ownerCard in ownerCards)
                {
                    if (ownerCard != this)
                        ownerCard.UsingExclusiveCard = true;
                }
            }

            return base.StartPreExecutionServer();
        }

        protected override void StopPreExecutionServer()
        {
            base.StopPreExecutionServer();

            if (IsExclusiveDuringPreExecution())
            {
                foreach (CardComponent ownerCard in ownerCards)
                {
                    if (ownerCard != this)
                        ownerCard.UsingExclusiveCard = false;
                }
            }
        }

        #region FastAccess

        /// <summary>
        /// Level 0 addresses this class's own field by token, where 1 is ownerCards. Any other
        /// level is passed to the base class with the level lowered by one, and an unknown token
        /// throws FastAccessException.
        /// </summary>
        void IFastAccess.SetFastValue(int token, int level , object value)
        {
            if (level == 0)
                switch (token)
                {
                    case 1: ownerCards = (System.Collections.Generic.List<CardComponent>)value; break;
                    default: throw new FastAccessException(token);
                }
            else
                base.SetFastValue(token, level - 1, value);
        }

        object IFastAccess.GetFastValue(int token, int level )
        {
            if (level == 0)
                switch (token)
                {
                    case 1: return ownerCards;
                    default: throw new FastAccessException(token);
                }
            else
                return base.GetFastValue(token, level - 1);
        }
        #endregion
    }
}
