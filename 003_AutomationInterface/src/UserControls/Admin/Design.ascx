<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Admin.Design" %>
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<h2>Design</h2>
<p><asp:Label ID="lblMessage" runat="server" /></p>
<asp:Panel ID="PanelEmailConfig" runat="server">
    <table>
        <tr>
            <td>Skin</td>
            <td><telerik:RadComboBox ID="rcbSkin" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rcbSkin_SelectedIndexChanged" /></td>
        </tr>
        <tr>
            <td>Title image</td>
            <td>
                <asp:FileUpload ID="fuPicture" runat="server" />
                <asp:Button ID="btnUpload" runat="server" Text="Upload" OnClick="btnUpload_Click" />
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Image ID="ImageCustom" runat="server" AlternateText="Custom title image" /></td>
        </tr>
        <tr>
            <td>Use custom image</td>
            <td><asp:CheckBox ID="cbCustomTitleImage" runat="server" AutoPostBack="true" OnCheckedChanged="cbCustomTitleImage_CheckedChanged" /></td>
        </tr>
        <tr>
            <td>Title</td>
            <td>
                <telerik:RadTextBox ID="rtbTitle" runat="server" Width="300px" />
                <asp:LinkButton ID="lbApplyTitle" runat="server" Text="Apply" OnClick="lbApplyTitle_Click" />
            </td>
        </tr>
    </table>
</asp:Panel>
