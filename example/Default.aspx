<%@ Page Language="C#" AutoEventWireup="true" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="System.Xml.Linq" %>
<%@ Import Namespace="DotNetNuke.Common" %>
<%@ Import Namespace="DotNetNuke.Entities.Modules" %>
<%@ Import Namespace="DotNetNuke.Entities.Modules.Actions" %>
<script runat="server">
    // DNN's page: one tab (1) holding one instance (module 1, tab module 1) of the module. The
    // control shown is the one GalroVik.dnn lists under the key in ?ctl= (the view without one).
    // No sign-in here: the visitor is the portal's administrator and sees every action.
    private PortalModuleBase module;

    protected void Page_Init(object sender, EventArgs e)
    {
        string key = Request.QueryString["ctl"] ?? "";
        XElement control = XDocument.Load(Server.MapPath("~/DesktopModules/GalroVik/GalroVik.dnn"))
            .Descendants("moduleControl").FirstOrDefault(c => (string)c.Element("controlKey") == key);
        if (control == null) throw new HttpException(404, "No module control has the key " + key);

        Title = (string)control.Element("controlTitle");
        module = (PortalModuleBase)LoadControl("~/" + (string)control.Element("controlSrc"));
        module.ID = "module";
        module.ModuleConfiguration = new ModuleInfo { PortalID = 0, TabID = 1, ModuleID = 1, TabModuleID = 1 };
        ModulePane.Controls.Add(module);
        SettingsButtons.Visible = module is ModuleSettingsBase;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        var settings = module as ModuleSettingsBase;
        if (settings != null) settings.LoadSettings();

        var actions = new ModuleActionCollection();
        var actionable = module as IActionable;
        if (actionable != null) actions.AddRange(actionable.ModuleActions);
        actions.Add(new ModuleAction { Title = "Settings", Url = module.EditUrl("Settings") });
        Actions.DataSource = actions;
        Actions.DataBind();
    }

    protected void Update_Click(object sender, EventArgs e)
    {
        ((ModuleSettingsBase)module).UpdateSettings();
        Response.Redirect(Globals.NavigateURL(1));
    }

    protected void Cancel_Click(object sender, EventArgs e)
    {
        Response.Redirect(Globals.NavigateURL(1));
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
</head>
<body>
    <form id="Form" runat="server">
        <ul class="dnnModuleActions">
            <li><a href="<%= Globals.NavigateURL(1) %>">Store Locator</a></li>
            <asp:Repeater ID="Actions" runat="server">
                <ItemTemplate><li><a href="<%# Eval("Url") %>"><%# Eval("Title") %></a></li></ItemTemplate>
            </asp:Repeater>
        </ul>
        <asp:PlaceHolder ID="ModulePane" runat="server" />
        <asp:PlaceHolder ID="SettingsButtons" runat="server">
            <ul class="dnnActions">
                <li><asp:LinkButton ID="Update" runat="server" Text="Update" OnClick="Update_Click" /></li>
                <li><asp:LinkButton ID="Cancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="Cancel_Click" /></li>
            </ul>
        </asp:PlaceHolder>
        <asp:PlaceHolder ID="ClientResourcesFormBottom" runat="server" />
    </form>
</body>
</html>
