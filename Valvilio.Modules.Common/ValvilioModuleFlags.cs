using System;
using System.Linq;

namespace Valvilio.Modules.Common
{
    /// <summary>
    /// Flags to use on Valvilio modules.
    /// Remember these are bitwise so start at 1 and double from there.
    /// </summary>
    /// <seealso cref="Valvilio.Modules.Common.ValvilioProductFlags"/>
    [Flags]
    public enum ValvilioModuleFlags : long
    {
        /// <summary>
        /// Zero means no module is set, so test membership with HasFlag or masking, never equality.
        /// </summary>
        None = 0,
        Cart = 1,
        RegPro = 2,
        GateKeeper = 4,
        AutoShip = 8,
        Rotator = 16,
        Slider = 32, 
        StoreFront = 64,
        StoreLocator = 128,
        Reviews = 256,
        Videos = 512,
        Articles = 1024,
        ShareBar = 2048, 
        Vendor = 4096,
        Booking = 8192,
        Marketplace = 16384,
        GiftRegistry = 32768,
        Search = 65536,
        AddressBook = 131072,
        QuickOrderEntry = 262144,
        SalesRep = 524288,
        ProductCompare = 1048576,
        BillingManager = 2097152,
        ValvilioRMA = 4194304,
        /// <summary>
        /// Next module must use 16777233? No: double the last, 16777216; the long base allows
        /// sixty-three usable bits.
        /// </summary>
        BusinessDirectory = 8388608,
        /// <summary>
        /// Not a module: asks that a licence key match the request's host as the key says.
        /// Kept at bit 62, far above the modules' bits.
        /// </summary>
        NeedsHost = 4611686018427387904
    }
}
