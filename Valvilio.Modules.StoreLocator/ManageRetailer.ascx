<%@ Control Language="C#" AutoEventWireup="true" Inherits="Valvilio.Modules.StoreLocator.ManageRetailer" %>
<asp:MultiView ID="mvMain" runat="server">
    <asp:View ID="viewEditRetailer" runat="server">
        <asp:Label ID="lblMessage" runat="server" CssClass="dnnFormMessage dnnFormSuccess" Text="Retailer saved." Visible="false" />
        <ul class="dnnActions">
            <li><asp:LinkButton ID="btnAdminMenu" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_Click" /></li>
            <li><asp:LinkButton ID="btnShowAddScreen" runat="server" Text="Add Retailer" CausesValidation="false" OnClick="btnShowAddScreen_Click" /></li>
        </ul>
        <asp:GridView ID="grdRetailers" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true" PageSize="10"
            OnRowDeleting="grdRetailers_RowDeleting" OnPageIndexChanging="grdRetailers_PageIndexChanging" EmptyDataText="No retailers yet.">
            <Columns>
                <asp:BoundField DataField="StoreName" HeaderText="Retailer" />
                <asp:BoundField DataField="City" HeaderText="City" />
                <asp:BoundField DataField="State" HeaderText="State" />
                <asp:BoundField DataField="Country" HeaderText="Country" />
                <asp:BoundField DataField="Type" HeaderText="Type" />
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkEdit" runat="server" Text="Edit" CausesValidation="false" OnClick="lkEditRetailer" />
                        <asp:LinkButton ID="lnkDelete" runat="server" Text="Delete" CommandName="Delete" CausesValidation="false"
                            OnClientClick="return confirm('Delete this retailer?');" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </asp:View>
    <asp:View ID="viewAddRetailer" runat="server">
        <h2><asp:Label ID="lblEditorTitle" runat="server" Text="Add Retailer" /></h2>
        <asp:HiddenField ID="hdRetailerID" runat="server" />
        <div class="dnnForm">
            <div class="dnnFormItem">
                <asp:Label ID="lblRetailerName" runat="server" AssociatedControlID="txtRetailerName" Text="Retailer name" />
                <asp:TextBox ID="txtRetailerName" runat="server" />
                <asp:RequiredFieldValidator ID="rfvRetailerName" runat="server" ControlToValidate="txtRetailerName"
                    ErrorMessage="The retailer name is required." CssClass="dnnFormMessage dnnFormError" Display="Dynamic" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblLogo" runat="server" AssociatedControlID="FileUpload1" Text="Logo" />
                <asp:FileUpload ID="FileUpload1" runat="server" />
                <asp:Image ID="ImgLogo" runat="server" AlternateText="" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblAddress1" runat="server" AssociatedControlID="txtAddress1" Text="Address" />
                <asp:TextBox ID="txtAddress1" runat="server" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblAddress2" runat="server" AssociatedControlID="txtAddress2" Text="Address (line 2)" />
                <asp:TextBox ID="txtAddress2" runat="server" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblCity" runat="server" AssociatedControlID="txtCity" Text="City" />
                <asp:TextBox ID="txtCity" runat="server" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="Country" runat="server" AssociatedControlID="ddlCountry" Text="Country" />
                <asp:DropDownList ID="ddlCountry" runat="server" AutoPostBack="true" CausesValidation="false" OnSelectedIndexChanged="ddlCountry_SelectedIndexChanged" />
                <asp:RequiredFieldValidator ID="rfvddlCountry" runat="server" ControlToValidate="ddlCountry" InitialValue="0"
                    ErrorMessage="The country is required." CssClass="dnnFormMessage dnnFormError" Display="Dynamic" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblState_Region" runat="server" Text="State or region" />
                <asp:DropDownList ID="ddlState" runat="server" />
                <asp:TextBox ID="txtState" runat="server" Visible="false" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblPostalCode" runat="server" AssociatedControlID="txtZip" Text="Postal code" />
                <asp:TextBox ID="txtZip" runat="server" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblEmail" runat="server" AssociatedControlID="txtEmail" Text="Email" />
                <asp:TextBox ID="txtEmail" runat="server" />
                <asp:RegularExpressionValidator ID="revEmail" runat="server" ControlToValidate="txtEmail" ValidationExpression="[^@\s]+@[^@\s]+\.[^@\s]+"
                    ErrorMessage="Enter a valid email address." CssClass="dnnFormMessage dnnFormError" Display="Dynamic" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblPhone" runat="server" AssociatedControlID="txtPhone" Text="Phone" />
                <asp:TextBox ID="txtPhone" runat="server" />
                <asp:RegularExpressionValidator ID="revtxtPhone" runat="server" ControlToValidate="txtPhone" ValidationExpression="[0-9+()\-. ]{7,20}"
                    ErrorMessage="Enter a valid phone number." CssClass="dnnFormMessage dnnFormError" Display="Dynamic" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblFax" runat="server" AssociatedControlID="txtFax" Text="Fax" />
                <asp:TextBox ID="txtFax" runat="server" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblStoreType" runat="server" AssociatedControlID="ddlStoreType" Text="Store type" />
                <asp:DropDownList ID="ddlStoreType" runat="server">
                    <asp:ListItem>Elite</asp:ListItem>
                    <asp:ListItem>Premier</asp:ListItem>
                </asp:DropDownList>
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblIDNumber" runat="server" AssociatedControlID="txtIDNumber" Text="ID number" />
                <asp:TextBox ID="txtIDNumber" runat="server" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblWebsiteUrl" runat="server" AssociatedControlID="txtWebsiteUrl" Text="Website" />
                <asp:TextBox ID="txtWebsiteUrl" runat="server" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblFname" runat="server" AssociatedControlID="txtFirstName" Text="Contact first name" />
                <asp:TextBox ID="txtFirstName" runat="server" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblLname" runat="server" AssociatedControlID="txtLastName" Text="Contact last name" />
                <asp:TextBox ID="txtLastName" runat="server" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblNotes" runat="server" AssociatedControlID="txtNotes" Text="Notes" />
                <asp:TextBox ID="txtNotes" runat="server" TextMode="MultiLine" Rows="4" />
            </div>
            <div class="dnnFormItem">
                <asp:Label ID="lblProducts" runat="server" AssociatedControlID="cblProducts" Text="Products carried" />
                <asp:CheckBoxList ID="cblProducts" runat="server" DataTextField="ProductName" DataValueField="ProductID" RepeatLayout="Flow" />
            </div>
        </div>
        <ul class="dnnActions">
            <li><asp:LinkButton ID="btnAddRetailer" runat="server" Text="Save" CssClass="dnnPrimaryAction" OnClick="btnAddRetailer_Click" /></li>
            <li><asp:LinkButton ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" CssClass="dnnSecondaryAction" OnClick="btnCancel_Click" /></li>
        </ul>
    </asp:View>
</asp:MultiView>
