/*
 * A plain holder for one retailer row: each public property reads and writes its own private field
 * with no checks, so the row can be filled one column at a time and read back unchanged.
 */
using System;

namespace Valvilio.Modules.StoreLocator
{
    /// <summary>
    /// One retailer row, filled by CBO by matching column names to these property names.
    /// </summary>
    public class RetailerInfo
    {
        /// <summary>
        /// The backing fields are private by default, and each is used only by the property of the
        /// same name without the underscore.
        /// </summary>
        int _ID;
        string _StoreName;
        string _Photo;
        string _FirstName;
        string _LastName;
        string _Address1;
        string _Address2;
        string _City;
        string _Country;
        string _State;
        string _Zip;
        string _Phone;
        string _Fax;
        string _Email;
        string _IDNumber;
        string _WebsiteUrl;
        string _Notes;
        string _Type;
        /// <summary>
        /// With the CBO shown, a decimal or text column is changed to double in the invariant
        /// culture (a column holding "51.5" gives 51.5), and a NULL column gives double.MinValue
        /// rather than 0.
        /// </summary>
        double _Latitude;
        double _Longitude;
        int _PortalID;

        /// <summary>
        /// With the CBO shown, a NULL ID column gives -1, the Null value for int. Names match
        /// without regard to case, so a column named id still lands here.
        /// </summary>
        public int ID {
            get { return _ID; }
            set { _ID = value; }
        }
        /// <summary>
        /// With the CBO shown, a string property gets "" from a NULL column, so an empty StoreName
        /// cannot be told from a NULL one.
        /// </summary>
        public string StoreName {
            get { return _StoreName; }
            set { _StoreName = value; }
        }
        public string Photo {
            get { return _Photo; }
            set { _Photo = value; }
        }
        public string FirstName {
            get { return _FirstName; }
            set { _FirstName = value; }
        }
        public string LastName {
            get { return _LastName; }
            set { _LastName = value; }
        }
        public string Address1 {
            get { return _Address1; }
            set { _Address1 = value; }
        }
        public string Address2 {
            get { return _Address2; }
            set { _Address2 = value; }
        }
        public string City {
            get { return _City; }
            set { _City = value; }
        }
        public string Country {
            get { return _Country; }
            set { _Country = value; }
        }
        public string State {
            get { return _State; }
            set { _State = value; }
        }
        public string Zip {
            get { return _Zip; }
            set { _Zip = value; }
        }
        public string Phone {
            get { return _Phone; }
            set { _Phone = value; }
        }
        public string Fax {
            get { return _Fax; }
            set { _Fax = value; }
        }
        public string Email {
            get { return _Email; }
            set { _Email = value; }
        }
        public string IDNumber {
            get { return _IDNumber; }
            set { _IDNumber = value; }
        }
        public string WebsiteUrl {
            get { return _WebsiteUrl; }
            set { _WebsiteUrl = value; }
        }
        public string Notes {
            get { return _Notes; }
            set { _Notes = value; }
        }
        public string Type {
            get { return _Type; }
            set { _Type = value; }
        }
        public double Latitude {
            get { return _Latitude; }
            set { _Latitude = value; }
        }
        public double Longitude {
            get { return _Longitude; }
            set { _Longitude = value; }
        }
        /// <summary>
        /// Like ID, a NULL PortalID column gives -1.
        /// </summary>
        public int PortalID {
            get { return _PortalID; }
            set { _PortalID = value; }
        }
    }
}
