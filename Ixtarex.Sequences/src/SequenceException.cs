/*
 * Exception for sequence errors, with the standard constructors plus one that names the failing
 * block in its message.
 */
using System;

namespace Ixtarex.Sequences
{
    public class SequenceException : Exception
    {
        public SequenceException()
        {
        }

        /// <summary>
        /// Builds a message like Error in block "x" (TypeName) -&gt; message, so block must not be
        /// null because its Text and runtime type are read.
        /// </summary>
        public SequenceException(Block block, string message, Exception inner = null ) 
            : base( string.Format("Error in block \"{0}\" ({1}) -> {2}", block.Text, block.GetType().Name, message), inner)
        {
        }

        public SequenceException(string message)
            : base(message)
        {
        }

        public SequenceException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
