/*
 * Bridges the level's card bar UI and the cards of the character that the first-person camera
 * follows. When the followed character changes, it rebuilds a cost-sorted list of that character's
 * persistent cards, sends one INIT_CARD event per slot, and later sends UPDATE_CARD events
 * whenever a card changes state. UI clicks, presses and releases arrive through native function
 * overrides installed in OnStart, and each starts a card through StartCardExecutionAsync. A small
 * button state machine makes sure ButtonCardReleasedEvent fires only after the press has been
 * processed. Cards that cannot run during parkour are held and started from OnUpdate once parkour
 * ends.
 */
using Ixtarex.Aspects;
using Ixtarex.Engine;
using Ixtarex.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Game.CardComponent;

namespace Game
{
    [Component("Game Specific/Cards/CardDisplayManager", false)]
    public class CardDisplayManagerComponent : Component, IFastAccess
    {
        /// <summary>
        /// Raised with the pressed card once the press has been handled and the release has
        /// arrived, whichever of the two finishes last.
        /// </summary>
        public event Action<CardComponent> ButtonCardReleasedEvent;
        /// <summary>
        /// Sent as the currency image of each card's cost in INIT_CARD.
        /// </summary>
        public string CashCurrencyImage { get; set; } = "Menus/assets/png/currency/SoftCurrency.png";
        /// <summary>
        /// Holds the followed character's cards in ascending cost order; a card's position in this
        /// list is its UI slot index.
        /// </summary>
        List<CardComponent> cardList = new List<CardComponent>();
        private CharacterComponent character;
        /// <summary>
        /// Holds a card that was chosen while the character was parkouring and cannot run during
        /// parkour; OnUpdate starts it once parkour ends.
        /// </summary>
        private CardComponent delayedExecutionCard = null;
        private ButtonCardState buttonCardState = ButtonCardState.Available;
        private CardComponent cardPressed;
        /// <summary>
        /// Tracks one press/release cycle. Available accepts a new press, PressNativeExecuting
        /// covers the awaited start, and WaitingForRelease holds a press that has finished.
        /// ReleasedDuringPressNativeExecution records a release that came early, so the press path
        /// or OnUpdate dispatches it later.
        /// </summary>
        enum ButtonCardState
        {
            Available,
            PressNativeExecuting,
            WaitingForRelease,
            ReleasedDuringPressNativeExecution,
        }
        /// <summary>
        /// Cleared when a card starts and set again only after that card's execution task ends, so
        /// no second card can start meanwhile; a delayed card keeps it cleared until OnUpdate has
        /// run it.
        /// </summary>
        private bool localAvailable = true;
        protected override void OnCreate()
        {
            // Registers with the level's card manager, and rebuilds the card list whenever the
            // followed character changes.
            World.LevelComponents.GetComponent<CardManagerComponent>().CardDisplayManager = this;
            GetComponent<FirstPersonManagerComponent>().FirstPersonCharacterChangedEvent += OnCameraFollowChanged;
        }

        public override void OnStart()
        {
            delayedExecutionCard = null;
            // The UI calls these natives with a slot index; OnStop removes the same three names.
            World.GetUI()?.OverrideNativeFunction("CardClick", new Action<int>(OnCardClick));
            World.GetUI()?.OverrideNativeFunction("CardPress", new Action<int>(OnCardPress));
            World.GetUI()?.OverrideNativeFunction("CardRelease", new Action<int>(OnCardRelease));
        }

        public override void OnStop()
        {
            World.GetUI()?.RemoveNativeFunctionOverride("CardClick");
            World.GetUI()?.RemoveNativeFunctionOverride("CardPress");
            World.GetUI()?.RemoveNativeFunctionOverride("CardRelease");
        }

        void OnCardClick(int index)
        {
            OnCardClickAsync(index).FireAndForget();
        }

        void OnCardPress(int index)
        {
            OnCardPressAsync(index).FireAndForget();
        }

