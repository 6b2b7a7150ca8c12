<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Develop.TaskDetails" %>
<telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
        <table>
            <tr>
                <td>Name</td>
                <td><telerik:RadTextBox ID="rtbTaskName" runat="server" Width="400px" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lbTaskType" runat="server" Text="Type" /></td>
                <td><telerik:RadComboBox ID="rcbTaskType" runat="server" DataTextField="Name" DataValueField="Value" AutoPostBack="true" OnSelectedIndexChanged="rcbTaskType_SelectedIndexChanged" /></td>
            </tr>
            <tr>
                <td>
                    <asp:Label ID="lbContractName" runat="server" Text="Contract name" />
                    <asp:Label ID="lbExecutablePath" runat="server" Text="Executable path" />
                    <asp:Label ID="lbApiUrl" runat="server" Text="API URL" />
                </td>
                <td>
                    <telerik:RadTextBox ID="rtbContractName" runat="server" Width="400px" />
                    <telerik:RadTextBox ID="rtbExecutablePath" runat="server" Width="400px" />
                    <telerik:RadTextBox ID="rtbApiUrl" runat="server" Width="400px" />
                </td>
            </tr>
            <tr>
                <td>Description</td>
                <td><telerik:RadTextBox ID="rtbDescription" runat="server" TextMode="MultiLine" Rows="3" Width="400px" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="blCategory" runat="server" Text="Category" /></td>
                <td><telerik:RadComboBox ID="rcbCategory" runat="server" DataTextField="CategoryName" DataValueField="CategoryID" /></td>
            </tr>
            <tr>
                <td>Default priority</td>
                <td><telerik:RadComboBox ID="rcbDefaultPriority" runat="server" DataTextField="PriorityName" DataValueField="PriorityID" /></td>
            </tr>
            <tr>
                <td>Pooled</td>
                <td>
                    <asp:CheckBox ID="cbPooled" runat="server" AutoPostBack="true" OnCheckedChanged="cbPooled_CheckedChanged" />
                    Number of pools <telerik:RadNumericTextBox ID="rntbNumberOfPools" runat="server" Text="1" MinValue="1" NumberFormat-DecimalDigits="0" Enabled="false" Width="60px" />
                </td>
            </tr>
            <tr>
                <td>Machine to run</td>
                <td><telerik:RadTextBox ID="rtbMachineToRun" runat="server" Width="200px" /></td>
            </tr>
            <tr>
                <td>No task log</td>
                <td><asp:CheckBox ID="cbNoTaskLog" runat="server" /></td>
            </tr>
            <tr>
                <td>Custom e-mail subjects</td>
                <td><asp:CheckBox ID="cbCustomSubjects" runat="server" AutoPostBack="true" OnCheckedChanged="cbCustomSubjects_CheckedChanged" /></td>
            </tr>
            <tr>
                <td>Start subject</td>
                <td><telerik:RadTextBox ID="rtbEmailStartSubject" runat="server" Width="400px" Enabled="false" /></td>
            </tr>
            <tr>
                <td>Success subject</td>
                <td><telerik:RadTextBox ID="rtbEmailSuccessSubject" runat="server" Width="400px" Enabled="false" /></td>
            </tr>
            <tr>
                <td>Failure subject</td>
                <td><telerik:RadTextBox ID="rtbEmailFailureSubject" runat="server" Width="400px" Enabled="false" /></td>
            </tr>
            <tr>
                <td>E-mail footer</td>
                <td><asp:TextBox ID="tbEmailFooter" runat="server" TextMode="MultiLine" Rows="3" Width="400px" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label1" runat="server" Text="Custom run account" /></td>
                <td><asp:CheckBox ID="cbCustomAccount" runat="server" AutoPostBack="true" OnCheckedChanged="cbCustomAccount_CheckedChanged" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label2" runat="server" Text="Login" /></td>
                <td><telerik:RadTextBox ID="rtbLogin" runat="server" Width="200px" Enabled="false" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label3" runat="server" Text="Password" /></td>
                <td><asp:TextBox ID="rtbPassword" runat="server" TextMode="Password" Width="200px" Enabled="false" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label4" runat="server" Text="Domain" /></td>
                <td><telerik:RadTextBox ID="rtbDomain" runat="server" Width="200px" Enabled="false" /></td>
            </tr>
        </table>
        <p><asp:Label ID="lblError" runat="server" CssClass="error" /></p>
        <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    </ContentTemplate>
</asp:UpdatePanel>
