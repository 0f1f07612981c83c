/*
 * Defines every data operation the module uses and hands out one shared concrete implementation.
 * The static constructor runs CreateProvider once, which builds the configured subclass through
 * the DotNetNuke Reflection helper. The controllers call Instance() and then one of the abstract
 * methods. Reads return an IDataReader or a DataSet, and inserts return an int.
 */
using System;
using System.Data;

using DotNetNuke;
using DotNetNuke.Framework;

using Microsoft.ApplicationBlocks.Data;

namespace Valvilio.Modules.StoreLocator
{
	public abstract class DataProvider
	{

		#region Private Members
		/// <summary>
		/// Holds the one provider for the AppDomain; it is assigned only in CreateProvider.
		/// </summary>
		private static DataProvider objProvider = null;
		#endregion
		#region Abstract methods
        public abstract IDataReader ListRetailers(int PortalId);
        public abstract IDataReader ListLocations(double n, double e, double s, double w, int PortalId);
        public abstract IDataReader GetRetailerByID(int ID);
        public abstract int AddRetailer(RetailerInfo rInfo);
        public abstract void UpdateRetailer(RetailerInfo rInfo);
        public abstract void DeleteRetailer(int ID);

        public abstract IDataReader ListRetailerProducts(int RetailerId, int PortalId);
        /// <summary>
        /// Unlike ListRetailerProducts, this one takes only a portal and no retailer filter.
        /// </summary>
        public abstract IDataReader ListAllRetailerProducts(int PortalId);
        public abstract int AddRetailerProducts(int RetailerID, int ProductID);
        public abstract void DeleteRetailerProducts(int RetailerID);

        public abstract IDataReader GetProducts(int ProductID);
        public abstract DataSet ListProducts(int PortalId, int TabModuleId);
        public abstract DataSet ListProductsDropdown(int PortalId, int TabModuleId);
        public abstract DataSet ListProductsByPortal(int PortalId);
        public abstract DataSet ListProductsByCategoryID(int CategoryID);
        public abstract int AddProducts(SLProductsInfo objProducts);
        public abstract void UpdateProducts(SLProductsInfo objProducts);
        public abstract void DeleteProducts(int productID);

        public abstract DateTime GetInstallDate();
        public abstract int AddLicense(string HostName, string LicenseKey, DateTime CreateDate, int portalId);
        public abstract System.Data.IDataReader ListLicense(int portalId);
        public abstract void DeleteLicense(int LicenseKeyID);

		#endregion
		#region Constructors

		/// <summary>
		/// The runtime runs this once, before the first static member is used, so Instance() needs
		/// no lazy check or lock.
		/// </summary>
		static DataProvider()
		{
			CreateProvider();
		}

		#endregion

		#region Private Functions
		private static void CreateProvider()
		{
            // Asks DotNetNuke for the provider of type "data" for this module's namespace; the
            // cast throws if the object it returns is not a DataProvider.
            objProvider = ((DataProvider)(DotNetNuke.Framework.Reflection.CreateObject("data", "Valvilio.Modules.StoreLocator", "")));
		}
		#endregion

		#region Shared/Static methods
		// return the provider
		public static DataProvider Instance()
		{
			return objProvider;
		}
		#endregion
	}
}
