<%@ Page Language="C#" AutoEventWireup="false" Inherits="DirectoryUpdate.DialogBox" %>
<!DOCTYPE html>
<html>
<head>
	<title><%= pageTitle %></title>
</head>
<body>
	<form id="dialogForm" runat="server">
		<asp:Label id="lblMessage" runat="server" />
		<asp:Label id="lblErrorMsg" runat="server" />
		<p><input type="button" value="Close" onclick="window.close();" /></p>
	</form>
</body>
</html>
