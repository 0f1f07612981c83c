using System.Data;
using System.Xml.Serialization;
using DotNetNuke.Common.Utilities;

namespace Valvilio.Modules.StoreLocator
{
    /// <summary>
    /// Instance wrapper over the provider's product calls; it keeps no state, so any instance
    /// behaves the same.
    /// </summary>
    public class ProductsController
    {
        /// <summary>
        /// Gets the products.
        /// </summary>
        /// <param name="productID">The product ID.</param>
        /// <returns>list of products</returns>
        public SLProductsInfo GetProducts(int productID)
        {
            // FillObject maps the first row of the reader; without a row the result is null.
            return (SLProductsInfo)CBO.FillObject(DataProvider.Instance().GetProducts(productID),typeof(SLProductsInfo));
        }

        /// <summary>
        /// Lists the products.
        /// </summary>
        /// <param name="PortalId">The portal id.</param>
        /// <param name="TabModuleId">The tab module id.</param>
        public DataSet ListProducts(int PortalId, int TabModuleId)
        {
            return DataProvider.Instance().ListProducts(PortalId, TabModuleId);
        }

        /// <summary>
        /// Lists the products dropdown.
        /// </summary>
        /// <param name="PortalId">The portal id.</param>
        /// <param name="TabModuleId">The tab module id.</param>
        public DataSet ListProductsDropdown(int PortalId, int TabModuleId)
        {
            return DataProvider.Instance().ListProductsDropdown(PortalId, TabModuleId);
        }

        /// <summary>
        /// Lists the products by portal.
        /// </summary>
        /// <param name="PortalId">The portal id.</param>
        public DataSet ListProductsByPortal(int PortalId)
        {
            return DataProvider.Instance().ListProductsByPortal(PortalId);
        }

        /// <summary>
        /// Lists the products by category ID.
        /// </summary>
        /// <param name="CategoryID">The category ID.</param>
        public DataSet ListProductsByCategoryID(int CategoryID)
        {
            return DataProvider.Instance().ListProductsByCategoryID(CategoryID);
        }

        /// <summary>
        /// Adds the products.
        /// </summary>
        /// <param name="objProducts">The object products.</param>
        /// <returns>product id</returns>
        public int AddProducts(SLProductsInfo objProducts)
        {
            // The returned value is the new product ID produced by the provider.
            return DataProvider.Instance().AddProducts(objProducts);
        }

        /// <summary>
        /// Updates the products.
        /// </summary>
        /// <param name="objProducts">The object products.</param>
        public void UpdateProducts(SLProductsInfo objProducts)
        {
            DataProvider.Instance().UpdateProducts(objProducts);
        }

        /// <summary>
        /// Deletes the products.
        /// </summary>
        /// <param name="productID">The product ID.</param>
        public void DeleteProducts(int productID)
        {
            // Only the product row is passed to the provider; what happens to retailer links
            // depends on the provider.
            DataProvider.Instance().DeleteProducts(productID);
        }


    }
}
