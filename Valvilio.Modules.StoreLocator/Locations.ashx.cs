/*
 * Returns, as JSON, the map markers for the current portal's stores inside a bounding box given by
 * the n, e, s and w request values, optionally narrowed to stores carrying chosen products. Store
 * rows come back one per product and are grouped into one entry per location. Each entry lists its
 * rows with a positive ProductID as retailers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using DotNetNuke.Entities.Portals;
using Newtonsoft.Json;

namespace Valvilio.Modules.StoreLocator
{
    public sealed class Locations : IHttpHandler
    {
        private readonly JsonSerializer json = new JsonSerializer();

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            var portalId = PortalSettings.Current.PortalId;
            // These defaults cover the whole globe, but TryParse overwrites them with 0 whenever a
            // bound is missing or invalid. The map sends the bounds as script numbers, so they are
            // read in the invariant culture.
            var n = 90d;
            var e = 180d;
            var s = -90d;
            var w = -180d;

            // The features value is the JSON array that Features produces, read into Feature so
            // that only id_ is used; an empty array "[]" turns the product filter off.
            var fts = JsonConvert.DeserializeObject<Feature[]>(context.Request["features"]);
            var featureIds = fts.Select(f => f.id_).ToList();
            var anyFeatures = featureIds.Any();

            double.TryParse(context.Request["n"], NumberStyles.Float, CultureInfo.InvariantCulture, out n);
            double.TryParse(context.Request["e"], NumberStyles.Float, CultureInfo.InvariantCulture, out e);
            double.TryParse(context.Request["s"], NumberStyles.Float, CultureInfo.InvariantCulture, out s);
            double.TryParse(context.Request["w"], NumberStyles.Float, CultureInfo.InvariantCulture, out w);

            // Rows are grouped by their ILocation view, so rows form one marker only when the
            // retailer type's Equals and GetHashCode treat them as equal. Example: with features
            // [3], a location whose rows carry ProductID 3 and 5 is kept and lists both rows,
            // while a location with only 5 is dropped.
            var marks = from store in ListStores(n, e, s, w, portalId).Select(store => new {store, loc=(ILocation)store})
                        group store.store by store.loc
                        into g
                        where !anyFeatures || g.Any(f => featureIds.Contains(f.ProductID))
                        select new
                                   {
                                       marker = g.Key,
                                       retailers = g.Where(f => f.ProductID > 0).ToList(),
                                   };
            context.Response.ContentType = "application/json";
            context.Response.BufferOutput = false;
            json.Serialize(context.Response.Output, marks);
        }

        private static IEnumerable<ValvilioRetailer> ListStores(double n, double e, double s, double w, int portalId)
        {
            return StoreLocatorController.ListLocations(n, e, s, w, portalId);
        }
    }
}
