<%@ Control Language="C#" AutoEventWireup="true" Inherits="Valvilio.Modules.StoreLocator.StoreLocatorSettings" %>
<%@ Register TagPrefix="dnn" TagName="Label" Src="~/controls/LabelControl.ascx" %>
<div id="dvStoreLocatorSettings" runat="server" class="dnnForm">
    <div class="dnnFormItem">
        <dnn:Label ID="lblApiKey" runat="server" ControlName="txtApiKey" Text="Google Maps API key" />
        <asp:TextBox ID="txtApiKey" runat="server" />
    </div>
    <div class="dnnFormItem">
        <dnn:Label ID="lblLatitude" runat="server" ControlName="txtLatitude" Text="Latitude" />
        <asp:TextBox ID="txtLatitude" runat="server" />
    </div>
    <div class="dnnFormItem">
        <dnn:Label ID="lblLongitude" runat="server" ControlName="txtLongitude" Text="Longitude" />
        <asp:TextBox ID="txtLongitude" runat="server" />
    </div>
    <div class="dnnFormItem">
        <dnn:Label ID="lblZoom" runat="server" ControlName="ddlZoom" Text="Zoom" />
        <asp:DropDownList ID="ddlZoom" runat="server">
            <asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>4</asp:ListItem>
            <asp:ListItem>5</asp:ListItem><asp:ListItem>6</asp:ListItem><asp:ListItem>7</asp:ListItem><asp:ListItem>8</asp:ListItem>
            <asp:ListItem>9</asp:ListItem><asp:ListItem>10</asp:ListItem><asp:ListItem>11</asp:ListItem><asp:ListItem>12</asp:ListItem>
            <asp:ListItem>13</asp:ListItem><asp:ListItem>14</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>16</asp:ListItem>
            <asp:ListItem>17</asp:ListItem><asp:ListItem>18</asp:ListItem><asp:ListItem>19</asp:ListItem><asp:ListItem>20</asp:ListItem>
        </asp:DropDownList>
    </div>
    <div class="dnnFormItem">
        <dnn:Label ID="lblGeolocation" runat="server" ControlName="chkGeolocation" Text="Centre on the visitor's position" />
        <asp:CheckBox ID="chkGeolocation" runat="server" />
    </div>
</div>
