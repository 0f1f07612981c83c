// Stand-in for DotNetNuke (the host program), not DotNetNuke itself: localization from .resx
// files, the event log (App_Data/EventLog.txt), module error display, and the security names
// the module's files use.
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Xml.Linq;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Services.Log.EventLog;

namespace DotNetNuke.Services.Localization
{
    public static class Localization
    {
        /// <summary>
        /// The value of key (key.Text when key has no dot) in resourceFileRoot + ".resx", or null.
        /// </summary>
        public static string GetString(string key, string resourceFileRoot)
        {
            string path = HostingEnvironment.MapPath(resourceFileRoot + ".resx");
            if (path == null || !File.Exists(path)) return null;
            string name = key.Contains(".") ? key : key + ".Text";
            return XDocument.Load(path).Root.Elements("data")
                .Where(data => (string)data.Attribute("name") == name)
                .Select(data => (string)data.Element("value"))
                .FirstOrDefault();
        }
    }
}

namespace DotNetNuke.Services.Exceptions
{
    public static class Exceptions
    {
        /// <summary>Logs the error and shows it in place of the module's content.</summary>
        public static void ProcessModuleLoadException(Control ctrl, Exception exc)
        {
            new EventLogController().AddLog("Module load exception", exc.ToString(), PortalSettings.Current, -1, 0);
            ctrl.Controls.Add(new LiteralControl("<div class=\"dnnFormMessage dnnFormError\">Error: "
                + HttpUtility.HtmlEncode(exc.Message) + "</div>"));
        }
    }
}

namespace DotNetNuke.Services.Log.EventLog
{
    public class EventLogController
    {
        public enum EventLogType
        {
        }

        /// <summary>Appends one line to App_Data/EventLog.txt.</summary>
        public void AddLog(string propertyName, string propertyValue, PortalSettings portalSettings, int userID, EventLogType logType)
        {
            string line = String.Join("\t", DateTime.Now.ToString("s"), (int)logType,
                portalSettings == null ? -1 : portalSettings.PortalId, userID, propertyName, propertyValue.Replace('\n', ' '));
            lock (typeof(EventLogController))
            {
                File.AppendAllText(Common.Globals.AppDataPath("EventLog.txt"), line + Environment.NewLine);
            }
        }
    }
}

namespace DotNetNuke.Security
{
    public enum SecurityAccessLevel
    {
        Edit,
        Admin
    }
}

namespace DotNetNuke.Security.Roles
{
    public class RoleController
    {
    }
}
