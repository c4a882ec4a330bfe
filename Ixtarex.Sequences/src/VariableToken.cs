/*
 * A Token subclass whose name, unlike GenericToken's, stays publicly settable after construction.
 */
namespace Ixtarex.Sequences
{
    public class VariableToken : Token
    {
        public VariableToken(string name)
        {
            Name = name;
        }
        public string Name { get; set; }
    
    }
}
