using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Valvilio.Modules.StoreLocator;
using Xunit;

namespace Valvilio.Modules.Tests
{
    /// <summary>
    /// The public calls of StoreLocatorController and ProductsController, through
    /// DataProvider.Instance() and SqlDataProvider to the SQL Server stand-in.
    /// </summary>
    public class DataLayerTests
    {
        /// <summary>
        /// Every row the tests add carries this portal, and the portal-filtered lists are queried
        /// with it.
        /// </summary>
        private const int PortalId = 7;
        private readonly ProductsController products = new ProductsController();

        /// <summary>
        /// Adds a product with fixed field values and returns its new ProductID; tab module 70 is
        /// the one the list assertions query.
        /// </summary>
        private int AddProduct(string name, int tabModuleId = 70)
        {
            return products.AddProducts(new SLProductsInfo
            {
                SortOrder = 1, ProductName = name, ProductSKU = "SKU-" + name, Description = "About " + name, Price = 12.5m,
                PriceUnits = "each", QuantityOnHand = 3, TabModuleId = tabModuleId, PortalID = PortalId, CreatedDate = new DateTime(2026, 1, 2, 3, 4, 5),
            });
        }

        /// <summary>
        /// Adds a retailer at the given coordinates under the test portal and returns its new ID,
        /// which the later calls key on.
        /// </summary>
        private static int AddRetailer(string name, double latitude, double longitude)
        {
            return StoreLocatorController.AddRetailer(new ValvilioRetailer
            {
                StoreName = name, Address1 = "1 Main St", City = "Springfield", State = "IL", Country = "US", Zip = "62701",
                Type = "Elite", Latitude = latitude, Longitude = longitude, PortalID = PortalId,
            });
        }

        /// <summary>Runs T-SQL on the stand-in, for what the module has no call for.</summary>
        internal static void Sql(string sql, params SqlParameter[] parameters)
        {
            // Opens its own connection from the SiteSqlServer connection string, outside the
            // module's data provider.
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["SiteSqlServer"].ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void ProductsAreAddedListedReadUpdatedAndDeleted()
        {
            int id = AddProduct("Widget");
            Assert.True(id > 0);

            SLProductsInfo product = products.GetProducts(id);
            Assert.Equal("Widget", product.ProductName);
            // Price and CreatedDate are checked as well as the name, so the decimal and the full
            // date and time must survive storage and reading back.
            Assert.Equal(12.5m, product.Price);
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), product.CreatedDate);

            product.ProductName = "Gadget";
            product.Price = 5m;
            products.UpdateProducts(product);
            Assert.Equal("Gadget", products.GetProducts(id).ProductName);

            DataTable list = products.ListProducts(PortalId, 70).Tables[0];
            // The casts also check column types: ProductID must come back as int and Price as
            // decimal, or the predicate throws.
            Assert.Contains(list.Rows.Cast<DataRow>(), row => (int)row["ProductID"] == id && (decimal)row["Price"] == 5m);
            Assert.Contains(products.ListProductsDropdown(PortalId, 70).Tables[0].Rows.Cast<DataRow>(), row => (string)row["ProductName"] == "Gadget");
            Assert.Contains(products.ListProductsByPortal(PortalId).Tables[0].Rows.Cast<DataRow>(), row => (int)row["ProductID"] == id);
            // Tab module 71 has no products, which shows the list is filtered by tab module as
            // well as by portal.
            Assert.Empty(products.ListProducts(PortalId, 71).Tables[0].Rows);
            // The category is set directly in SQL, and Single then requires this to be the only
            // product in category 4.
            Sql("UPDATE Valvilio_Products SET CategoryID = 4 WHERE ProductID = @id", new SqlParameter("@id", id));
            Assert.Equal(id, (int)products.ListProductsByCategoryID(4).Tables[0].Rows.Cast<DataRow>().Single()["ProductID"]);
            Assert.Empty(products.ListProductsByCategoryID(5).Tables[0].Rows);

            products.DeleteProducts(id);
            // A deleted ID reads back as null, not as an empty object.
            Assert.Null(products.GetProducts(id));
        }

        [Fact]
        public void RetailersAreAddedListedReadUpdatedAndDeleted()
        {
            int id = AddRetailer("Corner Shop", 39.8, -89.6);
            Assert.True(id > 0);

            ValvilioRetailer retailer = StoreLocatorController.GetRetailerByID(id);
            Assert.Equal("Corner Shop", retailer.StoreName);
            Assert.Equal(39.8, retailer.Latitude);
            // Address2 was never set, yet it must read back as an empty string rather than null.
            Assert.Equal("", retailer.Address2);
            Assert.Contains(StoreLocatorController.ListRetailers(PortalId), r => r.ID == id);

            retailer.StoreName = "Big Shop";
            retailer.Photo = "http://127.0.0.1/logo.png";
            StoreLocatorController.UpdateRetailer(retailer);
            // Updating again with a null Photo must leave the stored photo as it was, as the
            // assertion below shows.
            retailer.Photo = null;
            StoreLocatorController.UpdateRetailer(retailer);
            Assert.Equal("Big Shop", StoreLocatorController.GetRetailerByID(id).StoreName);
            Assert.Equal("http://127.0.0.1/logo.png", StoreLocatorController.GetRetailerByID(id).Photo);

            StoreLocatorController.DeleteRetailer(id);
            Assert.Null(StoreLocatorController.GetRetailerByID(id));
            Assert.DoesNotContain(StoreLocatorController.ListRetailers(PortalId), r => r.ID == id);
        }

