/*
 * Holds one license row for a portal: its ID, host name, key, creation time and portal. It is
 * filled by CBO from the provider's reader, which matches column names to property names, and it
 * is built by hand when a key is added.
 */
using System;
using Valvilio.Modules.Common;

namespace Valvilio.Modules.StoreLocator
{
    public class LicenseInfo
    {
        int _LicenseKeyID;
        string _HostName;
        string _LicenseKey;
        DateTime _CreateDate;
        int _PortalID;

        public string Modules
        {
            // Nothing is cached: each read builds a new ValvilioLicense from the host name and a
            // one-item key array and returns its text.
            get { return new ValvilioLicense(Hostname, new[] { LicenseKey }).ToString(); }
        }


        public int LicenseKeyID {
            get { return _LicenseKeyID; }
            set { _LicenseKeyID = value; }
        }
        public string Hostname {
            get { return _HostName; }
            set { _HostName = value; }
        }
        public string LicenseKey {
            get { return _LicenseKey; }
            set { _LicenseKey = value; }
        }
        public DateTime CreateDate {
            get { return _CreateDate; }
            set { _CreateDate = value; }
        }
        public int PortalID {
            get { return _PortalID; }
            set { _PortalID = value; }
        }
    }
}
