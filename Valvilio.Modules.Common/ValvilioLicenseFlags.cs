/*
 * Long-backed bit flags, so members combine with bitwise OR; None sets no bit.
 */
using System;

namespace Valvilio.Modules.Common
{
    [Flags]
    public enum ValvilioLicenseFlags : long
    {
        None = 0,
        TLD = 2,
        SLD = 4,
        MachineName = 65536
    }
}