        [Fact]
        public void RetailerProductLinksAreAddedListedAndRemoved()
        {
            int retailer = AddRetailer("Linked", 10, 10);
            int first = AddProduct("Linked A"), second = AddProduct("Linked B"), unlinked = AddProduct("Unlinked");
            Assert.True(StoreLocatorController.AddRetailerProducts(retailer, first) > 0);
            StoreLocatorController.AddRetailerProducts(retailer, second);

            // The IDs are sorted before comparing because the list order is not part of what is
            // checked.
            Assert.Equal(new[] { first, second }, StoreLocatorController.ListProducts(retailer, PortalId).Select(p => p.ProductID).OrderBy(p => p));
            var carried = StoreLocatorController.ListProducts(PortalId).Select(p => p.ProductID).ToList();
            Assert.Contains(first, carried);
            Assert.DoesNotContain(unlinked, carried);
            // Every ProductID must be distinct, so a product appears once in the portal's list
            // however many links it has.
            Assert.Equal(carried.Distinct().Count(), carried.Count);

            // Deleting a product drops it from the retailer's list without the link being removed
            // first.
            products.DeleteProducts(second);
            Assert.Equal(new[] { first }, StoreLocatorController.ListProducts(retailer, PortalId).Select(p => p.ProductID));

            StoreLocatorController.DeleteRetailerProducts(retailer);
            Assert.Empty(StoreLocatorController.ListProducts(retailer, PortalId));
        }

        [Fact]
        public void LocationsInsideTheBoundsComeOnceForEachProduct()
        {
            int inside = AddRetailer("Inside", 51.5, -0.1), outside = AddRetailer("Outside", 48.8, 2.3), bare = AddRetailer("Bare", 51.4, 0.1);
            int first = AddProduct("Map A"), second = AddProduct("Map B");
            StoreLocatorController.AddRetailerProducts(inside, first);
            StoreLocatorController.AddRetailerProducts(inside, second);
            StoreLocatorController.AddRetailerProducts(outside, first);

            // The bounds span latitude 51 to 52 and longitude -1 to 1, which hold Inside (51.5,
            // -0.1) and Bare (51.4, 0.1) but not Outside (48.8, 2.3).
            var rows = StoreLocatorController.ListLocations(52, 1, 51, -1, PortalId);

            // A retailer with two products gives one row for each of them.
            Assert.Equal(new[] { first, second }, rows.Where(r => r.ID == inside).Select(r => r.ProductID).OrderBy(p => p));
            Assert.Equal("Map A", rows.First(r => r.ProductID == first).ProductName);
            // A retailer with no products still comes back exactly once, with ProductID -1.
            Assert.Equal(-1, rows.Single(r => r.ID == bare).ProductID);
            Assert.DoesNotContain(rows, r => r.ID == outside);
        }

        [Fact]
        public void LicenseKeysAreAddedListedMatchedByHostAndDeleted()
        {
            var created = new DateTime(2026, 5, 6, 7, 8, 9);
            int id = StoreLocatorController.AddLicense(new LicenseInfo { Hostname = "example.com", LicenseKey = "key-one", CreateDate = created, PortalID = PortalId });
            StoreLocatorController.AddLicense(new LicenseInfo { Hostname = "other.org", LicenseKey = "key-two", CreateDate = created, PortalID = PortalId });
            Assert.True(id > 0);

            LicenseInfo license = StoreLocatorController.ListLicense(PortalId).Single(l => l.LicenseKeyID == id);
            Assert.Equal("key-one", license.LicenseKey);
            Assert.Equal(created, license.CreateDate);
            // Modules was never set, yet it must read back as the string None.
            Assert.Equal("None", license.Modules);
            Assert.Equal(new[] { "key-one" }, StoreLocatorController.ListLicense("www.example.com", PortalId));

            StoreLocatorController.DeleteLicense(id);
            Assert.Empty(StoreLocatorController.ListLicense("www.example.com", PortalId));
        }

        [Fact]
        public void InstallDateIsWhenTheRetailerTableWasCreated()
        {
            Assert.InRange(StoreLocatorController.GetInstallDate(), DateTime.Now.AddHours(-1), DateTime.Now);
        }
    }
}
