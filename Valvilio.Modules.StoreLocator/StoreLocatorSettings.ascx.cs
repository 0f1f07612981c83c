/*
 * Edits the store locator's per-tab-module settings. LoadSettings fills the form from
 * TabModuleSettings on the first request only, falling back to the public default constants, which
 * the StoreLocator display properties also use. UpdateSettings writes each field back through
 * ModuleController, then makes sure the portal's pin folder and its two default pin images exist.
 * Coordinates are stored in the invariant culture but shown and typed in the current one, and the
 * geolocation flag is stored as the inverse of its checkbox. Any exception in either method is
 * passed to ProcessModuleLoadException.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Exceptions;
using System.IO;
using System.Globalization;

using DotNetNuke.Common;

namespace Valvilio.Modules.StoreLocator
{
    public class StoreLocatorSettings : ModuleSettingsBase
    {
        /// <summary>
        /// Public, so the StoreLocator control falls back to the same values for a setting that was
        /// never saved.
        /// </summary>
        public const string Defaultkey = "";
        public const int DefaultZoom = 8;
        public const double DefaultLatitude = 0.0;
        public const double DefaultLongitude = 0.0;

        protected HtmlGenericControl dvStoreLocatorSettings;
        protected UserControl lblApiKey;
        protected TextBox txtApiKey;
        protected UserControl lblLatitude;
        protected TextBox txtLatitude;
        protected UserControl lblLongitude;
        protected TextBox txtLongitude;
        protected UserControl lblZoom;
        protected DropDownList ddlZoom;
        protected UserControl lblGeolocation;
        protected CheckBox chkGeolocation;

        /// <summary>
        /// Relative to the portal's HomeDirectory, which is prepended before Server.MapPath.
        /// </summary>
        String portalPinPath = "GalroVik/";

        /// <summary>
        /// App-relative folder inside the module's install directory that holds the default pin
        /// images to copy from.
        /// </summary>
        String masterPinPath = "~/DesktopModules/GalroVik/Images/";

        public override void LoadSettings()
        {
            try
            {
                if (!IsPostBack)
                {
                    txtApiKey.Text = Convert.ToString(TabModuleSettings["ApiKey"] ?? Defaultkey);

                    // Coordinates are stored in the invariant culture and shown in the editor's.
                    double latitude, longitude;
                    txtLatitude.Text = double.TryParse(Convert.ToString(TabModuleSettings["Latitude"]), NumberStyles.Float, CultureInfo.InvariantCulture, out latitude) ? latitude.ToString() : Convert.ToString(TabModuleSettings["Latitude"] ?? DefaultLatitude);

                    txtLongitude.Text = double.TryParse(Convert.ToString(TabModuleSettings["Longitude"]), NumberStyles.Float, CultureInfo.InvariantCulture, out longitude) ? longitude.ToString() : Convert.ToString(TabModuleSettings["Longitude"] ?? DefaultLongitude);

                    // A stored zoom that matches no item in ddlZoom makes this setter throw, and
                    // the catch below reports it.
                    ddlZoom.SelectedValue = Convert.ToString(TabModuleSettings["Zoom"] ?? DefaultZoom);

                    // Stored inverted: "False" or a missing value shows as checked. UpdateSettings
                    // writes the negation back, so the two stay consistent.
                    chkGeolocation.Checked = Convert.ToBoolean(TabModuleSettings["Geolocation"]) == false;
                }

            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        public override void UpdateSettings()
        {
            try
            {
                var modules = new ModuleController();
                modules.UpdateTabModuleSetting(TabModuleId, "ApiKey", txtApiKey.Text);
                double latitude, longitude;
                // Parses in the current culture and stores in the invariant one. For example,
                // "51,5" typed under a comma-decimal culture is saved as "51.5". Text that does
                // not parse is saved as typed; StoreLocator then reads it as 0.
                modules.UpdateTabModuleSetting(TabModuleId, "Latitude", double.TryParse(txtLatitude.Text, out latitude) ? latitude.ToString(CultureInfo.InvariantCulture) : txtLatitude.Text);
                modules.UpdateTabModuleSetting(TabModuleId, "Longitude", double.TryParse(txtLongitude.Text, out longitude) ? longitude.ToString(CultureInfo.InvariantCulture) : txtLongitude.Text);
                modules.UpdateTabModuleSetting(TabModuleId, "Zoom", ddlZoom.SelectedValue);
                // Written as the negation of the checkbox to match the inverted read in
                // LoadSettings.
                modules.UpdateTabModuleSetting(TabModuleId, "Geolocation", (!chkGeolocation.Checked).ToString());

                // File.Copy does not create missing folders, so the folder has to exist before the
                // pin images are copied.
                if (!Directory.Exists(Server.MapPath(this.PortalSettings.HomeDirectory + portalPinPath)))
                {
                    Directory.CreateDirectory(Server.MapPath(this.PortalSettings.HomeDirectory + portalPinPath));
                }

                // The default pin images are copied from the module folder into the portal only
                // when they are missing, so pins already there are kept.
                if (!File.Exists(Server.MapPath(this.PortalSettings.HomeDirectory + portalPinPath + "Elite.png")))
                {
                    String masterPinFile = Server.MapPath(masterPinPath + "Elite.png");
                    String portalPinFile = Server.MapPath(this.PortalSettings.HomeDirectory + portalPinPath + "Elite.png");
                    File.Copy(masterPinFile, portalPinFile);
                }

                if (!File.Exists(Server.MapPath(this.PortalSettings.HomeDirectory + portalPinPath + "Premier.png")))
                {
                    String masterPinFile = Server.MapPath(masterPinPath + "Premier.png");
                    String portalPinFile = Server.MapPath(this.PortalSettings.HomeDirectory + portalPinPath + "Premier.png");
                    File.Copy(masterPinFile, portalPinFile);
                }
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
    }
}
