/*
 * LINQ to SQL context over the license key table, with the mapping taken from attributes on
 * Entities.ValvilioLicenseKey. One static AttributeMappingSource is shared by every constructor
 * that takes no mapping source, so the mapping metadata is built once per process rather than once
 * per context. The parameterless constructor connects through the SiteSqlServer entry in the
 * configured connection strings.
 */
using System.Configuration;
using System.Data.Linq.Mapping;

namespace Valvilio.Modules.StoreLocator
{
    using System.Data;
    using System.Data.Linq;

    using Valvilio.Modules.StoreLocator.Entities;

    [Database(Name = "DNN700")]
    internal sealed class StoreLocatorDataContext : DataContext
    {
        static MappingSource mappingSource = new AttributeMappingSource();

        public System.Data.Linq.Table<Entities.ValvilioLicenseKey> ValvilioLicenseKeys
        {
            get
            {
                return this.GetTable<Entities.ValvilioLicenseKey>();
            }
        }

        public StoreLocatorDataContext()
            : base(ConfigurationManager.ConnectionStrings["SiteSqlServer"].ConnectionString, mappingSource)
        {
        }

        public StoreLocatorDataContext(string connection)
            : base(connection, mappingSource)
        {
        }

        public StoreLocatorDataContext(IDbConnection connection)
            : base(connection, mappingSource)
        {
        }

        /// <summary>
        /// The mappingSource parameter here hides the static field, so the caller's mapping is the
        /// one used.
        /// </summary>
        public StoreLocatorDataContext(string connection, MappingSource mappingSource)
            : base(connection, mappingSource)
        {
        }

        public StoreLocatorDataContext(IDbConnection connection, MappingSource mappingSource)
            : base(connection, mappingSource)
        {
        }
    }
}
