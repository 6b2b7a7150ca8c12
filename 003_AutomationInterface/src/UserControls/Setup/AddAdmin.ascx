<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Setup.AddAdmin" %>
<telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
<h2>Add Administrator</h2>
<table>
    <tr>
        <td>User name</td>
        <td>
            <telerik:RadTextBox ID="tbxUserName" runat="server" Width="300px" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="tbxUserName" ErrorMessage="Please enter the user name" CssClass="error" Display="Dynamic" />
        </td>
    </tr>
    <tr>
        <td>First name</td>
        <td>
            <telerik:RadTextBox ID="tbxFirstName" runat="server" Width="300px" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="tbxFirstName" ErrorMessage="Please enter the first name" CssClass="error" Display="Dynamic" />
        </td>
    </tr>
    <tr>
        <td>Last name</td>
        <td>
            <telerik:RadTextBox ID="tbxLastName" runat="server" Width="300px" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="tbxLastName" ErrorMessage="Please enter the last name" CssClass="error" Display="Dynamic" />
        </td>
    </tr>
    <tr>
        <td>E-mail</td>
        <td>
            <telerik:RadTextBox ID="tbxEmail" runat="server" Width="300px" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="tbxEmail" ErrorMessage="Please enter the e-mail" CssClass="error" Display="Dynamic" />
            <asp:RegularExpressionValidator ID="RegularExpressionValidator3" runat="server" ControlToValidate="tbxEmail" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Please enter a valid e-mail" CssClass="error" Display="Dynamic" />
        </td>
    </tr>
    <tr>
        <td>Role</td>
        <td><telerik:RadComboBox ID="rcbRole" runat="server" DataTextField="RoleName" DataValueField="RoleID" /></td>
    </tr>
</table>
<asp:Button ID="btnAddUser" runat="server" Text="Add" OnClick="btnAddUser_Click" />
