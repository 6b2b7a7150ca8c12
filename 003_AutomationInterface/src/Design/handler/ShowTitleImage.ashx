<%@ WebHandler Language="C#" Class="Automation.Interface.Design.handler.ShowTitleImage" %>
