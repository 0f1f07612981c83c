/*
 * Lets an administrator manage the license keys stored for the current portal. On the first
 * request Page_Load shows the list view and binds the grid from
 * StoreLocatorController.ListLicense. btnShowAddScreen switches the MultiView to the add form with
 * the host name prefilled, btnAddLicense saves a LicenseInfo and returns to the list, and row
 * deletion removes a key by its ID. Every change to the data is followed by BindGridLicense so the
 * grid shows the stored rows.
 */
using System;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Services.Localization;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Log;
using DotNetNuke.Services.Log.EventLog;
using DotNetNuke.Entities.Modules;
using System.Web.UI.WebControls;

namespace Valvilio.Modules.StoreLocator
{
    public partial class AddLicense : PortalModuleBase
    {
        private EventLogController objEventLog = new EventLogController();

        #region Event Handlers

         protected void Page_Load(Object sender, EventArgs e)
        {
            try
            {
                // Setup runs only on the first request; on postbacks the MultiView and grid keep
                // their state from view state.
                if (!Page.IsPostBack)
                {
                    lblMessage.CssClass = "dnnFormMessage dnnFormSuccess";
                    mvMain.SetActiveView(viewEditLicense);

                    //Bind Grid
                    BindGridLicense();    
                }
            }
            catch (Exception exc)
            {
                // Any failure while binding is shown in the label in error style instead of being
                // rethrown.
                lblMessage.Text = string.Format("{0}: {1}", exc.Source, exc.Message);
                lblMessage.CssClass = "dnnFormMessage dnnFormError";
            }
        }

        protected void btnAddLicense_Click(object sender, EventArgs e)
        {
            LicenseInfo objLicense = new LicenseInfo();

            objLicense.Hostname = txtHostName.Text;
            objLicense.LicenseKey = txtLicenseKey.Text;
            // CreateDate is the web server's local time, not UTC.
            objLicense.CreateDate = DateTime.Now;
            // PortalID scopes the key to this portal, matching the filter BindGridLicense uses
            // when it lists keys.
            objLicense.PortalID = PortalId;
                        
            StoreLocatorController.AddLicense(objLicense);

            // The grid is rebound after the insert so the new key appears in the same response.
            BindGridLicense();
            clearTextBoxes();
            btnAddLicense.Text = "Add License Key";
            lblMessage.Visible = true;
            mvMain.SetActiveView(viewEditLicense);
        }

        /// <summary>
        /// Reads the keys for the current portal through the controller and binds them to the grid.
        /// </summary>
        public void BindGridLicense()
        {
            grdLicense.DataSource = StoreLocatorController.ListLicense(PortalId);
            grdLicense.DataBind();
        }

        protected void grdLicense_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The key's database ID comes from the lblLicenseKeyID label in the row template; a
            // missing label or non-numeric text throws here.
            int LicenseKeyID = Convert.ToInt32(((Label)grdLicense.Rows[e.RowIndex].FindControl("lblLicenseKeyID")).Text);
            
            StoreLocatorController.DeleteLicense(LicenseKeyID);

            // Setting EditIndex to -1 takes the grid out of edit mode before it is rebound.
            grdLicense.EditIndex = -1;

            lblMessage.Visible = false;
            BindGridLicense();
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            mvMain.SetActiveView(viewEditLicense);
            lblMessage.Visible = false;
        }

        protected void btnShowAddScreen_Click(object sender, EventArgs e)
        {
            clearTextBoxes();
            mvMain.SetActiveView(viewAddLicense);
            lblMessage.Visible = false;
        }

        protected void btnBack_Click(object sender, EventArgs e)
        {
            // Redirects to the plain URL of the current page, leaving this control.
            Response.Redirect(DotNetNuke.Common.Globals.NavigateURL(PortalSettings.ActiveTab.TabID));
        }

        #endregion

        public void clearTextBoxes()
        {
            // Prefilled with the host of the current request, so a key for the site being browsed
            // needs only the key typed in.
            txtHostName.Text = Request.Url.Host;
            txtLicenseKey.Text = string.Empty;
        }

        /// <summary>
        /// Turns a bound date value into short-date text, or an empty result for a null or default
        /// date. str must not be null, because ToString is called on it.
        /// </summary>
        public string loadDate(Object str)
        {
            DateTime t = Null.NullDate;
            DateTime.TryParse(str.ToString(), out t);

            // Besides Null.NullDate, the exact text of the SQL Server datetime minimum also counts
            // as no date.
            if (t == Null.NullDate || str.ToString() == Null.NullString || str.ToString() == "1/1/1753 12:00:00 AM")
            {
                return Null.NullString;
            }
            else
            {
                return t.ToShortDateString();
            }
        }

        protected string DefaultVal(string val)
        {
            // An empty or null value shows as "All Roles".
            if (val == null || val == "")
            {
                return "All Roles";
            }
            else
            {
                return val;
            }
        }
    }
}
