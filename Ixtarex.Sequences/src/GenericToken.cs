/*
 * A Token subclass carrying a name that only its constructor sets.
 */
namespace Ixtarex.Sequences
{
    public class GenericToken : Token
    {
        public GenericToken(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

    }
}
