/*
 * Serializable exception that can carry an integer token alongside the usual message and inner
 * exception; each constructor differs only in which of these three values it sets.
 */
using System;
using System.Runtime.Serialization;

namespace Ixtarex.Aspects
{
    [Serializable]
    public class FastAccessException : Exception
    {
        public FastAccessException(int token)
            :base()
        {
            Token = token;
        }

        public FastAccessException(string message, int token)
            : base(message)
        {
            Token = token;
        }

        public FastAccessException(string message)
            : base(message)
        {
        }

        public FastAccessException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public FastAccessException(string message, int token, Exception inner)
            : base(message, inner)
        {
            Token = token;
        }

        /// <summary>
        /// Stays zero unless a token-taking constructor or a caller sets it, because the
        /// serialization constructor reads no token value.
        /// </summary>
        public int Token { get; set; }

        protected FastAccessException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
