<%@ WebHandler Language="C#" Class="Valvilio.Modules.StoreLocator.Features" %>
