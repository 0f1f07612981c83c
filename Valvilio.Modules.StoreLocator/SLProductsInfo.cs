/*
 * Holds one product row. CBO maps reader or data set columns onto these properties by name, so
 * renaming a property stops that column from loading. The same type is used for product listings
 * and for products attached to a retailer.
 */
using System;

namespace Valvilio.Modules.StoreLocator
{
    public class SLProductsInfo
    {
        //local property declarations
        int _sortOrder;
        int _productID;
        int _retailerID;
        string _productName;
        string _productSKU;
        string _description;
        decimal _price;
        string _priceUnits;
        int _quantityOnHand;
        int _tabModuleId;
        int _portalID;
        string _createdByUser;
        DateTime _createdDate;

        /// <summary>
        /// CBO creates instances through reflection, which needs this parameterless constructor.
        /// </summary>
        public SLProductsInfo()
        { }
        public int ProductID
        {
            get { return _productID; }
            set { _productID = value; }
        }
        /// <summary>
        /// Set when the product is read through the retailer-products queries; otherwise it stays
        /// 0.
        /// </summary>
        public int RetailerID
        {
            get { return _retailerID; }
            set { _retailerID = value; }
        }
        public int SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }
        /// <summary>
        /// Price is a decimal, so money values are not rounded as binary floating point; PriceUnits
        /// holds the unit as separate text.
        /// </summary>
        public decimal Price
        {
            get { return _price; }
            set { _price = value; }
        }
        public string PriceUnits
        {
            get { return _priceUnits; }
            set { _priceUnits = value; }
        }

        public string ProductName
        {
            get { return _productName; }
            set { _productName = value; }
        }
        public string ProductSKU
        {
            get { return _productSKU; }
            set { _productSKU = value; }
        }
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public int QuantityOnHand
        {
            get { return _quantityOnHand; }
            set { _quantityOnHand = value; }
        }
        public string CreatedByUser
        {
            get { return _createdByUser; }
            set { this._createdByUser = value; }
        }
        public DateTime CreatedDate
        {
            get { return _createdDate; }
            set { _createdDate = value; }
        }

        /// <summary>
        /// TabModuleId and PortalID are the two scope values that DataProvider.ListProducts filters
        /// on.
        /// </summary>
        public int TabModuleId
        {
            get { return _tabModuleId; }
            set { _tabModuleId = value; }
        }
        public int PortalID
        {
            get { return _portalID; }
            set { _portalID = value; }
        }
    }
}
