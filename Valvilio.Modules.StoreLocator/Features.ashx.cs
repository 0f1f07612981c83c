/*
 * Answers a request with a JSON array of the current portal's products, each reduced to an id_ and
 * a name_ taken from ProductID and ProductName. The Feature class below has the same two property
 * names, and Locations reads its features parameter into it, so the names written here and read
 * there must stay in step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using DotNetNuke.Entities.Portals;
using Newtonsoft.Json;

namespace Valvilio.Modules.StoreLocator
{
    public sealed class Features : IHttpHandler
    {
        private readonly JsonSerializer json = new JsonSerializer();

        /// <summary>
        /// false makes ASP.NET create a new handler for each request, so the serializer field is
        /// never shared between requests.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            var features = from feature in ListFeatures(PortalSettings.Current.PortalId)
                           select new
                                      {
                                          id_ = feature.ProductID,
                                          name_ = feature.ProductName
                                      };
            context.Response.ContentType = "application/json";
            context.Response.BufferOutput = false;
            json.Serialize(context.Response.Output, features);
        }

        private static ICollection<SLProductsInfo> ListFeatures(int portalId)
        {
            return StoreLocatorController.ListProducts(portalId);
        }
    }

    internal sealed class Feature
    {
        public int id_ { get; set; }
        public string name_ { get; set; }
    }
}
