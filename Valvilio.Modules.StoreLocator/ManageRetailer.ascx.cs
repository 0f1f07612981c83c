/*
 * Admin screen for a portal's retailers, built as two views of one MultiView: a grid that lists
 * retailers and an editor form. On the first request, Page_Load binds the grid, the product
 * checklist, the countries and then the state controls. Editing a grid row stores the row's ID
 * through RetailerId, which lives in ViewState, and fills the form. Saving reads the form into a
 * ValvilioRetailer, stores any uploaded logo, geocodes the retailer with the module's ApiKey
 * setting, then updates or inserts based on RetailerId and rewrites the retailer's product links.
 * RetailerId is reset to 0 after a save and whenever the add screen opens, so the next save
 * inserts.
 */
using System;
using DotNetNuke.Common;
using DotNetNuke.Services.Exceptions;
using System.Web.UI.WebControls;
using DotNetNuke.Common.Utilities;
using System.IO;
using System.Web.Configuration;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Users.Profile;
using DotNetNuke.Entities.Users.Social;
using DotNetNuke.Entities.Profile;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Common.Lists;
using DotNetNuke.Services.Log.EventLog;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Settings;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Entities.Host;
using DotNetNuke.Framework;

namespace Valvilio.Modules.StoreLocator
{
    public class ManageRetailer : PortalModuleBase
    {
        protected MultiView mvMain;
        protected View viewEditRetailer;
        protected Label lblMessage;
        protected LinkButton btnAdminMenu;
        protected LinkButton btnShowAddScreen;
        protected GridView grdRetailers;

