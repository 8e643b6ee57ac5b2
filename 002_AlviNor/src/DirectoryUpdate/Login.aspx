<%@ Page Language="C#" AutoEventWireup="false" Inherits="AlviNor.DirectoryUpdate.Login" %>
<!DOCTYPE html>
<html>
<head>
	<title>Directory Update - Log in</title>
</head>
<body>
	<form id="loginForm" runat="server">
	<asp:Image id="imgLogo" runat="server" />
	<table>
		<tr>
			<td>User name:</td>
			<td><asp:TextBox id="txtUserName" runat="server" />
				<asp:RequiredFieldValidator id="RequiredFieldValidator1" runat="server" ControlToValidate="txtUserName" ErrorMessage="User name is required!" /></td>
		</tr>
		<tr>
			<td>Password:</td>
			<td><asp:TextBox id="txtPassword" runat="server" TextMode="Password" />
				<asp:RequiredFieldValidator id="RequiredFieldValidator2" runat="server" ControlToValidate="txtPassword" ErrorMessage="Password is required!" /></td>
		</tr>
		<tr id="rowDomain" runat="server">
			<td>Domain:</td>
			<td><asp:Label id="lblDomain" runat="server" /></td>
		</tr>
		<tr id="domain" runat="server">
			<td></td>
			<td><asp:Button id="btnLogIn" runat="server" Text="Log in" /></td>
		</tr>
	</table>
	<asp:Label id="lblInvalid" runat="server" />
	<asp:Label id="lblError" runat="server" />
	<p><asp:Label id="lblVersion" runat="server" /></p>
	</form>
</body>
</html>
