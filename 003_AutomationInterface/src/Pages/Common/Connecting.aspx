<%@ Page Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Common.Connecting" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Connecting...</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>Connecting...</p>
    </form>
</body>
</html>
