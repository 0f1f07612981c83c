/*
 * Data provider for the store locator that runs the module's SQL Server stored procedures. The
 * constructor reads the connection string, object qualifier and database owner once from the
 * configured default data provider. Each method then passes a name built by GetFullyQualifiedName
 * either to SqlHelper or to a SqlCommand it builds itself. Methods that return an IDataReader hand
 * the open reader to the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Framework.Providers;

namespace Valvilio.Modules.StoreLocator
{
    public class SqlDataProvider : DataProvider
    {
        #region Private Members

        private const string ProviderType = "data";
        /// <summary>
        /// Prefix placed between the qualifier and each procedure name; GetInstallDate builds its
        /// table name without it.
        /// </summary>
        private const string ModuleQualifier = "GalroVik_";

        /// <summary>
        /// Read when the fields initialize, before the constructor body runs, which looks up the
        /// default provider in it.
        /// </summary>
        private readonly ProviderConfiguration _providerConfiguration = ProviderConfiguration.GetProviderConfiguration(ProviderType);
        private string _connectionString;
        private string _providerPath;
        private string _objectQualifier;
        private string _databaseOwner;

        #endregion

        #region Constructors
        public SqlDataProvider()
        {
            // Read the configuration specific information for this provider
            Provider objProvider = ((Provider)(_providerConfiguration.Providers[_providerConfiguration.DefaultProvider]));

            // Read the attributes for this provider
            _connectionString = Config.GetConnectionString();

            // If connection string is empty, then use the providers connection.
            if (_connectionString == "")
            {
                _connectionString = objProvider.Attributes["connectionString"];
            }
            _providerPath = objProvider.Attributes["providerPath"];
            _objectQualifier = objProvider.Attributes["objectQualifier"];

            // The separator is added only when a qualifier is set and lacks one, so "dnn" and
            // "dnn_" both yield "dnn_", while an empty qualifier adds nothing to names.
            if (_objectQualifier != "" & _objectQualifier.EndsWith("_") == false)
            {
                _objectQualifier += "_";
            }
            _databaseOwner = objProvider.Attributes["databaseOwner"];

            // Same rule for the owner: "dbo" and "dbo." both become "dbo.".
            if (_databaseOwner != "" & _databaseOwner.EndsWith(".") == false)
            {
                _databaseOwner += ".";
            }
        }
        #endregion

        #region Utility Methods
        public string ConnectionString
        {
            get { return _connectionString; }
        }

        public string ProviderPath
        {
            get { return _providerPath; }
        }

        public string ObjectQualifier
        {
            get { return _objectQualifier; }
        }

        public string DatabaseOwner
        {
            get { return _databaseOwner; }
        }

        /// <summary>
        /// Builds owner + qualifier + module prefix + name. For example, with owner "dbo." and
        /// qualifier "dnn_", "ListRetailers" becomes "dbo.dnn_GalroVik_ListRetailers".
        /// </summary>
        private string GetFullyQualifiedName(string name)
        {
            return DatabaseOwner + ObjectQualifier + ModuleQualifier + name;
        }

        /// <summary>
        /// Turns values that DotNetNuke's Null class counts as its null markers into DBNull.Value,
        /// so the procedure receives SQL NULL; any other value passes through unchanged.
        /// </summary>
        private object GetNull(object Field)
        {
            return Null.GetNull(Field, DBNull.Value);
        }
        #endregion

        #region Misc Methods

        /// <summary>
        /// SqlHelper discovers the procedure's parameters and fills them by position, so the
        /// arguments here and in the similar calls below must follow the procedure's declared
        /// parameter order, whatever the names.
        /// </summary>
        public override IDataReader ListRetailers(int PortalId)
        {
            // The reader keeps its connection open until the caller closes the reader.
            return SqlHelper.ExecuteReader(ConnectionString, GetFullyQualifiedName("ListRetailers"), PortalId);
        }

        public override IDataReader ListLocations(double n, double e, double s, double w, int PortalId)
        {
            // The bounds are passed in the order n, e, s, w and then the portal, which must match
            // ListRetailersByMap's parameter order.
            return SqlHelper.ExecuteReader(ConnectionString, GetFullyQualifiedName("ListRetailersByMap"), n, e, s, w, PortalId);
        }

        public override IDataReader GetRetailerByID(int ID)
        {
            return SqlHelper.ExecuteReader(ConnectionString, GetFullyQualifiedName("GetRetailer"), ID);
        }

        public override int AddRetailer(RetailerInfo rInfo)
        {
            // Each field goes through GetNull, and the scalar the procedure returns is turned into
            // the result with Convert.ToInt32, which gives 0 when no row comes back.
            return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString,
                                                           GetFullyQualifiedName("AddRetailer"),
                                                           GetNull(rInfo.StoreName),
                                                           GetNull(rInfo.Photo),
                                                           GetNull(rInfo.FirstName),
                                                           GetNull(rInfo.LastName),
                                                           GetNull(rInfo.Address1),
                                                           GetNull(rInfo.Address2),
                                                           GetNull(rInfo.City),
                                                           GetNull(rInfo.Country),
                                                           GetNull(rInfo.State),
                                                           GetNull(rInfo.Zip),
                                                           GetNull(rInfo.Phone),
                                                           GetNull(rInfo.Fax),
                                                           GetNull(rInfo.Email),
                                                           GetNull(rInfo.IDNumber),
                                                           GetNull(rInfo.WebsiteUrl),
                                                           GetNull(rInfo.Notes),
                                                           GetNull(rInfo.Type),
                                                           GetNull(rInfo.Latitude),
                                                           GetNull(rInfo.Longitude),
                                                           rInfo.PortalID));
        }

        public override void UpdateRetailer(RetailerInfo rInfo)
        {
            // Unlike AddRetailer, these values reach the procedure without GetNull, and the
            // retailer id comes first.
            SqlHelper.ExecuteNonQuery(ConnectionString,
                                      GetFullyQualifiedName("UpdateRetailer"),
                                      rInfo.ID,
                                      rInfo.StoreName,
                                      rInfo.Photo,
                                      rInfo.FirstName,
                                      rInfo.LastName,
                                      rInfo.Address1,
                                      rInfo.Address2,
                                      rInfo.City,
                                      rInfo.Country,
                                      rInfo.State,
                                      rInfo.Zip,
                                      rInfo.Phone,
                                      rInfo.Fax,
                                      rInfo.Email,
                                      rInfo.IDNumber,
                                      rInfo.WebsiteUrl,
                                      rInfo.Notes,
                                      rInfo.Type,
                                      rInfo.Latitude,
                                      rInfo.Longitude,
                                      rInfo.PortalID);
        }

        public override void DeleteRetailer(int ID)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, GetFullyQualifiedName("DeleteRetailer"), ID);
        }

        public override IDataReader ListRetailerProducts(int RetailerId, int PortalId)
        {
            return SqlHelper.ExecuteReader(ConnectionString,
                                           GetFullyQualifiedName("ListRetailerProducts"),
                                           RetailerId,
                                           PortalId);
        }
        public override IDataReader ListAllRetailerProducts(int PortalId)
        {
            return SqlHelper.ExecuteReader(ConnectionString,
                                           GetFullyQualifiedName("ListAllRetailerProducts"),
                                           PortalId);
        }

        public override int AddRetailerProducts(int RetailerID, int ProductID)
        {
            return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString, GetFullyQualifiedName("AddRetailerProducts"), RetailerID, ProductID));

        }

        public override void DeleteRetailerProducts(int RetailerID)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, GetFullyQualifiedName("DeleteRetailerProducts"), RetailerID);
        }

        public override IDataReader GetProducts(int productID)
        {
            return SqlHelper.ExecuteReader(ConnectionString, GetFullyQualifiedName("GetProducts"), productID);
        }

        public override DataSet ListProducts(int PortalId, int TabModuleId)
        {
            // Returns a disconnected DataSet, so unlike the reader methods nothing is left open
            // for the caller to close.
            return SqlHelper.ExecuteDataset(ConnectionString, GetFullyQualifiedName("ListProducts"), PortalId, TabModuleId);
        }
        public override DataSet ListProductsDropdown(int PortalId, int TabModuleId)
        {
            return SqlHelper.ExecuteDataset(ConnectionString, GetFullyQualifiedName("ListProductsDropdown"), PortalId, TabModuleId);
        }

        public override DataSet ListProductsByPortal(int PortalId)
        {
            return SqlHelper.ExecuteDataset(ConnectionString, GetFullyQualifiedName("ListProductsByPortal"), PortalId);
        }

        public override DataSet ListProductsByCategoryID(int CategoryID)
        {
            return SqlHelper.ExecuteDataset(ConnectionString, GetFullyQualifiedName("ListProductsByCategoryID"), CategoryID);
        }

        /// <summary>
        /// Builds the command by hand, with explicit types and sizes, so parameters are matched by
        /// name rather than by SqlHelper's positional discovery.
        /// </summary>
        public override int AddProducts(SLProductsInfo objProducts)
        {
            int ret = 0;

            // With no connection string nothing is sent and the method returns 0.
            if (!string.IsNullOrEmpty(ConnectionString))
            {
                using (var con = new SqlConnection(ConnectionString))
                {
                    var cmd = new SqlCommand(GetFullyQualifiedName("AddProducts"), con) { CommandType = CommandType.StoredProcedure };

                    cmd.Parameters.Add(new SqlParameter("@SortOrder", SqlDbType.Int));
                    cmd.Parameters["@SortOrder"].Value = objProducts.SortOrder;
                    cmd.Parameters.Add(new SqlParameter("@ProductName", SqlDbType.NVarChar, 200));
                    cmd.Parameters["@ProductName"].Value = objProducts.ProductName;
                    cmd.Parameters.Add(new SqlParameter("@ProductSKU", SqlDbType.NVarChar, 50));
                    cmd.Parameters["@ProductSKU"].Value = objProducts.ProductSKU;
                    cmd.Parameters.Add(new SqlParameter("@Description", SqlDbType.NText));
                    // Description, PriceUnits and CreatedByUser go through GetNull; the other
                    // values are sent as they are.
                    cmd.Parameters["@Description"].Value = GetNull(objProducts.Description);
                    cmd.Parameters.Add(new SqlParameter("@Price", SqlDbType.Money));
                    cmd.Parameters["@Price"].Value = objProducts.Price;
                    cmd.Parameters.Add(new SqlParameter("@PriceUnits", SqlDbType.NVarChar, 50));
                    cmd.Parameters["@PriceUnits"].Value = GetNull(objProducts.PriceUnits);
                    cmd.Parameters.Add(new SqlParameter("@QuantityOnHand", SqlDbType.Int, 4));
                    cmd.Parameters["@QuantityOnHand"].Value = objProducts.QuantityOnHand;
                    cmd.Parameters.Add(new SqlParameter("@TabModuleID", SqlDbType.Int));
                    cmd.Parameters["@TabModuleID"].Value = objProducts.TabModuleId;
                    cmd.Parameters.Add(new SqlParameter("@PortalID", SqlDbType.Int, 4));
                    cmd.Parameters["@PortalID"].Value = objProducts.PortalID;
                    cmd.Parameters.Add(new SqlParameter("@CreatedByUser", SqlDbType.NVarChar, 100));
                    cmd.Parameters["@CreatedByUser"].Value = GetNull(objProducts.CreatedByUser);
                    cmd.Parameters.Add(new SqlParameter("@CreatedDate", SqlDbType.DateTime));
                    cmd.Parameters["@CreatedDate"].Value = objProducts.CreatedDate;

                    con.Open();
                    // The procedure's first column must be an int, because the unboxing cast fails
                    // on any other type, including DBNull or a missing row.
                    ret = (int)cmd.ExecuteScalar();
                }
            }

            return ret;

        }

        /// <summary>
        /// Sends the same product fields as AddProducts plus productID, but no PortalID,
        /// CreatedByUser or CreatedDate, so an update never changes those.
        /// </summary>
        public override void UpdateProducts(SLProductsInfo objProducts)
        {
            // As in AddProducts, an empty connection string skips the database call entirely.
            if (!string.IsNullOrEmpty(ConnectionString))
            {
                using (var con = new SqlConnection(ConnectionString))
                {
                    var cmd = new SqlCommand(GetFullyQualifiedName("UpdateProducts"), con) { CommandType = CommandType.StoredProcedure };

                    cmd.Parameters.Add(new SqlParameter("@productID", SqlDbType.Int, 4));
                    cmd.Parameters["@productID"].Value = objProducts.ProductID;
                    cmd.Parameters.Add(new SqlParameter("@SortOrder", SqlDbType.Int));
                    cmd.Parameters["@SortOrder"].Value = objProducts.SortOrder;
                    cmd.Parameters.Add(new SqlParameter("@ProductName", SqlDbType.NVarChar, 200));
                    cmd.Parameters["@ProductName"].Value = objProducts.ProductName;
                    cmd.Parameters.Add(new SqlParameter("@ProductSKU", SqlDbType.NVarChar, 50));
                    cmd.Parameters["@ProductSKU"].Value = objProducts.ProductSKU;
                    cmd.Parameters.Add(new SqlParameter("@Description", SqlDbType.NText));
                    cmd.Parameters["@Description"].Value = GetNull(objProducts.Description);
                    cmd.Parameters.Add(new SqlParameter("@Price", SqlDbType.Money));
                    cmd.Parameters["@Price"].Value = objProducts.Price;
                    cmd.Parameters.Add(new SqlParameter("@PriceUnits", SqlDbType.NVarChar, 50));
                    cmd.Parameters["@PriceUnits"].Value = GetNull(objProducts.PriceUnits);
                    cmd.Parameters.Add(new SqlParameter("@QuantityOnHand", SqlDbType.Int, 4));
                    cmd.Parameters["@QuantityOnHand"].Value = objProducts.QuantityOnHand;
                    cmd.Parameters.Add(new SqlParameter("@TabModuleID", SqlDbType.Int));
                    cmd.Parameters["@TabModuleID"].Value = objProducts.TabModuleId;

                    con.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public override void DeleteProducts(int productID)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, GetFullyQualifiedName("DeleteProducts"), productID);
        }

        public override DateTime GetInstallDate()
        {
            // The table name uses the object qualifier but neither the owner nor the module
            // prefix; with qualifier "dnn_" it looks up dnn_Valvilio_Retailer.
            string tableName = ObjectQualifier + "Valvilio_Retailer";
            string sql = "SELECT create_date FROM sys.tables WHERE name=@name";
            // The cast needs a matching row, because when sys.tables has none ExecuteScalar
            // returns null and the cast throws.
            return (DateTime)SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, sql, new SqlParameter("@name", tableName));
        }

        public override int AddLicense(string HostName, string LicenseKey, DateTime CreateDate, int portalId)
        {
            // The scalar is read back through its string form with int.Parse, so it must print as
            // a plain whole number.
            return int.Parse((SqlHelper.ExecuteScalar(
                                                      ConnectionString,
                                                      GetFullyQualifiedName("AddLicense"),
                                                      HostName,
                                                      LicenseKey,
                                                      CreateDate,
                                                      portalId)).ToString());
        }

        public override IDataReader ListLicense(int portalId)
        {
            return
                 SqlHelper.ExecuteReader(ConnectionString,
                                         GetFullyQualifiedName("ListLicense"), portalId);
        }
        public override void DeleteLicense(int LicenseKeyID)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, GetFullyQualifiedName("DeleteLicense"), LicenseKeyID);
        }


        #endregion
    }
}