        void OnCardRelease(int index)
        {
            if (buttonCardState == ButtonCardState.PressNativeExecuting || delayedExecutionCard != null)
            {
                // Won't take effect in two cases:
                //   1. if button is released while OnCardClick is being executed, so wait for its execution to end before showing the release animation
                //   2. if card is delayed, we want to execute it instantly because user wants to use it.
                buttonCardState = ButtonCardState.ReleasedDuringPressNativeExecution;
            }
            else if (buttonCardState == ButtonCardState.WaitingForRelease)
            {
                // The press has already finished, so the release can be reported now.
                DispatchReleaseEvent();
            }
        }

        private async Task OnCardPressAsync(int index)
        {
            // Presses that arrive before the previous cycle has returned to Available are ignored.
            if (buttonCardState == ButtonCardState.Available)
            {
                buttonCardState = ButtonCardState.PressNativeExecuting;
                cardPressed = await StartCardExecutionAsync(index, World.LevelCancellationToken);
                // StartCardExecutionAsync returns null for an index past the end of the list, so
                // the button is made available again and nothing else is done.
                if (cardPressed == null)
                {
                    buttonCardState = ButtonCardState.Available;
                    return;
                }
                if (cardPressed.State == ExecutionState.NotReady)  // Not enough money to start the card
                {
                    DisplayCardActivationFailureMessage(CardActivationResult.NotEnoughMoney);
                }

                // A release that arrived during the await above is dispatched now; otherwise
                // OnCardRelease dispatches it when it comes.
                if (buttonCardState == ButtonCardState.ReleasedDuringPressNativeExecution)
                {
                    DispatchReleaseEvent();
                }
                else
                {
                    buttonCardState = ButtonCardState.WaitingForRelease;
                }
            }
        }

        void DispatchReleaseEvent()
        {
            // Without a pressed card there is nothing to report, and the state is left unchanged.
            if (cardPressed != null)
            {
                ButtonCardReleasedEvent?.Invoke(cardPressed);
                cardPressed = null;
                buttonCardState = ButtonCardState.Available;
            }
        }

        /// <summary>
        /// The click path bypasses the button state machine and returns true whether or not the
        /// card started.
        /// </summary>
        public async Task<bool> OnCardClickAsync(int index)
        {
            await StartCardExecutionAsync(index, World.LevelCancellationToken);
            return true;
        }

        async Task<CardComponent> StartCardExecutionAsync(int index, CancellationToken ct)
        {
            CardComponent card = null;
            // An index past the end returns null. The card is still returned when it was not
            // started because it was not Available or because another card was running.
            if (index < cardList.Count)
            {
                card = cardList[index];
                if (card.State == ExecutionState.Available && localAvailable)
                {
                    localAvailable = false;
                    // Cards allowed during parkour, or any card while not parkouring, run now.
                    // Other cards are held, and this method returns without awaiting execution, so
                    // OnCardPressAsync continues at once.
                    if (card.CanExecuteInParkour || !character.IsParkouring)
                    {
                        await StartCardExecutionAsync(card, ct);
                    }
                    else
                    {
                        delayedExecutionCard = card;
                    }
                }
            }
            return card;
        }

        private async Task StartCardExecutionAsync(CardComponent card, CancellationToken ct)
        {
            // Failure results are shown to the player, and localAvailable is restored after
            // execution whatever the result.
            var result = await card.ExecuteCardAsync(ct);
            if (result != CardActivationResult.Success)
            {
                DisplayCardActivationFailureMessage(result);
            }
            localAvailable = true;
        }

        public void DisplayCardActivationFailureMessage(CardActivationResult result)
        {

            // Results without a case, Success included, leave errorMessage at its initial value,
            // and the event is still dispatched.
            string errorMessage = "";
            switch (result)
            {
                case CardActivationResult.NotEnoughMoney:
                    errorMessage = "Not enough money to use card.";
                    break;
                case CardActivationResult.Unavailable:
                    errorMessage = "Card is currently not available.";
                    break;
                case CardActivationResult.RadarJammed:
                    errorMessage = "Cannot use card, radar is jammed.";
                    break;
                case CardActivationResult.MaxInstanceGlobalReached:
                    errorMessage = "Cannot start, maximum global instance reached.";
                    break;
                case CardActivationResult.MaxInstanceTeamReached:
                    errorMessage = "Cannot start, maximum per team instance reached.";
                    break;
            }
            World.GetUI()?.DispatchEvent("UPDATE_CARD_ERROR", new { message = errorMessage });
        }

