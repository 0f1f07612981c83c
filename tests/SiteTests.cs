/*
 * Exercises the store locator module end to end. Tests change data through the site's forms with
 * Site, or directly through the module's controllers. They then check the rendered HTML, the
 * controllers' data, files under the site folder and the JSON from its handlers. All tests share
 * one database and one module instance, so each gives its records unique names and finds them by
 * name, and saved settings stay until another test overwrites them. The trial test moves the
 * install date and restores it in finally, because the map page's notice depends on that date.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Valvilio.Modules.StoreLocator;
using Xunit;

namespace Valvilio.Modules.Tests
{
    /// <summary>Each screen and handler of the module, through the example site that run.sh starts.</summary>
    public class SiteTests
    {
        /// <summary>
        /// Records added directly use portal 0 and tab module 1, so the site's pages and handlers
        /// list them.
        /// </summary>
        private const int PortalId = 0;
        private const int TabModuleId = 1;

        private static void SaveSettings(string apiKey, string zoom, bool geolocation)
        {
            // Fixed coordinates 41.5 and -87.25 are posted each time. A null for chkGeolocation
            // removes the field, so the box arrives unchecked, as a browser sends nothing for an
            // unchecked box.
            Site.Open("Settings").PostBack("Update", fields: new Dictionary<string, string>
            {
                ["txtApiKey"] = apiKey, ["txtLatitude"] = "41.5", ["txtLongitude"] = "-87.25", ["ddlZoom"] = zoom,
                ["chkGeolocation"] = geolocation ? "on" : null,
            });
        }

        private static int AddProduct(string name)
        {
            // Adds a product straight through the controller, bypassing the form and its
            // validation, and returns the new id.
            return new ProductsController().AddProducts(new SLProductsInfo { ProductName = name, Price = 1m, TabModuleId = TabModuleId, PortalID = PortalId, CreatedDate = DateTime.Now });
        }

        private static int AddRetailer(string name, double latitude, double longitude, params int[] productIds)
        {
            // These retailers have no street address and are of type Elite, which the handler test
            // relies on for the icon and the address text.
            int id = StoreLocatorController.AddRetailer(new ValvilioRetailer { StoreName = name, City = "Springfield", Country = "US", Type = "Elite", Latitude = latitude, Longitude = longitude, PortalID = PortalId });
            foreach (int productId in productIds) StoreLocatorController.AddRetailerProducts(id, productId);
            return id;
        }

        private static Site ShowAddRetailer()
        {
            // The manage screen first shows the grid; the add form appears only after the
            // btnShowAddScreen postback.
            return Site.Open("ManageRetailer").PostBack("btnShowAddScreen");
        }

        [Fact]
        public void MapPageShowsTheTrialNoticeTheSettingsAndTheActions()
        {
            SaveSettings("map-key", "12", false);

            string html = Site.Open().Html;

            // The notice reads 30 days only while the install date is today, which
            // EndedTrialHidesTheMapAndSaysSo restores after changing it.
            Assert.Contains("30 day(s) left", html);
            Assert.Contains("maps/api/js?key=map-key", html);
            Assert.Contains("zoom: 12,", html);
            Assert.Contains("latitude: 41.5,", html);
            Assert.Contains("longitude: -87.25,", html);
            Assert.Contains("geolocation: false,", html);
            Assert.Contains("ctl=ManageRetailer&mid=1\">Manage Retailers</a>", html);
            Assert.Contains("ctl=ManageProducts&mid=1\">Manage Products</a>", html);
            Assert.Contains("ctl=AddLicense&mid=1\">Add License</a>", html);
        }

        [Fact]
        public void SettingsAreSavedReadBackAndThePinsCopied()
        {
            SaveSettings("settings-key", "15", true);

            Site page = Site.Open("Settings");
            Assert.Equal("settings-key", page.Field("txtApiKey"));
            Assert.Equal("41.5", page.Field("txtLatitude"));
            Assert.Equal("15", page.Field("ddlZoom"));
            Assert.Equal("on", page.Field("chkGeolocation"));
            Assert.Contains("geolocation: true,", Site.Open().Html);
            // Saving the settings copies the pin images into the portal's folder.
            Assert.True(File.Exists(Path.Combine(Site.Folder, "Portals/0/GalroVik/Elite.png")));
            Assert.True(File.Exists(Path.Combine(Site.Folder, "Portals/0/GalroVik/Premier.png")));

            // An empty latitude is saved and rendered as 0.
            Site.Open("Settings").PostBack("Update", fields: new Dictionary<string, string> { ["txtLatitude"] = "" });
            Assert.Contains("latitude: 0,", Site.Open().Html);
        }

        [Fact]
        public void ProductsAreAddedEditedAndDeleted()
        {
            Site page = Site.Open("ManageProducts").PostBack("btnShowAddScreen").PostBack("btnAddProduct", fields: new Dictionary<string, string>
            {
                ["txtSortOrder"] = "2", ["txtProductName"] = "Reading Lamp", ["txtProductSku"] = "RL-1", ["txtPrice"] = "19.99",
                ["txtPriceUnits"] = "each", ["txtQuantityOnHand"] = "4", ["RichText"] = "A lamp",
            });
            Assert.Contains("Saved Successfully", page.Html);
            Assert.Contains("<td>Reading Lamp</td><td>RL-1</td><td>19.99</td><td>4</td>", page.Html);

            // lnkEdit is searched for after the row's text, so the edit link of that row is
            // posted.
            page = page.PostBack("lnkEdit", "Reading Lamp");
            Assert.Equal("Reading Lamp", page.Field("txtProductName"));
            Assert.Equal("A lamp", page.Field("RichText"));
            Assert.Equal("19.99", page.Field("txtPrice"));

            // The edit form posts through the same btnAddProduct button; only the name changes,
            // and the other fields keep their loaded values.
            page = page.PostBack("btnAddProduct", fields: new Dictionary<string, string> { ["txtProductName"] = "Desk Lamp" });
            Assert.Contains("<td>Desk Lamp</td>", page.Html);
            Assert.DoesNotContain("Reading Lamp", page.Html);

            page = page.PostBack("lnkDelete", "Desk Lamp");
            Assert.DoesNotContain("Desk Lamp", page.Html);

            // No price is given, so the product is neither reported saved nor listed, even on a
            // freshly opened page.
            page = page.PostBack("btnShowAddScreen").PostBack("btnAddProduct", fields: new Dictionary<string, string> { ["txtProductName"] = "Priceless Lamp" });
            Assert.DoesNotContain("Saved Successfully", page.Html);
            Assert.DoesNotContain("<td>Priceless Lamp</td>", Site.Open("ManageProducts").Html);
        }

        [Fact]
        public void RetailerIsAddedWithProductsLogoAndCoordinatesThenEditedAndDeleted()
        {
            SaveSettings("retailer-key", "8", false);
            string widgetId = AddProduct("Retail Widget").ToString();
            // An image the site ships serves as the uploaded logo, so its bytes can be compared
            // with the saved copy.
            byte[] logo = File.ReadAllBytes(Path.Combine(Site.Folder, "DesktopModules/GalroVik/Images/Elite.png"));

            Site page = ShowAddRetailer();
            // The checkbox key comes from the product's label; the box's value is the product id.
            string widget = page.CheckBox("Retail Widget");
            page = page.PostBack("btnAddRetailer", file: logo, fields: new Dictionary<string, string>
            {
                ["txtRetailerName"] = "Mountain Store", ["txtAddress1"] = "1600 Amphitheatre Pkwy", ["txtCity"] = "Mountain View",
                ["ddlState"] = "CA", ["txtZip"] = "94043", ["txtPhone"] = "650 253 0000", ["ddlStoreType"] = "Premier", [widget] = widgetId,
            });
            Assert.Contains("Retailer saved.", page.Html);
            ValvilioRetailer retailer = StoreLocatorController.ListRetailers(PortalId).Single(r => r.StoreName == "Mountain Store");
            // Coordinates come from geocoding the posted address and are compared to four decimal
            // places.
            Assert.Equal(37.4220, retailer.Latitude, 4);
            Assert.Equal(-122.0841, retailer.Longitude, 4);
            Assert.Equal("CA", retailer.State);
            Assert.Equal("Premier", retailer.Type);
            Assert.Equal(new[] { "Retail Widget" }, StoreLocatorController.ListProducts(retailer.ID, PortalId).Select(p => p.ProductName));
            Assert.Equal("http://127.0.0.1:8080/Portals/0/GalroVik/Images/logo.png", retailer.Photo);
            Assert.Equal(logo, File.ReadAllBytes(Path.Combine(Site.Folder, "Portals/0/GalroVik/Images/logo.png")));

            AddRetailer("Bare Store", 1, 1);
            // Editing and then cancelling must not leave the edited retailer's product ticked or
            // its logo on the add screen, nor on another retailer's edit form.
            Site cancelled = Site.Open("ManageRetailer").PostBack("lnkEdit", "Mountain Store").PostBack("btnCancel").PostBack("btnShowAddScreen");
            Assert.Null(cancelled.Field(widget));
            Assert.DoesNotContain("logo.png", cancelled.Html);
            cancelled = cancelled.PostBack("btnCancel").PostBack("lnkEdit", "Mountain Store").PostBack("btnCancel").PostBack("lnkEdit", "Bare Store");
            Assert.Null(cancelled.Field(widget));

            // page still holds the grid shown after the add, so the edit starts from there.
            page = page.PostBack("lnkEdit", "Mountain Store");
            Assert.Equal("1600 Amphitheatre Pkwy", page.Field("txtAddress1"));
            Assert.Equal("CA", page.Field("ddlState"));
            Assert.Equal(widgetId, page.Field(widget));
            // A null for the widget unticks it; posting no file keeps the existing photo.
            page = page.PostBack("btnAddRetailer", fields: new Dictionary<string, string> { ["txtRetailerName"] = "Valley Store", [widget] = null });
            ValvilioRetailer edited = StoreLocatorController.GetRetailerByID(retailer.ID);
            Assert.Equal("Valley Store", edited.StoreName);
            Assert.Equal(retailer.Photo, edited.Photo);
            Assert.Empty(StoreLocatorController.ListProducts(retailer.ID, PortalId));

            page.PostBack("lnkDelete", "Valley Store");
            Assert.Null(StoreLocatorController.GetRetailerByID(retailer.ID));
        }

        [Fact]
        public void RetailersArePaged()
        {
            // Eleven more retailers guarantee at least a second page of ten.
            for (int i = 1; i <= 11; i++) AddRetailer("zz Paged " + i.ToString("00"), 1, 1);
            // Rounds up to whole pages of ten, so 23 retailers give (23 + 9) / 10 = 3.
            int lastPage = (StoreLocatorController.ListRetailers(PortalId).Count + 9) / 10;

            Site page = Site.Open("ManageRetailer");
            Assert.DoesNotContain("zz Paged 11", page.Html);
            // Page$n is the argument a GridView pager posts to show page n.
            Assert.Contains("zz Paged 11", page.PostBack("grdRetailers", argument: "Page$" + lastPage).Html);
        }

        [Fact]
        public void LicenseKeyIsAddedWithItsModulesGrantsNothingWhenMalformedAndIsDeleted()
        {
            Site page = Site.Open("AddLicense").PostBack("btnShowAddScreen");
            // The add screen fills in the host name the request arrived on.
            Assert.Equal("127.0.0.1", page.Field("txtHostName"));

            page = page.PostBack("btnAddLicense", fields: new Dictionary<string, string> { ["txtLicenseKey"] = "not-a-valid-key" });
            // A malformed key is stored as entered and listed with modules None and today's date,
            // and the trial notice stays.
            Assert.Contains("<td>127.0.0.1</td><td>not-a-valid-key</td><td>None</td><td>" + DateTime.Now.ToShortDateString() + "</td>", page.Html);
            Assert.Contains("day(s) left", Site.Open().Html);

            page = page.PostBack("lnkDelete", "not-a-valid-key");
            Assert.DoesNotContain("not-a-valid-key", page.Html);
        }

        [Fact]
        public void HandlersListProductsAndLocationsInsideTheBoundsFilteredByFeatures()
        {
            int carried = AddProduct("Handler A"), other = AddProduct("Handler B"), uncarried = AddProduct("Handler C");
            int near = AddRetailer("Handler Near", 10.5, 20.5, carried, other);
            AddRetailer("Handler Bare", 10.6, 20.6);
            AddRetailer("Handler Far", -30, -60, carried);

            // Features.ashx lists products carried by some retailer, so the uncarried one must be
            // absent.
            JArray features = JArray.Parse(Site.Get("DesktopModules/GalroVik/Features.ashx"));
            Assert.Contains(features, f => (int)f["id_"] == carried && (string)f["name_"] == "Handler A");
            Assert.DoesNotContain(features, f => (int)f["id_"] == uncarried);

            // Bounds north 11, east 21, south 10 and west 20 hold Near at 10.5, 20.5 and Bare at
            // 10.6, 20.6, but not Far at -30, -60.
            string bounds = "DesktopModules/GalroVik/Locations.ashx?n=11&e=21&s=10&w=20&features=";
            // An empty features list filters nothing, so both retailers inside the bounds come
            // back, including the one with no products.
            JArray all = JArray.Parse(Site.Get(bounds + Uri.EscapeDataString("[]")));
            Assert.Equal(new[] { "Handler Bare", "Handler Near" }, all.Select(m => (string)m["marker"]["StoreName"]).OrderBy(n => n));
            JToken marker = all.Single(m => (int)m["marker"]["ID"] == near);
            Assert.Equal(new[] { "Handler A", "Handler B" }, marker["retailers"].Select(r => (string)r["ProductName"]).OrderBy(n => n));
            Assert.Equal("/Portals/0/GalroVik/Elite.png", (string)marker["marker"]["IconUrl"]);
            // AddRetailer gives no street address, so nothing comes before <br>.
            Assert.Equal("<br>Springfield US", (string)marker["marker"]["FullAddress"]);

            // Filtering by product B keeps only retailers carrying it: Bare carries nothing, and
            // Far lies outside the bounds.
            JArray filtered = JArray.Parse(Site.Get(bounds + Uri.EscapeDataString("[{\"id_\":" + other + ",\"name_\":\"Handler B\"}]")));
            Assert.Equal(new[] { near }, filtered.Select(m => (int)m["marker"]["ID"]));
        }

        private static void SetInstallDate(DateTime date)
        {
            // Sets the creation date of the Valvilio_Retailer table, which these tests treat as
            // the install date the trial counts from.
            DataLayerTests.Sql("UPDATE sys.tables SET create_date = @date WHERE name = @name",
                new SqlParameter("@date", date), new SqlParameter("@name", "Valvilio_Retailer"));
        }

        [Fact]
        public void EndedTrialHidesTheMapAndSaysSo()
        {
            // Thirty-one days back puts the install past the 30 days the map page counts down.
            SetInstallDate(DateTime.Now.AddDays(-31));
            try
            {
                string html = Site.Open().Html;
                Assert.Contains("The trial has ended", html);
                Assert.DoesNotContain("slMap", html);
                Assert.Contains("ctl=AddLicense", html);
            }
            finally
            {
                // Restored even when an assertion fails, so later tests see a fresh trial.
                SetInstallDate(DateTime.Now);
            }
        }

        [Fact]
        public void UnknownAddressLeavesTheCoordinatesAndWritesTheEventLog()
        {
            SaveSettings("lost-key", "8", false);
            // The test expects the geocoder to find no result for Atlantis with zip 00000.
            ShowAddRetailer().PostBack("btnAddRetailer", fields: new Dictionary<string, string> { ["txtRetailerName"] = "Lost Store", ["txtCity"] = "Atlantis", ["txtZip"] = "00000" });

            ValvilioRetailer retailer = StoreLocatorController.ListRetailers(PortalId).Single(r => r.StoreName == "Lost Store");
            Assert.Equal(0, retailer.Latitude);
            Assert.Equal(0, retailer.Longitude);
            // The geocoder's status is logged as the last tab-separated field of a line in the
            // site's event log.
            Assert.Contains(File.ReadAllLines(Path.Combine(Site.Folder, "App_Data/EventLog.txt")), line => line.EndsWith("\tZERO_RESULTS"));
        }

        [Fact]
        public void NonUsCountrySwapsTheStateListForTheTextBox()
        {
            SaveSettings("country-key", "8", false);
            Site page = ShowAddRetailer();
            Assert.NotNull(page.Field("ddlState"));

            // Posting ddlCountry as the event target mimics its change postback; a non-US country
            // replaces the state list with txtState.
            page = page.PostBack("ddlCountry", fields: new Dictionary<string, string> { ["ddlCountry"] = "CA" });
            Assert.Null(page.Field("ddlState"));
            page.PostBack("btnAddRetailer", fields: new Dictionary<string, string> { ["txtRetailerName"] = "Toronto Store", ["txtCity"] = "Toronto", ["txtState"] = "Ontario" });

            ValvilioRetailer retailer = StoreLocatorController.ListRetailers(PortalId).Single(r => r.StoreName == "Toronto Store");
            Assert.Equal("Ontario", retailer.State);
            Assert.Equal("CA", retailer.Country);
            Assert.Equal(43.6532, retailer.Latitude, 4);

            // Editing a non-US retailer shows the text box again, and saving without changes keeps
            // its state.
            page = Site.Open("ManageRetailer").PostBack("lnkEdit", "Toronto Store");
            Assert.Null(page.Field("ddlState"));
            Assert.Equal("Ontario", page.Field("txtState"));
            page = page.PostBack("btnAddRetailer");
            Assert.Equal("Ontario", StoreLocatorController.GetRetailerByID(retailer.ID).State);

            page = page.PostBack("btnShowAddScreen");
            // A new add screen returns to the US state list, with the first option, value 0,
            // selected.
            Assert.Equal("0", page.Field("ddlState"));
            page.PostBack("btnAddRetailer", fields: new Dictionary<string, string> { ["txtRetailerName"] = "Chicago Store", ["txtCity"] = "Chicago", ["ddlState"] = "IL" });
            Assert.Equal("IL", StoreLocatorController.ListRetailers(PortalId).Single(r => r.StoreName == "Chicago Store").State);
        }

        [Fact]
        public void EmptyRequiredFieldIsRefusedInTheBrowser()
        {
            string html = ShowAddRetailer().Html;

            // Only the client side is asserted: the validator script for the name box, and a
            // button click routed through WebForm_DoPostback.
            Assert.Contains("module_rfvRetailerName.evaluationfunction = \"RequiredFieldValidatorEvaluateIsValid\";", html);
            Assert.Contains("module_rfvRetailerName.controltovalidate = \"module_txtRetailerName\";", html);
            Assert.Contains("WebForm_DoPostback(&quot;module$btnAddRetailer&quot;,&quot;&quot;,null,false,true,false,true,&quot;&quot;)", html);
        }
    }
}
