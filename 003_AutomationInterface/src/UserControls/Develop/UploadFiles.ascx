<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Develop.UploadFiles" %>
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<p>Task files (catalog dlls and the files they need) to load into the category; the service's Load Task Files task installs them.</p>
<telerik:RadUpload ID="RadUploadDll" runat="server" />
<p>
    <asp:Button ID="btnUpload" runat="server" Text="Upload" OnClick="btnUpload_Click" />
    <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
</p>