        private void OnCameraFollowChanged(object sender, CameraFollowChangedEventArgs e)
        {
            // Unsubscribes from the previous character's cards before dropping them, so their
            // state changes no longer update slots.
            if (character != null)
            {
                foreach (CardComponent c in cardList)
                {
                    c.StateChangedEvent -= OnCardStateChanged;
                }
                cardList.Clear();
            }
            if (e.CharacterFollowed != null)
            {
                character = e.CharacterFollowed;
                // Collects the CardComponents of every child of the player's card container, skips
                // cards destroyed when their execution ends, then sorts them by Cost. For example,
                // costs 300, 100 and 200 become slots 0, 1 and 2 holding 100, 200 and 300.
                var newCardList = character.Player.CardContainer.Children.SelectMany(x => x.Components.OfType<CardComponent>().Where(y => !y.DestroyCardOnExecutionEnd)).ToList();
                newCardList.Sort((x, y) => x.Cost.CompareTo(y.Cost));
                newCardList.ForEach(AddCard);

                //Display empty cards
                for (int i = cardList.Count; i < 3; i++)
                {
                    // The bar has three slots, so with two cards, slot 2 receives an empty
                    // INIT_CARD.
                    World.GetUI()?.DispatchEvent("INIT_CARD", new { index = i, empty = true });
                }

                RefreshCards();
            }
        }

        public void AddCard(CardComponent card)
        {
            cardList.Add(card);
            // The slot index is the card's position after it is added. Cards that need a
            // positioning phase are shown as buttons, and other cards as cards.
            World.GetUI()?.DispatchEvent("INIT_CARD", new { index = cardList.IndexOf(card), icon = card.DisplayIcon, state = card.State.ToString("G"), cost = new { amount = card.Cost, currency = CashCurrencyImage }, type = card.RequiresPositionningPhase() ? "button" : "card" });
            card.StateChangedEvent += OnCardStateChanged;
        }

        public void RemoveCard(CardComponent card)
        {
            // Refreshing after removal re-sends state for the cards that shifted down one slot.
            cardList.Remove(card);
            RefreshCards();
            card.StateChangedEvent -= OnCardStateChanged;
        }

        private void OnCardStateChanged(object sender, CardComponent card)
        {
            // The index is taken from the card's current position, so it follows any earlier
            // removals.
            RefreshCardDisplay(card, cardList.IndexOf(card), true);
        }

        public void RefreshCards()
        {
            // Only the first three cards have slots.
            for (int i = 0; i < Math.Min(cardList.Count, 3); i++)
            {
                RefreshCardDisplay(cardList[i], i, false);
            }
        }

        private void RefreshCardDisplay(CardComponent card, int index, bool newState)
        {
            if (card != null)
            {
                string state = card.State.ToString("G");
                // Cooldown is sent only in CoolingDown, as the card's Cooldown seconds; the other
                // listed states send a null cooldown.
                switch (card.State)
                {
                    case ExecutionState.NotReady:
                    case ExecutionState.Available:
                    case ExecutionState.PreExecuting:
                    case ExecutionState.Executing:
                        World.GetUI()?.DispatchEvent("UPDATE_CARD", new { index, state, cooldown = default(float?) });
                        break;
                    case ExecutionState.CoolingDown:
                        World.GetUI()?.DispatchEvent("UPDATE_CARD", new { index, state, cooldown = card.Cooldown.Seconds });
                        break;
                }
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // Starts the held card once parkour ends. If the player already released the button,
            // the release held back by OnCardRelease is dispatched now.
            if (delayedExecutionCard != null && !character.IsParkouring)
            {
                StartCardExecutionAsync(delayedExecutionCard, World.LevelCancellationToken).FireAndForget();
                delayedExecutionCard = null;
                if (buttonCardState == ButtonCardState.ReleasedDuringPressNativeExecution)
                {
                    DispatchReleaseEvent();
                }
            }
        }
    }
}
