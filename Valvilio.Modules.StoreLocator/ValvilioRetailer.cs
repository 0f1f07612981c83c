using System;
using Newtonsoft.Json.Linq;
using DotNetNuke.Entities.Portals;

namespace Valvilio.Modules.StoreLocator
{
    /// <summary>
    /// A retailer shown on the map; equality and hashing use only ID, so two instances with the
    /// same ID count as one in sets and dictionaries.
    /// </summary>
    public sealed class ValvilioRetailer : RetailerInfo, ILocation, IEquatable<ILocation>
    {
        /// <summary>
        /// Gets or sets the product ID.
        /// </summary>
        /// <value>
        /// The product ID.
        /// </value>
        public int ProductID { get; set; }

        /// <summary>
        /// Gets or sets the name of the product.
        /// </summary>
        /// <value>
        /// The name of the product.
        /// </value>
        public string ProductName { get; set; }

        /// <summary>
        /// Icon path is the portal home directory plus "GalroVik/" plus the Type name with ".png";
        /// with no Type it is null.
        /// </summary>
        public string IconUrl
        {
            get
            {
                if (!String.IsNullOrEmpty(Type))
                {
                    return PortalSettings.Current.HomeDirectory + "GalroVik/" + Type + ".png";
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the full address.
        /// </summary>
        /// <value>
        /// The full address.
        /// </value>
        public string FullAddress
        {
            get
            {
                // method that removes spaces and commas from either end of the string
                Func<string, string> trim = (x) => x.Trim(new [] { ' ', ',' });

                string street = String.Format("{0} {1}", Address1, Address2);
                string cityState = String.Format("{0}, {1} {2}", City, State, Zip);
                // Each part is trimmed on its own so empty fields leave no stray separators; with
                // only City "Paris" and Country "FR", cityState "Paris,  " becomes "Paris" and the
                // result is "<br>Paris FR".
                string html = String.Format("{0}<br>{1} {2}", trim(street), trim(cityState), Country);
                // Trimming again drops a trailing space when Country is empty; a leading "<br>"
                // stays when the street is empty.
                return trim(html);
            }
        }

        #region IEquatable Members

        /// <summary>
        /// Equalses the specified object.
        /// </summary>
        /// <param name="obj">The object.</param>
        public bool Equals(ILocation obj)
        {
            // Any ILocation with the same ID is equal, even if it is not a ValvilioRetailer.
            return obj != null && obj.ID == ID;
        }

        /// <summary>
        /// Indicates whether this instance and a specified object are equal.
        /// </summary>
        /// <param name="obj">Another object to compare to.</param>
        /// <returns>
        /// true if <paramref name="obj" /> and this instance are the same type and represent the same value; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as ILocation);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes only ID, matching Equals.
            return new { ID }.GetHashCode();
        }

        #endregion
    }
}
