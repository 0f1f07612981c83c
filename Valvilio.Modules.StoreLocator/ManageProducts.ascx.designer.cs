namespace Valvilio.Modules.StoreLocator
{
    public partial class ManageProducts
    {
        protected global::System.Web.UI.WebControls.MultiView mvMain;
        protected global::System.Web.UI.WebControls.View viewEditProduct;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.LinkButton btnAdminMenu;
        protected global::System.Web.UI.WebControls.LinkButton btnShowAddScreen;
        protected global::System.Web.UI.WebControls.GridView grdProducts;
        protected global::System.Web.UI.WebControls.View viewAddProduct;
        protected global::System.Web.UI.WebControls.Label lblEditorTitle;
        protected global::DotNetNuke.UI.UserControls.LabelControl lblSrtOrder;
        protected global::System.Web.UI.WebControls.TextBox txtSortOrder;
        protected global::DotNetNuke.UI.UserControls.LabelControl lblProdName;
        protected global::System.Web.UI.WebControls.TextBox txtProductName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvtxtProductName;
        protected global::DotNetNuke.UI.UserControls.LabelControl lblProductSku;
        protected global::System.Web.UI.WebControls.TextBox txtProductSku;
        protected global::DotNetNuke.UI.UserControls.LabelControl lblPrice;
        protected global::System.Web.UI.WebControls.TextBox txtPrice;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvtxtPrice;
        protected global::System.Web.UI.WebControls.CompareValidator CVtxtPrice;
        protected global::DotNetNuke.UI.UserControls.LabelControl lblPriceUnit;
        protected global::System.Web.UI.WebControls.TextBox txtPriceUnits;
        protected global::DotNetNuke.UI.UserControls.LabelControl lblQtyonHand;
        protected global::System.Web.UI.WebControls.TextBox txtQuantityOnHand;
        protected global::System.Web.UI.WebControls.CompareValidator cvtxtQuantityOnHand;
        protected global::DotNetNuke.UI.UserControls.LabelControl lblProdDescrip;
        protected global::DotNetNuke.UI.UserControls.TextEditor teDescription;
        protected global::System.Web.UI.WebControls.LinkButton btnAddProduct;
        protected global::System.Web.UI.WebControls.LinkButton btnCancel;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    }
}
