/*
 * Front-end map module. It reads map settings from the module Settings and falls back to
 * StoreLocatorSettings defaults for anything missing. It adds three entries to the edit menu and
 * adds NeedsHost to the base module flags. On every load it data-binds the page, passes the
 * current host's license data to UseLicense, and blanks any form-bottom literal that mentions
 * maps.google.com.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DotNetNuke.Services.Localization;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Security;
using DotNetNuke.Entities.Users;
using Valvilio.Modules.Common;

namespace Valvilio.Modules.StoreLocator
{
    public class StoreLocator : ValvilioModuleBase, IActionable
    {
        #region Settings
        protected string ApiKey
        {
            get
            {
                // A key that has been saved is returned as stored, even when it is empty; only a
                // setting that is missing altogether falls back to the default.
                if (Settings["ApiKey"] == null) return StoreLocatorSettings.Defaultkey;
                else
                {
                    return Settings["ApiKey"].ToString();
                }
            }
        }
        protected int Zoom
        {
            get
            {
                // Defaults used when the setting was never saved: zoom 8 and a centre of 0,0 (also
                // for a coordinate left empty or not a number).
                return Convert.ToInt32(Settings["Zoom"] ?? StoreLocatorSettings.DefaultZoom);
            }
        }
        protected double Latitude
        {
            get
            {
                // Parsed with the invariant culture, so "51.5" is read correctly on any server
                // culture. "51,5" fails because Float does not allow group separators, and the
                // default is used instead.
                double latitude;
                return double.TryParse(Convert.ToString(Settings["Latitude"]), NumberStyles.Float, CultureInfo.InvariantCulture, out latitude) ? latitude : StoreLocatorSettings.DefaultLatitude;
            }
        }
        protected double Longitude
        {
            get
            {
                double longitude;
                return double.TryParse(Convert.ToString(Settings["Longitude"]), NumberStyles.Float, CultureInfo.InvariantCulture, out longitude) ? longitude : StoreLocatorSettings.DefaultLongitude;
            }
        }
        protected bool Geolocation
        {
            get
            {
                return Convert.ToBoolean(Settings["Geolocation"]) == false;
            }
        }
        #endregion

        #region ModuleFlags
        protected override ValvilioModuleFlags ModuleFlags
        {
          get { return ValvilioModuleFlags.NeedsHost | base.ModuleFlags; }
        }
        #endregion

        /// <summary>
        /// The retailer and product management screens need Edit access, and the license screen
        /// needs Admin; each action takes its own ID from GetNextActionID.
        /// </summary>
        public ModuleActionCollection ModuleActions
        {
            get
            {
                var actions = new ModuleActionCollection();

                actions.Add(GetNextActionID(), Localization.GetString("ManageRetailers", LocalResourceFile),
                            ModuleActionType.EditContent, string.Empty, string.Empty, EditUrl("ManageRetailer"), false, SecurityAccessLevel.Edit, true, true);
                actions.Add(GetNextActionID(), Localization.GetString("ManageProducts", LocalResourceFile),
                            ModuleActionType.EditContent, string.Empty, string.Empty, EditUrl("ManageProducts"), false, SecurityAccessLevel.Edit, true, true);
                actions.Add(GetNextActionID(), Localization.GetString("AddLicense", LocalResourceFile),
                           ModuleActionType.AddContent, string.Empty, string.Empty, EditUrl("AddLicense"), false, SecurityAccessLevel.Admin, true, true);
                return actions;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Evaluates the data-binding expressions on the whole page, so the markup can read the
            // setting properties above.
            Page.DataBind();

            UseLicense();

            // Searches the page for the form-bottom client-resources container. Any Literal in it
            // whose text contains maps.google.com is emptied, so that markup is not rendered;
            // other controls and other literals are left as they are.
            Control formBottom = Page.FindControl("ClientResourcesFormBottom");
            if (null != formBottom)
            {
                foreach (var control in formBottom.Controls)
                {
                    if (control is Literal)
                    {
                        Literal literal = (Literal)control;
                        if (literal.Text.Contains("maps.google.com"))
                        {
                            literal.Text = string.Empty;
                        }
                    }
                }
            }
        }

        #region UseLicense
        /// <summary>
        /// Gathers the host of the current request, the install date and this portal's license keys
        /// for that host, then passes the keys and the date to the two-argument UseLicense
        /// overload.
        /// </summary>
        private void UseLicense()
        {
            string hostName = Request.Url.Host;
            DateTime date = StoreLocatorController.GetInstallDate();
            IEnumerable<string> licensekeys = StoreLocatorController.ListLicense(hostName, PortalId);
            UseLicense(licensekeys, date);
        }
        #endregion
    }
}
