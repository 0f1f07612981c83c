using System;
using System.Linq;

namespace Valvilio.Modules.Common
{
    /// <summary>
    /// Help getting some specific products.
    /// <seealso cref="Valvilio.Modules.Common.ValvilioModuleFlags"/>
    /// Remember these are bitwise so start at 1 and double from there.
    /// </summary>
    [Flags]
    public enum ValvilioProductFlags : long
    {
        None = 0,
        /// <summary>
        /// Only bit 16 is defined; values below are unused and must stay powers of two when added.
        /// </summary>
        PreventDelete = 16
    }
}
