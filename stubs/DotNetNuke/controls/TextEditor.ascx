<%@ Control Language="C#" AutoEventWireup="false" Inherits="DotNetNuke.UI.UserControls.TextEditor" %>
<%-- Stand-in for DotNetNuke's rich text editor: a plain multi-line box. --%>
<asp:TextBox ID="RichText" runat="server" TextMode="MultiLine" Rows="6" Columns="60" />
