<%@ Control Language="C#" AutoEventWireup="false" Inherits="DotNetNuke.UI.UserControls.LabelControl" %>
<%-- Stand-in for DotNetNuke's label control. --%>
<label class="dnnLabel" for="<%= Parent.FindControl(ControlName ?? "") == null ? "" : Parent.FindControl(ControlName).ClientID %>"><%= Server.HtmlEncode(Text) %></label>
