using System;
using System.Collections.Generic;

namespace Ixtarex.Util
{
    /// <summary>
    /// List, sequence and enum helpers.
    /// </summary>
    public static class MoreCollections
    {
        /// <summary>
        /// The enum value's number.
        /// </summary>
        public static int ToInt(this Enum value)
        {
            return Convert.ToInt32(value);
        }
    }
}
