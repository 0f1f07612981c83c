// Stand-in for DotNetNuke (the host program), not DotNetNuke itself: portal, tab, user, host and
// module entities with only the members the module's files use. The host page hands each
// control its portal (HttpContext.Items["PortalSettings"]) and its module (ModuleConfiguration).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using DotNetNuke.Common;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Tabs;

namespace DotNetNuke.Entities.Portals
{
    public class PortalSettings
    {
        public int PortalId { get; set; }
        /// <summary>The portal's home folder as a virtual path ending in "/", e.g. "/Portals/0/".</summary>
        public string HomeDirectory { get; set; }
        public TabInfo ActiveTab { get; set; }

        /// <summary>The portal of the current request, as the host put it in HttpContext.Items.</summary>
        public static PortalSettings Current
        {
            get { return (PortalSettings)HttpContext.Current.Items["PortalSettings"]; }
        }
    }
}

namespace DotNetNuke.Entities.Tabs
{
    public class TabInfo
    {
        public int TabID { get; set; }
    }
}

namespace DotNetNuke.Entities.Users
{
    public class UserInfo
    {
        public int UserID { get; set; }
    }

    public class UserController
    {
        /// <summary>No sign-in here: every visitor is the portal's administrator, user 1.</summary>
        public static UserInfo GetCurrentUserInfo()
        {
            return new UserInfo { UserID = 1 };
        }
    }
}

// Namespaces the module's files import but take nothing from.
namespace DotNetNuke.Entities.Users.Profile { internal static class NamespacePlaceholder { } }
namespace DotNetNuke.Entities.Users.Social { internal static class NamespacePlaceholder { } }
namespace DotNetNuke.Entities.Profile { internal static class NamespacePlaceholder { } }
namespace DotNetNuke.Entities.Modules.Settings { internal static class NamespacePlaceholder { } }

namespace DotNetNuke.Entities.Host
{
    public static class Host
    {
        /// <summary>The upload extensions allowed, from appSettings "FileExtensions" (e.g. "jpg,png,gif").</summary>
        public static FileExtensionWhitelist AllowedExtensionWhitelist
        {
            get { return new FileExtensionWhitelist(ConfigurationManager.AppSettings["FileExtensions"] ?? ""); }
        }
    }

    public class FileExtensionWhitelist
    {
        private readonly HashSet<string> _extensions;

        public FileExtensionWhitelist(string extensionList)
        {
            _extensions = new HashSet<string>(extensionList.Split(',').Select(Normalize), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>True for an extension in the list, with or without its leading dot.</summary>
        public bool IsAllowedExtension(string extension)
        {
            return _extensions.Contains(Normalize(extension));
        }

        private static string Normalize(string extension)
        {
            return extension.Trim().TrimStart('.');
        }
    }
}

namespace DotNetNuke.Entities.Modules
{
    /// <summary>The module instance a control shows: its portal, tab, module and tab module.</summary>
    public class ModuleInfo
    {
        public int PortalID { get; set; }
        public int TabID { get; set; }
        public int ModuleID { get; set; }
        public int TabModuleID { get; set; }
    }

    public class ModuleInstanceContext
    {
        private readonly ModuleInfo _configuration;
        private Hashtable _settings;

        public ModuleInstanceContext(ModuleInfo configuration)
        {
            _configuration = configuration;
        }

        /// <summary>The settings saved for this tab module, read once for this context.</summary>
        public Hashtable Settings
        {
            get { return _settings ?? (_settings = new ModuleController().GetTabModuleSettings(_configuration.TabModuleID)); }
        }
    }

    public interface IActionable
    {
        ModuleActionCollection ModuleActions { get; }
    }

    public class PortalModuleBase : UserControl
    {
        private int _nextActionId;
        private ModuleInstanceContext _moduleContext;

        /// <summary>Given by the host page before the control is added to it.</summary>
        public ModuleInfo ModuleConfiguration { get; set; }

        public ModuleInstanceContext ModuleContext
        {
            get { return _moduleContext ?? (_moduleContext = new ModuleInstanceContext(ModuleConfiguration)); }
        }

        public int PortalId { get { return ModuleConfiguration.PortalID; } }
        public int TabId { get { return ModuleConfiguration.TabID; } }
        public int ModuleId { get { return ModuleConfiguration.ModuleID; } }
        public int TabModuleId { get { return ModuleConfiguration.TabModuleID; } }

        public PortalSettings PortalSettings
        {
            get { return PortalSettings.Current; }
        }

        public Hashtable Settings
        {
            get { return ModuleContext.Settings; }
        }

        /// <summary>The control's resource file without ".resx": its folder's App_LocalResources/{file}.</summary>
        public string LocalResourceFile
        {
            get { return TemplateSourceDirectory + "/App_LocalResources/" + Path.GetFileName(AppRelativeVirtualPath); }
        }

        public string EditUrl(string controlKey)
        {
            return Globals.NavigateURL(TabId, controlKey, "mid=" + ModuleId);
        }

        public int GetNextActionID()
        {
            return ++_nextActionId;
        }
    }

    public class ModuleSettingsBase : PortalModuleBase
    {
        /// <summary>The tab module's settings: the same, read once, as Settings.</summary>
        public Hashtable TabModuleSettings
        {
            get { return Settings; }
        }

        /// <summary>Called by the host when the settings control loads.</summary>
        public virtual void LoadSettings()
        {
        }

        /// <summary>Called by the host when the settings are saved.</summary>
        public virtual void UpdateSettings()
        {
        }
    }

    /// <summary>
    /// Keeps each tab module's settings in App_Data/TabModuleSettings{id}.txt, a name=value line
    /// each, the value escaped.
    /// </summary>
    public class ModuleController
    {
        public Hashtable GetTabModuleSettings(int tabModuleId)
        {
            var settings = new Hashtable();
            string path = SettingsPath(tabModuleId);
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int split = line.IndexOf('=');
                    settings[line.Substring(0, split)] = Uri.UnescapeDataString(line.Substring(split + 1));
                }
            }
            return settings;
        }

        public void UpdateTabModuleSetting(int tabModuleId, string settingName, string settingValue)
        {
            Hashtable settings = GetTabModuleSettings(tabModuleId);
            settings[settingName] = settingValue;
            File.WriteAllLines(SettingsPath(tabModuleId),
                settings.Cast<DictionaryEntry>().Select(s => s.Key + "=" + Uri.EscapeDataString((string)s.Value)));
        }

        private static string SettingsPath(int tabModuleId)
        {
            return Globals.AppDataPath("TabModuleSettings" + tabModuleId + ".txt");
        }
    }
}

namespace DotNetNuke.Entities.Modules.Actions
{
    public static class ModuleActionType
    {
        public const string AddContent = "AddContent";
        public const string EditContent = "EditContent";
    }

    public class ModuleAction
    {
        public string Title { get; set; }
        public string Url { get; set; }
    }

    /// <summary>The module's menu of actions, which the host shows as links.</summary>
    public class ModuleActionCollection : List<ModuleAction>
    {
        public ModuleAction Add(int id, string title, string cmdName, string cmdArg, string icon, string url,
                                bool useActionEvent, Security.SecurityAccessLevel secure, bool visible, bool newWindow)
        {
            var action = new ModuleAction { Title = title, Url = url };
            Add(action);
            return action;
        }
    }
}
