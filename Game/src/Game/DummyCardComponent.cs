/*
 * Card component that adds nothing to the CardComponent base behaviour.
 */
using Ixtarex.Aspects;
using Ixtarex.Engine;

namespace Game
{
    [Component("Game Specific/Cards/Dummy card", false)]
    public class DummyCardComponent : CardComponent, IFastAccess
    {

    }
}
