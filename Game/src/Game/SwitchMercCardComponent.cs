/*
 * Card component type with no behaviour beyond its CardComponent base.
 */
namespace Game
{
    public class SwitchMercCardComponent : CardComponent
    {
        public SwitchMercCardComponent()
        {
        }
    }
}
