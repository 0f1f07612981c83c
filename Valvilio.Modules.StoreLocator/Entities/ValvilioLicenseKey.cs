/*
 * Maps one row of the dbo.Valvilio_LicenseKey table for LINQ to SQL. Each property setter writes
 * its private storage field only when the new value differs from the stored one. It raises
 * PropertyChanging before the write and PropertyChanged, with the property name, after it, so a
 * DataContext that tracks the object can keep the old values and mark the row as changed.
 * LicenseKeyID is the identity key, which the database generates and LINQ to SQL reads back on
 * insert. CreatedDate and CreatedByUserID map to the columns named CreateDate and CreatedByUser.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;
using System.ComponentModel;

namespace Valvilio.Modules.StoreLocator.Entities
{
    [Table(Name = "dbo.Valvilio_LicenseKey")]
    public sealed class ValvilioLicenseKey : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// One instance with an empty property name is shared by every PropertyChanging
        /// notification, so listeners are not told which property is about to change and no new
        /// arguments object is created per set.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        public ValvilioLicenseKey() { }
        private int _LicenseKeyID;
        /// <summary>
        /// IsDbGenerated keeps this value out of the INSERT statement; AutoSync.OnInsert copies the
        /// identity the database assigned back into _LicenseKeyID once SubmitChanges has inserted
        /// the row.
        /// </summary>
        [Column(Storage = "_LicenseKeyID", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int LicenseKeyID
        {
            get
            {
                return this._LicenseKeyID;
            }
            set
            {
                // When the new value equals the stored one, neither event fires, so assigning the
                // same ID again does not mark the entity as modified.
                if (this._LicenseKeyID != value)
                {
                    this.SendPropertyChanging();
                    this._LicenseKeyID = value;
                    this.SendPropertyChanged("LicenseKeyID");
                }
            }
        }
        private string _Hostname;
        /// <summary>
        /// The column is declared non-nullable, but the setter itself accepts null without
        /// complaint, so nothing fails at the moment a null is assigned.
        /// </summary>
        [Column(Storage = "_Hostname", DbType = "VarChar(256)", CanBeNull = false)]
        public string Hostname
        {
            get
            {
                return this._Hostname;
            }
            set
            {
                // String != is an ordinal, case-sensitive comparison, so a change in letter case
                // alone, such as "Shop.com" to "shop.com", counts as a change and raises both
                // events.
                if (this._Hostname != value)
                {
                    this.SendPropertyChanging();
                    this._Hostname = value;
                    this.SendPropertyChanged("Hostname");
                }
            }
        }
        private string _LicenseKey;

        [Column(Storage = "_LicenseKey", DbType = "VarChar(256)", CanBeNull = false)]
        public string LicenseKey
        {
            get
            {
                return this._LicenseKey;
            }
            set
            {
                if (this._LicenseKey != value)
                {
                    this.SendPropertyChanging();
                    this._LicenseKey = value;
                    this.SendPropertyChanged("LicenseKey");
                }
            }
        }
        private System.DateTime _CreatedDate;

        /// <summary>
        /// Name maps this property to the CreateDate column. A new object that is never given a
        /// date holds DateTime.MinValue, because DateTime is a value type.
        /// </summary>
        [Column(Name="CreateDate", Storage = "_CreatedDate", DbType = "DateTime")]
        public System.DateTime CreatedDate
        {
            get
            {
                return this._CreatedDate;
            }
            set
            {
                if (this._CreatedDate != value)
                {
                    this.SendPropertyChanging();
                    this._CreatedDate = value;
                    this.SendPropertyChanged("CreatedDate");
                }
            }
        }
        private int _CreatedByUserID;
        [Column(Name="CreatedByUser", Storage = "_CreatedByUserID", DbType = "Int")]
        public int CreatedByUserID
        {
            get
            {
                return this._CreatedByUserID;
            }
            set
            {
                if (this._CreatedByUserID != value)
                {
                    this.SendPropertyChanging();
                    this._CreatedByUserID = value;
                    this.SendPropertyChanged("CreatedByUserID");
                }
            }
        }

        private int _PortalID;
        [Column(Storage = "_PortalID", DbType = "Int")]
        public int PortalID
        {
            get
            {
                return this._PortalID;
            }
            set
            {
                if (this._PortalID != value)
                {
                    this.SendPropertyChanging();
                    this._PortalID = value;
                    this.SendPropertyChanged("PortalID");
                }
            }
        }
        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This is called before the field is overwritten so that a tracking DataContext can still
        /// copy the original values; with no subscribers it does nothing.
        /// </summary>
        private void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        /// <summary>
        /// Unlike the changing event, a new args object is built on each call and carries the
        /// property name, so listeners can tell which column changed.
        /// </summary>
        private void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
