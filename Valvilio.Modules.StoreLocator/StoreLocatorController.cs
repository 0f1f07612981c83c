using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using DotNetNuke;
using DotNetNuke.Common.Utilities;

namespace Valvilio.Modules.StoreLocator
{
    /// <summary>
    /// Static facade over the data provider that maps readers to objects with CBO.
    /// </summary>
    public class StoreLocatorController
    {
        /// <summary>
        /// Lists the products.
        /// </summary>
        /// <param name="RetailerId">The retailer id.</param>
        /// <param name="PortalId">The portal id.</param>
        /// <returns>List product by portalID, RetailerID</returns>
        public static ICollection<SLProductsInfo> ListProducts(int RetailerId, int PortalId)
        {
            return CBO.FillCollection<SLProductsInfo>(DataProvider.Instance().ListRetailerProducts(RetailerId, PortalId));
        }
        /// <summary>
        /// Lists the products.
        /// </summary>
        /// <param name="PortalId">The portal id.</param>
        public static ICollection<SLProductsInfo> ListProducts(int PortalId)
        {
            return CBO.FillCollection<SLProductsInfo>(DataProvider.Instance().ListAllRetailerProducts(PortalId));
        }

        /// <summary>
        /// Lists the retailers.
        /// </summary>
        /// <param name="PortalId">The portal id.</param>
        public static ICollection<ValvilioRetailer> ListRetailers(int PortalId)
        {
            return CBO.FillCollection<ValvilioRetailer>(DataProvider.Instance().ListRetailers(PortalId));
        }

        /// <summary>
        /// Lists the locations.
        /// </summary>
        /// <param name="n">The n.</param>
        /// <param name="e">The e.</param>
        /// <param name="s">The s.</param>
        /// <param name="w">The w.</param>
        /// <param name="PortalId">The portal id.</param>
        public static ICollection<ValvilioRetailer> ListLocations(double n, double e, double s, double w, int PortalId)
        {
            return CBO.FillCollection<ValvilioRetailer>(DataProvider.Instance().ListLocations(n, e, s, w, PortalId));
        }

        /// <summary>
        /// Gets the retailer by ID.
        /// </summary>
        /// <param name="ID">The ID.</param>
        public static ValvilioRetailer GetRetailerByID(int ID)
        {
            return CBO.FillObject<ValvilioRetailer>(DataProvider.Instance().GetRetailerByID(ID));
        }

        /// <summary>
        /// Adds the retailer.
        /// </summary>
        /// <param name="objRetailer">The object retailer.</param>
        /// <returns>retailer id</returns>
        public static int AddRetailer(RetailerInfo objRetailer)
        {
            return DataProvider.Instance().AddRetailer(objRetailer);
        }

        /// <summary>
        /// Updates the retailer.
        /// </summary>
        /// <param name="objRetailer">The object retailer.</param>
        public static void UpdateRetailer(RetailerInfo objRetailer)
        {
            DataProvider.Instance().UpdateRetailer(objRetailer);
        }

        /// <summary>
        /// Deletes the retailer.
        /// </summary>
        /// <param name="ID">Retailer ID</param>
        public static void DeleteRetailer(int ID)
        {
            DataProvider.Instance().DeleteRetailer(ID);
        }

        #region RetailerProducts

        /// <summary>
        /// Adds the retailer products.
        /// </summary>
        /// <param name="RetailerID">The retailer ID.</param>
        /// <param name="ProductID">The product ID.</param>
        public static int AddRetailerProducts(int RetailerID, int ProductID)
        {
            return DataProvider.Instance().AddRetailerProducts(RetailerID, ProductID);
        }

        public static void DeleteRetailerProducts(int RetailerID)
        {
            DataProvider.Instance().DeleteRetailerProducts(RetailerID);
        }

        #endregion RetailerProducts

        /// <summary>
        /// Gets the install date.
        /// </summary>
        public static DateTime GetInstallDate()
        {
            return DataProvider.Instance().GetInstallDate();
        }


        /// <summary>
        /// Lists the license.
        /// </summary>
        /// <param name="Hostname">The hostname.</param>
        /// <param name="PortalId">The portal id.</param>
        public static IEnumerable<string> ListLicense(string Hostname, int PortalId)
        {
            // select license keyvalues
            return CBO.FillCollection<LicenseInfo>(DataProvider.Instance().ListLicense(PortalId))
                // match hostname
                .Where(license => Hostname.EndsWith(license.Hostname))
                // select license keyvalue
                .Select(license => license.LicenseKey);
        }

        /// <summary>
        /// Lists the license keys.
        /// </summary>
        /// <param name="portalId">The portal id.</param>
        public static ICollection<T> ListLicenseKeys<T>(int portalId)
        {
            return CBO.FillCollection<T>(DataProvider.Instance().ListLicense(portalId));
        }

        /// <summary>
        /// Lists the license.
        /// </summary>
        /// <param name="portalID">The portal ID.</param>
        public static ICollection<LicenseInfo> ListLicense(int portalID)
        {
            return CBO.FillCollection<LicenseInfo>(DataProvider.Instance().ListLicense(portalID));
        }

        /// <summary>
        /// Adds the license.
        /// </summary>
        /// <param name="objLicense">The object license.</param>
        public static int AddLicense(LicenseInfo objLicense)
        {
            // Only the fields are passed on; LicenseKeyID is not set from the result here.
            return DataProvider.Instance().AddLicense(objLicense.Hostname, objLicense.LicenseKey, objLicense.CreateDate, objLicense.PortalID);
        }

        /// <summary>
        /// Deletes the license.
        /// </summary>
        /// <param name="LicenseID">The license ID.</param>
        public static void DeleteLicense(int LicenseID)
        {
            DataProvider.Instance().DeleteLicense(LicenseID);
        }
    }
}
