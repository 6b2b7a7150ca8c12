<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Admin.ConfigEmail" %>
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<h2>E-mail</h2>
<p><asp:Label ID="lblMessage" runat="server" /></p>
<p><asp:CheckBox ID="cbDisableNotifications" runat="server" Text="Disable e-mail notifications" AutoPostBack="true" OnCheckedChanged="cbNotSendNotifications_CheckedChanged" /></p>
<asp:Panel ID="PanelEmailConfig" runat="server">
    <table>
        <tr>
            <td>SMTP server</td>
            <td>
                <telerik:RadTextBox ID="rtbHost" runat="server" Width="300px" />
                <asp:Button ID="btnSendTestEmail" runat="server" Text="Send test e-mail" CausesValidation="false" OnClick="btnSendTestEmail_Click" />
            </td>
        </tr>
        <tr>
            <td>Port</td>
            <td><telerik:RadNumericTextBox ID="rntbPort" runat="server" MinValue="1" MaxValue="65535" Width="100px" /></td>
        </tr>
        <tr>
            <td>Login</td>
            <td><telerik:RadTextBox ID="rtbLogin" runat="server" Width="300px" /></td>
        </tr>
        <tr>
            <td>Password</td>
            <td>
                <asp:TextBox ID="rtbPassword" runat="server" TextMode="Password" Width="300px" />
            </td>
        </tr>
        <tr>
            <td>Use SSL</td>
            <td><asp:CheckBox ID="cbEnableSsl" runat="server" /></td>
        </tr>
    </table>
</asp:Panel>
<%-- Outside the panel: a multi-line box inside it would be rendered indented, and the indent would become part of its text. --%>
<table>
    <tr>
        <td>Default from</td>
        <td>
            <telerik:RadTextBox ID="rtbDefaultfromEmail" runat="server" Width="300px" />
            <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="rtbDefaultfromEmail" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Please enter a valid e-mail" CssClass="error" Display="Dynamic" />
        </td>
    </tr>
    <tr>
        <td>Default to</td>
        <td>
            <telerik:RadTextBox ID="rtbDefaultToEmail" runat="server" Width="300px" />
            <asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="rtbDefaultToEmail" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Please enter a valid e-mail" CssClass="error" Display="Dynamic" />
        </td>
    </tr>
    <tr>
        <td>Errors to</td>
        <td>
            <telerik:RadTextBox ID="rtbDefaultErrorEmail" runat="server" Width="300px" />
            <asp:RegularExpressionValidator ID="RegularExpressionValidator3" runat="server" ControlToValidate="rtbDefaultErrorEmail" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Please enter a valid e-mail" CssClass="error" Display="Dynamic" />
        </td>
    </tr>
    <tr>
        <td>Start subject</td>
        <td>
            <telerik:RadTextBox ID="rtbDefaultStartSubject" runat="server" Width="300px" />
            <asp:RequiredFieldValidator ID="rfvStartSubject" runat="server" ControlToValidate="rtbDefaultStartSubject" ErrorMessage="Please enter the subject" CssClass="error" Display="Dynamic" />
        </td>
    </tr>
    <tr>
        <td>Success subject</td>
        <td>
            <telerik:RadTextBox ID="rtbDefaultSuccessSubject" runat="server" Width="300px" />
            <asp:RequiredFieldValidator ID="rfvSuccessSubject" runat="server" ControlToValidate="rtbDefaultSuccessSubject" ErrorMessage="Please enter the subject" CssClass="error" Display="Dynamic" />
        </td>
    </tr>
    <tr>
        <td>Failure subject</td>
        <td>
            <telerik:RadTextBox ID="rtbDefaultFailureSubject" runat="server" Width="300px" />
            <asp:RequiredFieldValidator ID="rfvFailureSubject" runat="server" ControlToValidate="rtbDefaultFailureSubject" ErrorMessage="Please enter the subject" CssClass="error" Display="Dynamic" />
        </td>
    </tr>
    <tr>
        <td>No task log in e-mails</td>
        <td><asp:CheckBox ID="cbNoTaskLog" runat="server" /></td>
    </tr>
    <tr>
        <td>Footer</td>
        <td><asp:TextBox ID="tbEmailFooter" runat="server" TextMode="MultiLine" Rows="3" Width="300px" /></td>
    </tr>
</table>
<asp:Button ID="btnSubmit" runat="server" Text="Save" OnClick="btnSubmit_Click" />
