/*
 * Serializable exception with the standard parameterless, message and message-plus-inner-exception
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Ixtarex.Aspects
{
    [Serializable]
    public class AspectException : Exception
    {
        public AspectException() { }
        public AspectException(string message) : base(message) { }
        public AspectException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Rebuilds the exception from serialized data, and runtime serialization locates this
        /// constructor by its signature.
        /// </summary>
        protected AspectException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}
