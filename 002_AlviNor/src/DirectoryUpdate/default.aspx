<%@ Page Language="C#" AutoEventWireup="false" Inherits="AlviNor.DirectoryUpdate._Default" %>
<!DOCTYPE html>
<html>
<head>
	<title><%= pageTitle %></title>
	<script type="text/javascript">
		function OpenResultDialog()
		{
			window.open("DialogBox.aspx?Action=Result", "Result", "width=400,height=200");
		}
	</script>
</head>
<body id="mainBody" runat="server">
	<form id="mainForm" runat="server">
	<p>
		<asp:Image id="imgLogo" runat="server" />
		<asp:Label id="FormLabel" runat="server" />
		<asp:Label id="lblLicenseInfo" runat="server" />
		<asp:Label id="lblVersion" runat="server" />
		<a href="DialogBox.aspx?Action=Help" target="Help">Help</a>
		<asp:LinkButton id="linkLogOut" runat="server" Text="Log out" CausesValidation="false" />
	</p>
	<div id="errorDiv" runat="server">
		<asp:Label id="lblError" runat="server" />
		<asp:Label id="lblEvaluation" runat="server" />
	</div>
	<div id="mainDiv" runat="server">
		<div id="divGeneral" runat="server">
			<span id="spFirstName" runat="server"><asp:Label id="lblFirstName" runat="server" /> <asp:Label id="txtFirstName" runat="server" /><br /></span>
			<span id="spInitials" runat="server"><asp:Label id="lblInitials" runat="server" /> <asp:Label id="txtInitials" runat="server" /><br /></span>
			<span id="spLastName" runat="server"><asp:Label id="lblLastName" runat="server" /> <asp:Label id="txtLastName" runat="server" /><br /></span>
			<span id="spDisplayName" runat="server"><asp:Label id="lblDisplayName" runat="server" /> <asp:Label id="txtDisplayName" runat="server" /><br /></span>
			<span id="spUserName" runat="server"><asp:Label id="lblUserName" runat="server" /> <asp:Label id="txtUserName" runat="server" /><br /></span>
			<span id="spEmail" runat="server"><asp:Label id="lblEmail" runat="server" /> <asp:Label id="txtEmail" runat="server" /><br /></span>
		</div>
		<div id="divOrganization" runat="server">
			<span id="spTitle" runat="server"><asp:Label id="lblTitle" runat="server" /> <asp:TextBox id="txtTitle" runat="server" /><asp:DropDownList id="ddlTitle" runat="server" /><br /></span>
			<span id="spDepartment" runat="server"><asp:Label id="lblDepartment" runat="server" /> <asp:TextBox id="txtDepartment" runat="server" /><asp:DropDownList id="ddlDepartment" runat="server" /><br /></span>
			<span id="spOffice" runat="server"><asp:Label id="lblOffice" runat="server" /> <asp:TextBox id="txtOffice" runat="server" /><asp:DropDownList id="ddlOffice" runat="server" /><br /></span>
			<span id="spCompany" runat="server"><asp:Label id="lblCompany" runat="server" /> <asp:TextBox id="txtCompany" runat="server" /><asp:DropDownList id="ddlCompany" runat="server" /><br /></span>
		</div>
		<div id="divTelephones" runat="server">
			<span id="spOfficePhone" runat="server"><asp:Label id="lblOfficePhone" runat="server" /> <asp:TextBox id="txtOfficePhone" runat="server" /><asp:DropDownList id="ddlOfficePhone" runat="server" /><br /></span>
			<span id="spFax" runat="server"><asp:Label id="lblFax" runat="server" /> <asp:TextBox id="txtFax" runat="server" /><asp:DropDownList id="ddlFax" runat="server" /><br /></span>
			<span id="spMobile" runat="server"><asp:Label id="lblMobile" runat="server" /> <asp:TextBox id="txtMobile" runat="server" /><asp:DropDownList id="ddlMobile" runat="server" /><br /></span>
			<span id="spHomePhone" runat="server"><asp:Label id="lblHomePhone" runat="server" /> <asp:TextBox id="txtHomePhone" runat="server" /><asp:DropDownList id="ddlHomePhone" runat="server" /><br /></span>
			<span id="spPager" runat="server"><asp:Label id="lblPager" runat="server" /> <asp:TextBox id="txtPager" runat="server" /><asp:DropDownList id="ddlPager" runat="server" /><br /></span>
			<span id="spIpPhone" runat="server"><asp:Label id="lblIpPhone" runat="server" /> <asp:TextBox id="txtIpPhone" runat="server" /><asp:DropDownList id="ddlIpPhone" runat="server" /><br /></span>
		</div>
		<div id="divAddress" runat="server">
			<span id="spStreetAddress" runat="server"><asp:Label id="lblStreetAddress" runat="server" /> <asp:TextBox id="txtStreetAddress" runat="server" /><asp:DropDownList id="ddlStreetAddress" runat="server" /><br /></span>
			<span id="spPoBox" runat="server"><asp:Label id="lblPoBox" runat="server" /> <asp:TextBox id="txtPoBox" runat="server" /><asp:DropDownList id="ddlPoBox" runat="server" /><br /></span>
			<span id="spCity" runat="server"><asp:Label id="lblCity" runat="server" /> <asp:TextBox id="txtCity" runat="server" /><asp:DropDownList id="ddlCity" runat="server" /><br /></span>
			<span id="spState" runat="server"><asp:Label id="lblState" runat="server" /> <asp:TextBox id="txtState" runat="server" /><asp:DropDownList id="ddlState" runat="server" /><br /></span>
			<span id="spZipCode" runat="server"><asp:Label id="lblZipCode" runat="server" /> <asp:TextBox id="txtZipCode" runat="server" /><asp:DropDownList id="ddlZipCode" runat="server" /><br /></span>
			<span id="spCountry" runat="server"><asp:Label id="lblCountry" runat="server" /> <asp:DropDownList id="ddlCountry" runat="server" /><br /></span>
		</div>
		<span id="spNote" runat="server"><asp:Label id="lblNote" runat="server" /><br /></span>
		<asp:Button id="btnUpdate" runat="server" Text="Update" />
		<asp:Button id="btnReset" runat="server" Text="Reset" />
	</div>
	<asp:Button id="btnExit" runat="server" Text="Exit" CausesValidation="false" />
	</form>
</body>
</html>