        protected View viewAddRetailer;
        protected Label lblEditorTitle;
        protected Label lblRetailerName;
        protected TextBox txtRetailerName;
        protected RequiredFieldValidator rfvRetailerName;
        protected FileUpload FileUpload1;
        protected Image ImgLogo;
        protected Label lblAddress1;
        protected TextBox txtAddress1;
        protected Label lblAddress2;
        protected TextBox txtAddress2;
        protected Label lblCity;
        protected TextBox txtCity;
        protected Label Country;
        protected DropDownList ddlCountry;
        protected RequiredFieldValidator rfvddlCountry;
        protected Label lblState_Region;
        protected DropDownList ddlState;
        protected TextBox txtState;
        protected Label lblPostalCode;
        protected TextBox txtZip;
        protected Label lblEmail;
        protected TextBox txtEmail;
        protected RegularExpressionValidator revEmail;
        protected Label lblPhone;
        protected TextBox txtPhone;
        protected RegularExpressionValidator revtxtPhone;
        protected Label lblFax;
        protected TextBox txtFax;
        protected Label lblStoreType;
        protected DropDownList ddlStoreType;
        protected Label lblIDNumber;
        protected TextBox txtIDNumber;
        protected Label lblWebsiteUrl;
        protected TextBox txtWebsiteUrl;
        protected Label lblFname;
        protected TextBox txtFirstName;
        protected Label lblLname;
        protected TextBox txtLastName;
        protected Label lblNotes;
        protected TextBox txtNotes;
        protected CheckBoxList cblProducts;
        protected LinkButton btnAddRetailer;
        protected LinkButton btnCancel;
        protected HiddenField hdRetailerID;
        EventLogController objEventLog = new EventLogController();
        ProductsController pc = new ProductsController();
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                mvMain.SetActiveView(viewEditRetailer);
                bindgrdRetailers();
                // Countries must be bound before BindState, because BindState reads ddlCountry's
                // selection to choose between the state dropdown and the state text box.
                BindCountry();
                BindState();
            }
        }
        /// <summary>
        /// Saves the editor form. Whether to insert or update depends on RetailerId, which is read
        /// from ViewState and therefore survives the postback from the editor view.
        /// </summary>
        protected void btnAddRetailer_Click(object sender, EventArgs e)
        {
            ValvilioRetailer srInfo = new ValvilioRetailer();
            srInfo.StoreName = txtRetailerName.Text;

            srInfo.FirstName = txtFirstName.Text;
            srInfo.LastName = txtLastName.Text;

            srInfo.Address1 = txtAddress1.Text;
            srInfo.Address2 = txtAddress2.Text;
            srInfo.City = txtCity.Text;
            // The state comes from the dropdown only for "US", because BindState shows the
            // dropdown for that country and the free-text box for every other one. The "0"
            // placeholder is stored as no state.
            if (ddlCountry.SelectedValue == "US")
            {
                srInfo.State = ddlState.SelectedValue == "0" ? string.Empty : ddlState.SelectedItem.Value;
            }
            else
            {
                srInfo.State = txtState.Text;
            }
            srInfo.Country = ddlCountry.SelectedItem.Value; 
            srInfo.Zip = txtZip.Text;
            srInfo.Email = txtEmail.Text;
            srInfo.Phone = txtPhone.Text;
            srInfo.Fax = txtFax.Text;
            srInfo.IDNumber = txtIDNumber.Text;
            srInfo.WebsiteUrl = txtWebsiteUrl.Text;
            srInfo.Notes = txtNotes.Text;
            srInfo.Type = ddlStoreType.SelectedValue;

            srInfo.PortalID = PortalId;
            // The photo URL is set only when a file is posted and its extension passes the
            // whitelist; otherwise Photo stays at its default on this freshly created object.
            if (FileUpload1.HasFile && IsAllowedUploadExtension())
            {
                // Path.GetFileName drops any folder part sent with the upload, so
                // "C:\pics\logo.png" becomes "logo.png". The URL then names the same file that
                // FUpload writes under the portal's GalroVik/Images folder.
                String uploadpath = this.PortalSettings.HomeDirectory + "GalroVik/Images/" + Path.GetFileName(FileUpload1.FileName);
                srInfo.Photo = string.Format("http://{0}:{1}{2}", Request["SERVER_NAME"], Request["SERVER_PORT"], uploadpath);
            }
            // FUpload repeats the extension check itself, so a file that is rejected is neither
            // written to disk nor linked as the photo.
            FUpload();
            srInfo.ID = Convert.ToInt32(ViewState["RetailerID"]);
            // Geocoding runs before the save, so anything it sets on the retailer is part of what
            // gets stored. The key is cast straight from the module settings, so a missing setting
            // passes null. The geocoder is disposed right after this single call.
            using (var geo = new ValvilioGeocoder(false))
            {
                geo.Geocode(srInfo, (string)ModuleContext.Settings["ApiKey"]);
            }
            // A positive RetailerId was set by lkEditRetailer, so this updates. A value of 0 comes
            // from a fresh add screen or a previous save, so this inserts, and the ID that
            // AddRetailer returns is kept for the product links below.
            if (RetailerId > 0)
            {
                srInfo.ID = RetailerId;
                StoreLocatorController.UpdateRetailer(srInfo);
            }
            else
            {
                RetailerId = StoreLocatorController.AddRetailer(srInfo);

            }
            // Product links are replaced as a whole: every existing link is deleted, then one link
            // is added per checked item, so unchecking a product removes it. For a new retailer
            // the delete runs against the ID that was just created.
            StoreLocatorController.DeleteRetailerProducts(RetailerId);
            foreach (ListItem item in cblProducts.Items)
            {
                if (item.Selected)
                {
                    StoreLocatorController.AddRetailerProducts(RetailerId, Convert.ToInt32(item.Value));
                }
            }
            // Reset so that the next save from the add screen inserts a new retailer instead of
            // overwriting this one.
            RetailerId = 0;
            bindgrdRetailers();
            clearTextBoxes();
            lblMessage.Visible = true;
            lblEditorTitle.Text = "Add Retailer";
            mvMain.SetActiveView(viewEditRetailer);
        }
        /// <summary>
        /// Rebinds the grid and the product checklist together. DataBind rebuilds the checklist
        /// items, which drops any checked state, so BindRetailerEdit marks the selected products
        /// only after this has run.
        /// </summary>
        public void bindgrdRetailers()
        {
            grdRetailers.DataSource = StoreLocatorController.ListRetailers(PortalId);
            grdRetailers.DataBind();
            cblProducts.DataSource = pc.ListProducts(PortalId, TabModuleId);
            cblProducts.DataBind();
        }
        protected void lkEditRetailer(object sender, EventArgs e)
        {
            // The clicked LinkButton's naming container is its GridViewRow, which supplies the row
            // index used to look up the key in DataKeys.
            GridViewRow row = (GridViewRow)((LinkButton)sender).NamingContainer;
            if (grdRetailers.DataKeys[row.RowIndex].Value != null)
            {
                int retailerId = 0;
                // If the key does not parse as an integer, retailerId stays 0, and a save from the
                // editor then inserts instead of updating.
                int.TryParse(grdRetailers.DataKeys[row.RowIndex].Value.ToString(), out retailerId);
                RetailerId = retailerId;
                BindRetailerEdit(retailerId);
                lblMessage.Visible = false;
                mvMain.SetActiveView(viewAddRetailer);
            }
        }
        /// <summary>
        /// Fills the form from the stored retailer. The country is selected before BindState runs,
        /// so the visible state control matches that country. Both the state dropdown and the text
        /// box are filled, since only one of them is shown.
        /// </summary>
        private void BindRetailerEdit(int RetailerID)
        {
            RetailerInfo _RetailerInfo = StoreLocatorController.GetRetailerByID(RetailerID);
            txtRetailerName.Text = _RetailerInfo.StoreName;
            txtFirstName.Text = _RetailerInfo.FirstName;
            txtLastName.Text = _RetailerInfo.LastName;
            txtAddress1.Text = _RetailerInfo.Address1;
            txtAddress2.Text = _RetailerInfo.Address2;
            txtCity.Text = _RetailerInfo.City;
            ddlCountry.ClearSelection();
            // FindByValue returns null for a value that is not in the list, so an unknown country
            // leaves no country selected instead of throwing.
            if (ddlCountry.Items.FindByValue(_RetailerInfo.Country.ToString()) != null)
            {
                ddlCountry.Items.FindByValue(_RetailerInfo.Country.ToString()).Selected = true;
            }
            BindState();
            ddlState.ClearSelection();
            if (ddlState.Items.FindByValue(_RetailerInfo.State.ToString())!=null)
            {
                ddlState.Items.FindByValue(_RetailerInfo.State.ToString()).Selected=true;
            }
            txtState.Text = _RetailerInfo.State;
            txtZip.Text = _RetailerInfo.Zip;
            txtIDNumber.Text = _RetailerInfo.IDNumber;
            txtEmail.Text = _RetailerInfo.Email;
            txtPhone.Text = _RetailerInfo.Phone;
            txtFax.Text = _RetailerInfo.Fax;
            txtWebsiteUrl.Text = _RetailerInfo.WebsiteUrl;
            ddlStoreType.ClearSelection();
            if (ddlStoreType.Items.FindByValue(_RetailerInfo.Type) != null)
            {
                ddlStoreType.Items.FindByValue(_RetailerInfo.Type).Selected = true;
            }
            txtNotes.Text = _RetailerInfo.Notes;
            ImgLogo.ImageUrl = _RetailerInfo.Photo;
            cblProducts.ClearSelection();
            // Product IDs that are not in the current checklist are skipped, and only the products
            // linked to this retailer end up checked.
            foreach (SLProductsInfo productsInfo in StoreLocatorController.ListProducts(_RetailerInfo.ID, PortalId))
            {
                if (cblProducts.Items.FindByValue(productsInfo.ProductID.ToString())!=null)
                {
                    cblProducts.Items.FindByValue(productsInfo.ProductID.ToString()).Selected = true;
                }
            }
            lblEditorTitle.Text = "Edit Retailer";
        }
        protected void grdRetailers_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // e.RowIndex counts rows on the current page, and DataKeys is indexed the same way, so
            // the key belongs to the clicked row.
            StoreLocatorController.DeleteRetailer(Convert.ToInt32(grdRetailers.DataKeys[e.RowIndex].Value));
            bindgrdRetailers();
        }
        protected void grdRetailers_PageIndexChanging(Object sender, GridViewPageEventArgs e)
        {
            // The grid does not keep its data source across postbacks, so the source is assigned
            // again, the new page index is set, and the grid is bound once more to show that page.
            bindgrdRetailers();
            grdRetailers.PageIndex = e.NewPageIndex;
            grdRetailers.DataBind();
        }

        /// <summary>
        /// Fills the countries from the DotNetNuke "Country" list and preselects "US" when that
        /// value is present. If the list comes back null, the dropdown keeps whatever items its
        /// markup declares.
        /// </summary>
        private void BindCountry()
        {
            ddlCountry.ClearSelection();
            ListController listController = new ListController();
            var listEntries = listController.GetListEntryInfoItems("Country");
            if (listEntries != null)
            {
                ddlCountry.DataSource = listEntries;
                ddlCountry.DataTextField = "Text";
                ddlCountry.DataValueField = "Value";
                ddlCountry.DataBind();
            }
            var usaListEntry = "US";

            if (ddlCountry.Items.FindByValue(usaListEntry)!=null)
            {
                ddlCountry.Items.FindByValue(usaListEntry).Selected = true;
            }
        }
        /// <summary>
        /// Chooses the state input from the selected country; no selection, or the "0" placeholder,
        /// counts as "US". For "US" the dropdown is filled from the Region entries under Country.US
        /// and the text box is hidden. For any other country, say "CA", the dropdown is hidden and
        /// the text box is shown.
        /// </summary>
        private void BindState()
        {
            string country = "US";
            if (ddlCountry.SelectedItem != null)
            {
                if (ddlCountry.SelectedItem.Value != "0")
                {
                    country = ddlCountry.SelectedItem.Value;
                }
            }
            if (country == "US") // United States regions
            {
                var listController = new ListController();
                var listEntries = listController.GetListEntryInfoItems("Region", "Country.US", 0);
                ddlState.DataSource = listEntries;
                ddlState.DataTextField = "Text";
                ddlState.DataValueField = "Value";
                ddlState.DataBind();
                // The placeholder is inserted after DataBind, which replaces all items, so it
                // comes back on every rebind; btnAddRetailer_Click stores "0" as an empty state.
                ddlState.Items.Insert(0, new ListItem("Select State", "0"));

                ddlState.Visible = true;
                txtState.Visible = false;
                ddlState.Focus();
            }
            else
            {
                ddlState.Visible = false;
                txtState.Visible = true;
            }
        }
        private void BindState(string country)
        {
            if (country == "United States")
            {
                country = "US";
            }
                var listController = new ListController();
                var listEntries = listController.GetListEntryInfoItems("Region", "Country.US", 0);
                if (listEntries != null)
                {
                    ddlState.DataSource = listEntries;
                    ddlState.DataTextField = "Text";
                    ddlState.DataValueField = "Value";
                    ddlState.DataBind();
                    ddlState.Items.Insert(0, new ListItem("Select State", "0"));
                    ddlState.Visible = true;
                    txtState.Visible = false;
                    ddlState.Focus();
                }
                else
                {
                    ddlState.Visible = false;
                    txtState.Visible = true;
                    txtState.Focus();
                }
        }

        /// <summary>
        /// Rebuilding the region list on each country change drops any state chosen before the
        /// change.
        /// </summary>
        protected void ddlCountry_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindState();
            txtState.Focus();
        }

        protected void btnShowAddScreen_Click(object sender, EventArgs e)
        {
            mvMain.SetActiveView(viewAddRetailer);
            lblEditorTitle.Text = "Add Retailer";
            lblMessage.Visible = false;
            clearTextBoxes();
            // Set to zero so that the following save inserts a new retailer instead of updating
            // the one edited last.
            RetailerId = 0;
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // RetailerId and the form fields are left as they are; btnShowAddScreen_Click and
            // lkEditRetailer each set them again before the editor is shown.
            mvMain.SetActiveView(viewEditRetailer);
            lblMessage.Visible = false;
        }
        protected void btnBack_Click(object sender, EventArgs e)
        {
            Response.Redirect(Globals.NavigateURL(PortalSettings.ActiveTab.TabID));
        }

        /// <summary>
        /// Saves the posted file under the portal home directory's GalroVik/Images folder, creating
        /// the folder when it is missing. The file keeps its uploaded name, so a later upload with
        /// the same name replaces it on disk.
        /// </summary>
        private void FUpload()
        {
            if (FileUpload1.FileName != null && FileUpload1.FileName != "" && IsAllowedUploadExtension())
            {

                if (!Directory.Exists(Server.MapPath(this.PortalSettings.HomeDirectory + "GalroVik//Images//")))
                {
                    Directory.CreateDirectory(Server.MapPath(this.PortalSettings.HomeDirectory + "GalroVik//Images//"));
                }

                string folderPath = this.PortalSettings.HomeDirectory + "GalroVik//Images//";
                string filePath = folderPath + Path.GetFileName(FileUpload1.FileName);

                if (!Directory.Exists(Server.MapPath(folderPath)))
                {
                    Directory.CreateDirectory(Server.MapPath(folderPath));
                }

                string diskPath = Server.MapPath(filePath);

                FileUpload1.PostedFile.SaveAs(diskPath);
            }
        }
        /// <summary>
        /// A missing or empty extension is rejected before the host whitelist is asked. For
        /// example, "logo.png" passes only if ".png" is on the whitelist, while "README" always
        /// fails.
        /// </summary>
        private bool IsAllowedUploadExtension()
        {
            string extension = Path.GetExtension(FileUpload1.FileName);
            return !string.IsNullOrEmpty(extension)
                && DotNetNuke.Entities.Host.Host.AllowedExtensionWhitelist.IsAllowedExtension(extension);
        }
        /// <summary>
        /// Backed by ViewState, so the ID survives postbacks of this page; a missing value, or one
        /// that does not parse, reads as 0, which means insert.
        /// </summary>
        private int RetailerId
        {
            get
            {
                int retailerid = 0;
                if (ViewState["RetailerID"] != null)
                {
                    int.TryParse(ViewState["RetailerID"].ToString(), out retailerid);
                }

                return retailerid;
            }
            set { ViewState.Add("RetailerID", value); }
        }
        /// <summary>
        /// Resets the form for a new entry. The country returns to "US" and BindState runs again,
        /// so the state dropdown is the visible input. Setting SelectedValue throws if "US" is not
        /// among the bound countries.
        /// </summary>
        public void clearTextBoxes()
        {
            txtRetailerName.Text = string.Empty;
            txtFirstName.Text = string.Empty;
            txtLastName.Text = string.Empty;
            txtAddress1.Text = string.Empty;
            txtAddress2.Text = string.Empty;
            txtCity.Text = string.Empty;
            ddlState.ClearSelection();
            ddlCountry.ClearSelection();
            ddlCountry.SelectedValue = "US";
            BindState();
            txtState.Text = string.Empty;
            ddlStoreType.ClearSelection();
            txtZip.Text = string.Empty;
            txtIDNumber.Text = string.Empty;
            txtWebsiteUrl.Text = string.Empty;
            txtEmail.Text = string.Empty;
            txtPhone.Text = string.Empty;
            txtFax.Text = string.Empty;
            txtNotes.Text = string.Empty;
            cblProducts.ClearSelection();
            ImgLogo.ImageUrl = string.Empty;
        }



    }
}
