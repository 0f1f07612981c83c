namespace Valvilio.Modules.StoreLocator
{
    public partial class AddLicense
    {
        protected global::System.Web.UI.WebControls.MultiView mvMain;

        protected global::System.Web.UI.WebControls.View viewEditLicense;

        protected global::System.Web.UI.WebControls.Label lblMessage;

        protected global::System.Web.UI.WebControls.LinkButton btnAdminMenu;

        protected global::System.Web.UI.WebControls.LinkButton btnShowAddScreen;

        protected global::System.Web.UI.WebControls.GridView grdLicense;

        protected global::System.Web.UI.WebControls.View viewAddLicense;

        protected global::System.Web.UI.WebControls.TextBox txtHostName;

        protected global::System.Web.UI.WebControls.TextBox txtLicenseKey;

        protected global::System.Web.UI.WebControls.LinkButton btnAddLicense;

        protected global::System.Web.UI.WebControls.LinkButton btnCancel;
    }
}
