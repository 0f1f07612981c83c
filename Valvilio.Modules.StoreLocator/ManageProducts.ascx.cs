/*
 * Admin control for adding, editing and deleting the products of this module instance. The
 * multiview starts on viewEditProduct with the product grid bound, and the edit link and add
 * button switch to viewAddProduct, the entry form. Editing loads a product into the form and keeps
 * its id in view state. The save button reads its own caption to choose between update and add,
 * and every save or delete rebinds the grid through ProductsController.
 */
using System;
using System.Security.Policy;
using System.Web.UI.WebControls;
using DotNetNuke.Common;
using DotNetNuke.Services.Log.EventLog;

namespace Valvilio.Modules.StoreLocator
{
    public partial class ManageProducts : DotNetNuke.Entities.Modules.PortalModuleBase
    {
        #region Member variables
        EventLogController objEventLog = new EventLogController();
        DotNetNuke.Security.Roles.RoleController objRoleController = new DotNetNuke.Security.Roles.RoleController();

        ProductsController pc = new ProductsController();

        /// <summary>
        /// The product being edited, kept in view state so it survives the postback between the
        /// edit click and the save; it reads 0 when unset or not a number, which means no product.
        /// </summary>
        private int ProductId
        {
            get
            {
                int iRet = 0;

                if (ViewState["ProductID"] != null)
                {
                    int.TryParse(ViewState["ProductID"].ToString(), out iRet);
                }
                return iRet;
            }
            set
            {
                ViewState.Add("ProductID", value);
            }
        }
        #endregion

        #region Event Handlers
       
        protected void Page_Load(object sender, System.EventArgs e)
        {          

            // Only on the first request; on postbacks the grid rows and the active view come back
            // from view state, and the row and button handlers rely on them.
            if (!Page.IsPostBack)
            {
                mvMain.SetActiveView(viewEditProduct);
                BindGridProducts();

            }
        }
        #endregion
        
        #region Methods
        public void BindGridProducts()
        {
            // The list is requested for this portal and for this module instance's TabModuleId.
            grdProducts.DataSource = (pc.ListProducts(PortalId, TabModuleId));
            grdProducts.DataBind();
        }

        private void BindProduct(int PID)
        {
            SLProductsInfo objProduct = pc.GetProducts(PID);
            txtSortOrder.Text = objProduct.SortOrder.ToString();
            txtProductName.Text = objProduct.ProductName;
            txtProductSku.Text = objProduct.ProductSKU;
            teDescription.Text = objProduct.Description;
            // Two decimal places in the current culture, e.g. 12.5 shows as 12.50;
            // Convert.ToDecimal reads it back in the same culture on save.
            txtPrice.Text = String.Format("{0:f2}", objProduct.Price);
            txtPriceUnits.Text = objProduct.PriceUnits;
            txtQuantityOnHand.Text = objProduct.QuantityOnHand.ToString();
            // Stored so the later save knows which product to update.
            this.ProductId = PID;
            lblEditorTitle.Text = "Edit Product";
        }
        #endregion


        protected void btnAddProduct_Click(object sender, EventArgs e)
        {
            // The price validators are checked here as well as in the browser, so a blank or
            // non-numeric price shows their marks instead of reaching Convert.ToDecimal.
            if (!Page.IsValid)
            {
                return;
            }
            // A blank or non-numeric sort order or quantity becomes 0 instead of stopping the
            // save.
            int sortOrder = 0;
            int.TryParse(txtSortOrder.Text, out sortOrder);
            int quantityOnHand = 0;
            int.TryParse(txtQuantityOnHand.Text, out quantityOnHand);

            var objinfo = new SLProductsInfo
            {
                SortOrder = sortOrder,
                ProductName = txtProductName.Text,
                ProductSKU = txtProductSku.Text,
                Description = teDescription.Text,
                Price = Convert.ToDecimal(txtPrice.Text),
                PriceUnits = txtPriceUnits.Text,
                QuantityOnHand = quantityOnHand,
                CreatedDate = DateTime.Now,
                TabModuleId = TabModuleId,
            };

            // The mode comes from comparing the button caption with the text lkEditProduct_Click
            // sets, so both strings must stay identical.
            if (btnAddProduct.Text == "Update Product")
            {
                objinfo.ProductID = this.ProductId;
                pc.UpdateProducts(objinfo);
                // Cleared so a later add cannot carry over this product's id.
                this.ProductId = 0;
                btnAddProduct.Text = "Add Product";
            }
            else
            {
                // Only a new product is given a PortalID; an update leaves it unset.
                objinfo.PortalID = PortalId;
                pc.AddProducts(objinfo);
              
            }

            BindGridProducts();
            clearTextBoxes();
            btnAddProduct.Text = "Add Product";
            lblEditorTitle.Text = "Add Product";
            mvMain.SetActiveView(viewEditProduct);
            lblMessage.Visible = true;     
            lblMessage.Text = "Saved Successfully";
        }

        protected void lkEditProduct_Click(object sender, EventArgs e)
        {
            // The clicked link's naming container is its grid row, and that row's index selects
            // its entry in DataKeys.
            var gvr = (GridViewRow)((LinkButton)sender).NamingContainer;
            if (grdProducts.DataKeys[gvr.RowIndex].Value != null)
            {
                var itemId = 0;
                int.TryParse(this.grdProducts.DataKeys[gvr.RowIndex].Value.ToString(), out itemId);
                BindProduct(itemId);
                btnAddProduct.Text = "Update Product";
                lblEditorTitle.Text = "Edit Product";
                lblMessage.Visible = false;
                mvMain.SetActiveView(viewAddProduct);
            }
        }

        protected void grdProducts_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // Deletion takes the id from the row's lblProductID label rather than from DataKeys,
            // so that label must hold the numeric ProductID.
            int productId = Convert.ToInt32(((Label)grdProducts.Rows[e.RowIndex].FindControl("lblProductID")).Text);
            pc.DeleteProducts(productId);
            grdProducts.EditIndex = -1;
            BindGridProducts();

        }
        protected void btnShowAddScreen_Click(object sender, EventArgs e)
        {
            clearTextBoxes();
            btnAddProduct.Text = "Add Product";
            lblEditorTitle.Text = "Add Product";
            mvMain.SetActiveView(viewAddProduct);
            lblMessage.Visible = false;
        }
        

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            mvMain.SetActiveView(viewEditProduct);
            lblMessage.Visible = false;
        }

        protected void btnBack_Click(object sender, EventArgs e)
        {
            // Leaves the editor by redirecting to the current page's standard URL.
            Response.Redirect(Globals.NavigateURL(PortalSettings.ActiveTab.TabID));
        }

        public void clearTextBoxes()
        {
            txtSortOrder.Text = string.Empty;
            txtProductName.Text = string.Empty;
            txtProductSku.Text = string.Empty;
            txtPrice.Text = string.Empty;
            txtPriceUnits.Text = string.Empty;
            txtQuantityOnHand.Text = string.Empty;
            this.teDescription.RichText.Text = "";
            
        }

}
}
