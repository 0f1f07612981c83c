<%@ Application Language="C#" %>
<script runat="server">
    // DNN's part: every request belongs to portal 0, whose home directory is Portals/0/, and its one tab.
    void Application_BeginRequest(object sender, EventArgs e)
    {
        Context.Items["PortalSettings"] = new DotNetNuke.Entities.Portals.PortalSettings
        {
            PortalId = 0,
            HomeDirectory = VirtualPathUtility.ToAbsolute("~/Portals/0/"),
            ActiveTab = new DotNetNuke.Entities.Tabs.TabInfo { TabID = 1 }
        };
    }
</script>
