using Ixtarex.Engine;

namespace Game.CharacterState
{
    /// <summary>
    /// The character lowers its gun and stays idle while a card asks for a position; it lasts
    /// until the card removes the state.
    /// </summary>
    internal class IdleGunDown : CharacterPrimaryState
    {
        private readonly CharacterComponent character;

        public IdleGunDown(CharacterComponent character)
        {
            this.character = character;
        }

        public override bool ShouldStart()
        {
            return true;
        }

        public override void Start()
        {
            base.Start();
            character.IsHoldingGunDown = true;
        }

        public override void Stop()
        {
            base.Stop();
            character.IsHoldingGunDown = false;
        }
    }
}
