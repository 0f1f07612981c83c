<%@ Control Language="C#" AutoEventWireup="true" Inherits="Valvilio.Modules.StoreLocator.ManageProducts" %>
<%@ Register TagPrefix="dnn" TagName="Label" Src="~/controls/LabelControl.ascx" %>
<%@ Register TagPrefix="dnn" TagName="TextEditor" Src="~/controls/TextEditor.ascx" %>
<asp:MultiView ID="mvMain" runat="server">
    <asp:View ID="viewEditProduct" runat="server">
        <asp:Label ID="lblMessage" runat="server" CssClass="dnnFormMessage dnnFormSuccess" Visible="false" />
        <ul class="dnnActions">
            <li><asp:LinkButton ID="btnAdminMenu" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_Click" /></li>
            <li><asp:LinkButton ID="btnShowAddScreen" runat="server" Text="Add Product" CausesValidation="false" OnClick="btnShowAddScreen_Click" /></li>
        </ul>
        <asp:GridView ID="grdProducts" runat="server" AutoGenerateColumns="false" DataKeyNames="ProductID"
            OnRowDeleting="grdProducts_RowDeleting" EmptyDataText="No products yet.">
            <Columns>
                <asp:TemplateField HeaderText="ID">
                    <ItemTemplate>
                        <asp:Label ID="lblProductID" runat="server" Text='<%# Eval("ProductID") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="ProductName" HeaderText="Product" />
                <asp:BoundField DataField="ProductSKU" HeaderText="SKU" />
                <asp:BoundField DataField="Price" HeaderText="Price" DataFormatString="{0:f2}" />
                <asp:BoundField DataField="QuantityOnHand" HeaderText="On hand" />
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkEdit" runat="server" Text="Edit" CausesValidation="false" OnClick="lkEditProduct_Click" />
                        <asp:LinkButton ID="lnkDelete" runat="server" Text="Delete" CommandName="Delete" CausesValidation="false"
                            OnClientClick="return confirm('Delete this product?');" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </asp:View>
    <asp:View ID="viewAddProduct" runat="server">
        <h2><asp:Label ID="lblEditorTitle" runat="server" Text="Add Product" /></h2>
        <asp:ValidationSummary ID="ValidationSummary1" runat="server" CssClass="dnnFormMessage dnnFormValidationSummary" />
        <div class="dnnForm">
            <div class="dnnFormItem">
                <dnn:Label ID="lblSrtOrder" runat="server" ControlName="txtSortOrder" Text="Sort order" />
                <asp:TextBox ID="txtSortOrder" runat="server" />
            </div>
            <div class="dnnFormItem">
                <dnn:Label ID="lblProdName" runat="server" ControlName="txtProductName" Text="Product name" />
                <asp:TextBox ID="txtProductName" runat="server" />
                <asp:RequiredFieldValidator ID="rfvtxtProductName" runat="server" ControlToValidate="txtProductName"
                    ErrorMessage="The product name is required." Text="*" CssClass="dnnFormError" Display="Dynamic" />
            </div>
            <div class="dnnFormItem">
                <dnn:Label ID="lblProductSku" runat="server" ControlName="txtProductSku" Text="SKU" />
                <asp:TextBox ID="txtProductSku" runat="server" />
            </div>
            <div class="dnnFormItem">
                <dnn:Label ID="lblPrice" runat="server" ControlName="txtPrice" Text="Price" />
                <asp:TextBox ID="txtPrice" runat="server" />
                <asp:RequiredFieldValidator ID="rfvtxtPrice" runat="server" ControlToValidate="txtPrice"
                    ErrorMessage="The price is required." Text="*" CssClass="dnnFormError" Display="Dynamic" />
                <asp:CompareValidator ID="CVtxtPrice" runat="server" ControlToValidate="txtPrice" Operator="DataTypeCheck" Type="Currency"
                    ErrorMessage="The price must be an amount." Text="*" CssClass="dnnFormError" Display="Dynamic" />
            </div>
            <div class="dnnFormItem">
                <dnn:Label ID="lblPriceUnit" runat="server" ControlName="txtPriceUnits" Text="Price units" />
                <asp:TextBox ID="txtPriceUnits" runat="server" />
            </div>
            <div class="dnnFormItem">
                <dnn:Label ID="lblQtyonHand" runat="server" ControlName="txtQuantityOnHand" Text="Quantity on hand" />
                <asp:TextBox ID="txtQuantityOnHand" runat="server" />
                <asp:CompareValidator ID="cvtxtQuantityOnHand" runat="server" ControlToValidate="txtQuantityOnHand" Operator="DataTypeCheck" Type="Integer"
                    ErrorMessage="The quantity must be a whole number." Text="*" CssClass="dnnFormError" Display="Dynamic" />
            </div>
            <div class="dnnFormItem">
                <dnn:Label ID="lblProdDescrip" runat="server" ControlName="teDescription" Text="Description" />
                <dnn:TextEditor ID="teDescription" runat="server" />
            </div>
        </div>
        <ul class="dnnActions">
            <li><asp:LinkButton ID="btnAddProduct" runat="server" Text="Add Product" CssClass="dnnPrimaryAction" OnClick="btnAddProduct_Click" /></li>
            <li><asp:LinkButton ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" CssClass="dnnSecondaryAction" OnClick="btnCancel_Click" /></li>
        </ul>
    </asp:View>
</asp:MultiView>
