<%@ Control Language="C#" AutoEventWireup="true" Inherits="Valvilio.Modules.StoreLocator.AddLicense" %>
<asp:MultiView ID="mvMain" runat="server">
    <asp:View ID="viewEditLicense" runat="server">
        <asp:Label ID="lblMessage" runat="server" Text="License key saved." Visible="false" />
        <ul class="dnnActions">
            <li><asp:LinkButton ID="btnAdminMenu" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_Click" /></li>
            <li><asp:LinkButton ID="btnShowAddScreen" runat="server" Text="Add License Key" CausesValidation="false" OnClick="btnShowAddScreen_Click" /></li>
        </ul>
        <asp:GridView ID="grdLicense" runat="server" AutoGenerateColumns="false" DataKeyNames="LicenseKeyID"
            OnRowDeleting="grdLicense_RowDeleting" EmptyDataText="No license keys yet.">
            <Columns>
                <asp:TemplateField HeaderText="ID">
                    <ItemTemplate>
                        <asp:Label ID="lblLicenseKeyID" runat="server" Text='<%# Eval("LicenseKeyID") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="Hostname" HeaderText="Host name" />
                <asp:BoundField DataField="LicenseKey" HeaderText="License key" />
                <asp:BoundField DataField="Modules" HeaderText="Modules" />
                <asp:TemplateField HeaderText="Added">
                    <ItemTemplate><%# loadDate(Eval("CreateDate")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkDelete" runat="server" Text="Delete" CommandName="Delete" CausesValidation="false"
                            OnClientClick="return confirm('Delete this license key?');" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </asp:View>
    <asp:View ID="viewAddLicense" runat="server">
        <div class="dnnForm">
            <div class="dnnFormItem">
                <asp:Label ID="lblHostName" runat="server" AssociatedControlID="txtHostName" Text="Host name" />
                <asp:TextBox ID="txtHostName" runat="server" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblLicenseKey" runat="server" AssociatedControlID="txtLicenseKey" Text="License key" />
                <asp:TextBox ID="txtLicenseKey" runat="server" TextMode="MultiLine" Rows="4" />
            </div>
        </div>
        <ul class="dnnActions">
            <li><asp:LinkButton ID="btnAddLicense" runat="server" Text="Add License Key" CssClass="dnnPrimaryAction" OnClick="btnAddLicense_Click" /></li>
            <li><asp:LinkButton ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" CssClass="dnnSecondaryAction" OnClick="btnCancel_Click" /></li>
        </ul>
    </asp:View>
</asp:MultiView>
