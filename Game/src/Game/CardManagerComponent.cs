/*
 * Keeps a list of registered cards and raises CardRegisteredEvent after each add or removal, with
 * Register set to true or false, so listeners can follow changes to the set.
 */
using Ixtarex.Aspects;
using Ixtarex.Engine;
using Ixtarex.Util;
using System;
using System.Collections.Generic;

namespace Game
{
    public class CardRegisteredEventArgs : RoutedEventArgs
    {
        public readonly CardComponent Card;
        public readonly bool Register;

		public CardRegisteredEventArgs(CardComponent card, bool register)
		{
            Card = card;
            Register = register;
		}
    }

	[Component("Game Specific/Cards/CardManager", false)]
    public class CardManagerComponent : Component
    {
        public CardDisplayManagerComponent CardDisplayManager;

        public event EventHandler<CardRegisteredEventArgs> CardRegisteredEvent;

        public void RegisterCard(CardComponent card)
        {
            // Duplicates are not checked, so registering a card twice adds it twice, and one
            // UnregisterCard call removes only the first copy.
            AllCards.Add(card);
            CardRegisteredEvent?.Invoke(this, new CardRegisteredEventArgs(card, true));
        }

        public void UnregisterCard(CardComponent card)
        {
            // The event is still raised with Register false when the card was not in the list,
            // since the result of Remove is ignored.
            AllCards.Remove(card);
            CardRegisteredEvent?.Invoke(this, new CardRegisteredEventArgs(card, false));
        }

        public List<CardComponent> AllCards { get; private set; } = new List<CardComponent>();
    }
}
