/*
 * Declares a single parameterless openMessage operation for implementing types.
 */
namespace Game
{
    public interface IMessageable
    {
        void openMessage();
    }
}
