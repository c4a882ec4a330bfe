/*
 * Lets the followed first-person character use grenade cards. For each registered grenade card it
 * hooks the release and execution events, and each handler acts only when the card's owner is the
 * followed character's player. Releasing a card sets the throw request. Execution start adds an
 * input filter and requests activation, and execution end removes that same filter.
 */
using Ixtarex.Engine;

namespace Game
{
    [Component("Game Specific/Cards/First Person/First Person Grenade Card")]
    [KeepInHeadlessMode(false)]
    public class FirstPersonGrenadeCardComponent : FirstPersonCardComponent
    {
        private CharacterComponent character;
        /// <summary>
        /// One shared instance, so RemoveFilter at execution end takes out the exact filter that
        /// was added at start.
        /// </summary>
        private readonly InputFilter throwGrenadeInputFilter = new InputFilter(InputFilter.Category.UseEquipment, InputGroup.LookAndWalk);

        protected override void OnCreate()
        {
            base.OnCreate();
            // Keeps character in step with the followed character; all three card handlers read
            // it.
            GetComponent<FirstPersonManagerComponent>().FirstPersonCharacterChangedEvent += OnCameraFollowChanged;
        }
        
        protected override void OnCardRegistered(object sender, CardRegisteredEventArgs args)
        {
            var card = args.Card as GrenadeCardComponent;
            if (card == null)
            {
                return;
            }
            if (args.Register)
            {
                // The release handler is added once per registered grenade card and removed once
                // per unregistration.
                cardManager.CardDisplayManager.ButtonCardReleasedEvent += OnCardReleased;
                card.GrenadeCardExecutionStartedEvent += OnGrenadeCardExecutionStarted;
                card.GrenadeCardExecutionEndedEvent += OnGrenadeCardExecutionEnded;
            }
            else
            {
                cardManager.CardDisplayManager.ButtonCardReleasedEvent -= OnCardReleased;
                card.GrenadeCardExecutionStartedEvent -= OnGrenadeCardExecutionStarted;
                card.GrenadeCardExecutionEndedEvent -= OnGrenadeCardExecutionEnded;
            }
        }

        private void OnCameraFollowChanged(object sender, CameraFollowChangedEventArgs e)
        {
            character = e.CharacterFollowed;
        }

        /// <summary>
        /// Until the follow event has fired, character is null and the card is ignored.
        /// </summary>
        private void OnCardReleased(CardComponent card)
        {
            // Cards owned by other players are ignored.
            if (character == null || card.PlayerOwner != character.Player)
            {
                return;
            }
            character.WantToThrowGrenade = true;
        }

        private void OnGrenadeCardExecutionStarted(GrenadeCardComponent card)
        {
            if (character == null || card.PlayerOwner != character.Player)
            {
                return;
            }
            // The filter stays in place until the ended event arrives for a card with the same
            // owner.
            character.GetComponent<CharacterInputComponent>().AddFilter(throwGrenadeInputFilter);
            character.WantToActivateGrenade = true;
        }

        private void OnGrenadeCardExecutionEnded(GrenadeCardComponent card)
        {
            if (character == null || card.PlayerOwner != character.Player)
            {
                return;
            }
            character.GetComponent<CharacterInputComponent>().RemoveFilter(throwGrenadeInputFilter);
        }
    }
}
