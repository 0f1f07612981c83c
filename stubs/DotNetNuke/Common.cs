// Stand-in for DotNetNuke (the host program), not DotNetNuke itself: the common helpers that the
// module calls (page addresses, Null values, CBO, the connection string and the lists of
// countries and regions), written from what the module's files use.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;

namespace DotNetNuke.Common
{
    public static class Globals
    {
        /// <summary>
        /// The address of a tab's page, with a control key and extra name=value parts when given.
        /// </summary>
        public static string NavigateURL(int tabID, string controlKey = "", params string[] additionalParameters)
        {
            string url = VirtualPathUtility.AppendTrailingSlash(HttpRuntime.AppDomainAppVirtualPath ?? "/") + "Default.aspx?tabid=" + tabID;
            if (!String.IsNullOrEmpty(controlKey))
            {
                url += "&ctl=" + controlKey;
            }
            return url + String.Concat(additionalParameters.Select(p => "&" + p));
        }

        /// <summary>
        /// A file under the site's App_Data folder (under the program's folder outside a site).
        /// </summary>
        internal static string AppDataPath(string fileName)
        {
            string folder = Path.Combine(HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory, "App_Data");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }
    }
}

namespace DotNetNuke.Common.Utilities
{
    /// <summary>
    /// The values that stand for a database NULL in objects.
    /// </summary>
    public static class Null
    {
        public static DateTime NullDate { get { return DateTime.MinValue; } }
        public static string NullString { get { return ""; } }

        /// <summary>
        /// Gives objDBNull for null or for the Null value of the field's type, else the field.
        /// </summary>
        public static object GetNull(object objField, object objDBNull)
        {
            return objField == null || objField.Equals(GetNullValue(objField.GetType())) ? objDBNull : objField;
        }

        internal static object GetNullValue(Type type)
        {
            if (type == typeof(int)) return -1;
            if (type == typeof(double)) return double.MinValue;
            if (type == typeof(decimal)) return decimal.MinValue;
            if (type == typeof(DateTime)) return NullDate;
            if (type == typeof(string)) return NullString;
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }

    /// <summary>
    /// Fills objects from a data reader, matching columns to writable properties by name; a NULL
    /// column gives the property's Null value. The reader is closed afterwards.
    /// </summary>
    public static class CBO
    {
        public static List<T> FillCollection<T>(IDataReader dr)
        {
            var list = new List<T>();
            try
            {
                while (dr.Read())
                {
                    list.Add((T)CreateObject(typeof(T), dr));
                }
            }
            finally
            {
                dr.Close();
            }
            return list;
        }

        public static T FillObject<T>(IDataReader dr)
        {
            return (T)FillObject(dr, typeof(T));
        }

        public static object FillObject(IDataReader dr, Type objType)
        {
            try
            {
                return dr.Read() ? CreateObject(objType, dr) : null;
            }
            finally
            {
                dr.Close();
            }
        }

        private static object CreateObject(Type objType, IDataReader dr)
        {
            object obj = Activator.CreateInstance(objType);
            for (int i = 0; i < dr.FieldCount; i++)
            {
                PropertyInfo property = objType.GetProperty(dr.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null || !property.CanWrite) continue;
                object value = dr.GetValue(i);
                property.SetValue(obj, value == DBNull.Value
                    ? Null.GetNullValue(property.PropertyType)
                    : Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
            }
            return obj;
        }
    }

    public static class Config
    {
        /// <summary>
        /// The "SiteSqlServer" connection string, or "" when there is none.
        /// </summary>
        public static string GetConnectionString()
        {
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["SiteSqlServer"];
            return setting == null ? "" : setting.ConnectionString;
        }
    }
}

namespace DotNetNuke.Common.Lists
{
    public class ListEntryInfo
    {
        public string ListName { get; set; }
        public string ParentKey { get; set; }
        public string Value { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// Reads the lists (countries, and the regions of a country) from the data file Lists.txt
    /// built into this assembly: one entry a line, ListName|ParentKey|Value|Text.
    /// </summary>
    public class ListController
    {
        private static readonly Lazy<List<ListEntryInfo>> entries = new Lazy<List<ListEntryInfo>>(Load);

        public IEnumerable<ListEntryInfo> GetListEntryInfoItems(string listName)
        {
            return GetListEntryInfoItems(listName, "", -1);
        }

        public IEnumerable<ListEntryInfo> GetListEntryInfoItems(string listName, string parentKey, int portalId)
        {
            return entries.Value.Where(e => e.ListName == listName && e.ParentKey == parentKey).ToList();
        }

        private static List<ListEntryInfo> Load()
        {
            using (var reader = new StreamReader(typeof(ListController).Assembly.GetManifestResourceStream("Lists.txt")))
            {
                return reader.ReadToEnd().Split('\n')
                    .Select(line => line.Trim().Split('|'))
                    .Where(parts => parts.Length == 4)
                    .Select(parts => new ListEntryInfo { ListName = parts[0], ParentKey = parts[1], Value = parts[2], Text = parts[3] })
                    .ToList();
            }
        }
    }
}
