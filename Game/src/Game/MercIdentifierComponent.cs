/*
 * Component holding an integer merc id, plus one named id constant.
 */
using Ixtarex.Engine;

namespace Game
{

    [ComponentAttribute("Game Specific/Character/Merc Identifier", false)]
    class MercIdentifierComponent : Component
    {
        public int Id { get; set; }

        public static readonly int MercID_Samurai = 12;
    }

}
