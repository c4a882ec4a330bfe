/*
 * Base for first-person card handlers. On creation it replays every card the level's card manager
 * already holds through OnCardRegistered, then subscribes to later registrations, so subclasses
 * see cards from both before and after their creation.
 */
using System;
using Ixtarex.Engine;

namespace Game
{
    public abstract class FirstPersonCardComponent : Component
    {
        protected CardManagerComponent cardManager;

        protected abstract void OnCardRegistered(object sender, CardRegisteredEventArgs args);

        protected override void OnCreate()
        {
            base.OnCreate();
            cardManager = base.World.LevelComponents.GetComponent<CardManagerComponent>();
            foreach (var card in cardManager.AllCards)
            {
                OnCardRegistered(this, new CardRegisteredEventArgs(card, true));
            }
            base.World.LevelComponents.GetComponent<CardManagerComponent>().CardRegisteredEvent += new EventHandler<CardRegisteredEventArgs>(OnCardRegistered);
        }
    }
}
