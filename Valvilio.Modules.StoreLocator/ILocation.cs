/*
 * Describes a map location as read-only display fields plus Latitude and Longitude, the only
 * members that can be set through this interface; locations compare via IEquatable.
 */
using System;

namespace Valvilio.Modules.StoreLocator
{
    public interface ILocation : IEquatable<ILocation>
    {
        int ID { get; }
        string IconUrl { get; }
        string FullAddress { get; }
        string Type { get; }
        string StoreName { get; }
        string Phone { get; }
        string WebsiteUrl { get; }
        string Notes { get; }
        [Obsolete]
        string IDNumber { get; }
        string Photo { get; }
        double Latitude { get; set; }
        double Longitude { get; set; }
    }
}
