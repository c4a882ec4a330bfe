/*
 * Declares an exception type that only offers a parameterless constructor.
 */
using System;

namespace Ixtarex.NicePlaySDK
{
    public class NicePlayLoginException : System.Exception
    {
        public NicePlayLoginException() : base()
        {
        }
    }
}
