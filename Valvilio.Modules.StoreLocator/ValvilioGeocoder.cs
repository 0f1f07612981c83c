using System;
using System.Net;
using Newtonsoft.Json.Linq;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Services.Log.EventLog;
using DotNetNuke.Entities.Users;

namespace Valvilio.Modules.StoreLocator
{
    /// <summary>
    /// Wraps one WebClient, so an instance should be used by one caller at a time and disposed when
    /// done.
    /// </summary>
    public sealed class ValvilioGeocoder : IDisposable
    {
        private static readonly string geocodeUrl = System.Configuration.ConfigurationManager.AppSettings["GeocodeUrl"] ?? "https://maps.googleapis.com/maps/api/geocode/json";
        private const EventLogController.EventLogType geocodeFailedLogType = (EventLogController.EventLogType)38;
        private readonly WebClient client = new WebClient();
        private readonly EventLogController log = new EventLogController();

        /// <summary>
        /// Initializes a new instance of the <see cref="ValvilioGeocoder"/> class.
        /// </summary>
        /// <param name="sensor">if set to <c>true</c> [sensor].</param>
        public ValvilioGeocoder(bool sensor = false)
        {
            // The sensor flag is set once per instance and sent with every request.
            client.QueryString["sensor"] = sensor ? "true" : "false";
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            client.Dispose();
        }

        /// <summary>
        /// Geocodes the specified location.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="key">The key.</param>
        public void Geocode(ILocation location, string key)
        {
            JObject json = JObject.Parse(GeocodeLocation(location, key));
            JArray results = json["results"] as JArray;

            // No result leaves the coordinates unchanged and writes the response status to the
            // event log.
            if (results.Count > 0)
            {
                // Only the first match is used when several are returned.
                var geometry = results[0]["geometry"]["location"];
                location.Latitude  = (double)geometry["lat"];
                location.Longitude = (double)geometry["lng"];
            }
            else
            {
                log.AddLog(geocodeUrl, (string)json["status"], PortalSettings.Current, UserController.GetCurrentUserInfo().UserID, 
                    geocodeFailedLogType);
            }
        }

        #region Private Methods

        private string GeocodeLocation(ILocation location, string key)
        {
            // The key and address overwrite the values from the previous call on the same client.
            client.QueryString["key"]     = key ?? String.Empty;
            // The location is cast to ValvilioRetailer; any other ILocation throws
            // InvalidCastException.
            client.QueryString["address"] = String.Format("{0} {1}, {2}, {3} {4}, {5}",
                ((ValvilioRetailer)location).Address1, ((ValvilioRetailer)location).Address2,
                ((ValvilioRetailer)location).City,
                ((ValvilioRetailer)location).State, ((ValvilioRetailer)location).Zip,
                ((ValvilioRetailer)location).Country);

            // Network or HTTP failures throw from here up through Geocode.
            return client.DownloadString(geocodeUrl);
        } 
        #endregion
    }
}
