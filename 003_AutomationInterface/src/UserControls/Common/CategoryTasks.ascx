<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Common.CategoryTasks" %>
<telerik:RadAjaxManagerProxy ID="RadAjaxManagerProxy1" runat="server" />
<p>
    <asp:Label ID="Label1" runat="server" Text="Category" AssociatedControlID="rcbCategory" />
    <telerik:RadComboBox ID="rcbCategory" runat="server" DataTextField="CategoryName" DataValueField="CategoryID" AutoPostBack="true" OnSelectedIndexChanged="rcbCategory_SelectedIndexChanged" />
    <asp:Image ID="ImageCategoryInfo" runat="server" ImageUrl="~/Design/images/info.png" />
    <telerik:RadToolTip ID="rttCategory" runat="server" TargetControlID="ImageCategoryInfo" />
    <asp:Label ID="Label2" runat="server" Text="Task" AssociatedControlID="rcbTask" />
    <telerik:RadComboBox ID="rcbTask" runat="server" DataTextField="TaskName" DataValueField="TaskID" AutoPostBack="true" OnSelectedIndexChanged="rcbTask_SelectedIndexChanged" />
    <asp:Image ID="ImageTaskInfo" runat="server" ImageUrl="~/Design/images/info.png" />
    <telerik:RadToolTip ID="rttTask" runat="server" TargetControlID="ImageTaskInfo" />
</p>
