<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Setup.AddDbConnection" %>
<telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
<h2>Database Connection</h2>
<asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
        <table>
            <tr>
                <td>Use LocalDB</td>
                <td><asp:CheckBox ID="cbUseLocalDB" runat="server" AutoPostBack="true" OnCheckedChanged="cbUseLocalDB_CheckedChanged" /></td>
            </tr>
            <tr>
                <td>Server</td>
                <td>
                    <telerik:RadTextBox ID="tbxServerName" runat="server" Width="300px" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="tbxServerName" ErrorMessage="Please enter the server name" CssClass="error" Display="Dynamic" />
                </td>
            </tr>
            <tr>
                <td>Database</td>
                <td>
                    <telerik:RadTextBox ID="tbxDatabaseName" runat="server" Width="300px" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="tbxDatabaseName" ErrorMessage="Please enter the database name" CssClass="error" Display="Dynamic" />
                </td>
            </tr>
            <tr>
                <td>Login</td>
                <td>
                    <telerik:RadTextBox ID="tbxLogin" runat="server" Width="300px" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="tbxLogin" ErrorMessage="Please enter the login" CssClass="error" Display="Dynamic" />
                </td>
            </tr>
            <tr>
                <td>Password</td>
                <td>
                    <asp:TextBox ID="tbxPassword" runat="server" TextMode="Password" Width="300px" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="tbxPassword" ErrorMessage="Please enter the password" CssClass="error" Display="Dynamic" />
                </td>
            </tr>
            <tr>
                <td>Transfer data</td>
                <td>
                    <asp:CheckBox ID="cbTransferDb" runat="server" Text="Copy the current database into the new one" />
                    <asp:Image ID="ImageSqlTransfer" runat="server" ImageUrl="~/Design/images/info.png" />
                    <telerik:RadToolTip ID="rttSqlTransfer" runat="server" TargetControlID="ImageSqlTransfer" Text="The new database is set up, then every table of the current database is copied into it." />
                </td>
            </tr>
        </table>
        <p>
            The setup creates the tables with scripts/CreateDatabase.sql
            <asp:Image ID="ImageSQLServerScript" runat="server" ImageUrl="~/Design/images/info.png" />
            <telerik:RadToolTip ID="rttSqlScript" runat="server" TargetControlID="ImageSQLServerScript" Text="The login needs the rights to create tables in the database." />
            and adds the admin tasks with scripts/AddAdminTasksToDatabase.sql
            <asp:Image ID="ImageSQLAzureScript" runat="server" ImageUrl="~/Design/images/info.png" />
            <telerik:RadToolTip ID="rttSqlAzureScript" runat="server" TargetControlID="ImageSQLAzureScript" Text="Create the empty database first; the setup does not create it." />
        </p>
        <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
        <asp:Label ID="lblError" runat="server" CssClass="error" />
    </ContentTemplate>
</asp:UpdatePanel>
