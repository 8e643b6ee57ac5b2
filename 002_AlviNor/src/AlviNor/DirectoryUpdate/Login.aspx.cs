using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.DirectoryServices;

namespace AlviNor.DirectoryUpdate
{
	/// <summary>
	/// Summary description for Login.
	/// </summary>
	public class Login : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox txtUserName;
		protected System.Web.UI.WebControls.TextBox txtPassword;
		protected System.Web.UI.WebControls.Label lblError;
		protected System.Web.UI.WebControls.Label lblDomain;
		protected System.Web.UI.WebControls.Button btnLogIn;
		protected System.Web.UI.HtmlControls.HtmlTableRow rowDomain;
		protected System.Web.UI.HtmlControls.HtmlTableRow domain;
		protected System.Web.UI.WebControls.Label lblInvalid;
		protected System.Web.UI.WebControls.Label lblVersion;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		protected System.Web.UI.WebControls.Image imgLogo;

		/// <summary>
		/// Focus goes to the user name on first load, and to the password after a postback such as
		/// a failed attempt.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if (!Page.IsPostBack)
			{
				Utilities.SetFocus(txtUserName);
				try
				{
					InitializePage();
				}
				catch (Exception ex)
				{
					ShowErrorMsg(ex);
				}
			}
			else
				Utilities.SetFocus(txtPassword);
		}

		private void InitializePage()
		{
			Utilities.SetFocus(txtUserName);
			XmlDocument xml = new XmlDocument();
			XmlNode domainNode = null;

			xml.Load(Server.MapPath("AppSettings.xml"));
			imgLogo.ImageUrl = xml.SelectSingleNode("/settings/logoPath").InnerText;

			// Only the first label of the registry domain name is shown and used. For example,
			// "abc.def.ghi" gives "abc".
			string domain = Utilities.GetRegistryValue("DomainName");
			string[] nameArray = domain.Split('.');
			string domainName = nameArray[0];	
			this.lblDomain.Text = domainName;
			domainNode = xml.SelectSingleNode("/settings/domainName");
			// Only "NO", in any case, hides the row. The domain is still used for sign-in.
			if (domainNode.Attributes["visible"].Value.ToUpper() == "NO")
				rowDomain.Visible = false;
			lblVersion.Text = "Version: " + Utilities.GetVersion();
		}

		private void ShowErrorMsg(Exception exception)
		{
			string msg = "An error occured:<br><br>" + Server.HtmlEncode(exception.Message) + "<br><br>" +
				Server.HtmlEncode(exception.StackTrace);

			lblError.Text = msg;
		}

		private void btnLogIn_Click(object sender, System.EventArgs e)
		{
			string domain	 = lblDomain.Text;
			string username = txtUserName.Text.Trim();
			string password = txtPassword.Text;

			// A name in the form "a\b" overrides the domain, giving domain "a" and user "b".
			if (Utilities.IsDomainLogin(username))
			{
				string[] nameArray = username.Split('\\');
				domain = nameArray[0];
				username = nameArray[1];
			}
			
			try
			{							
				if (ADHelper.IsAuthenticated(domain, username, password))
				{
					// Create the authentication ticket
					FormsAuthenticationTicket authTicket = new FormsAuthenticationTicket(
						txtUserName.Text.Trim(),  //user id
						false,										 //not persistent
						30);									  //timeout (mins)

					// Now encrypt the ticket.
					string encryptedTicket = FormsAuthentication.Encrypt(authTicket);

					// Create a cookie and add the encrypted ticket to the
					// cookie as data.
					HttpCookie authCookie = new HttpCookie(FormsAuthentication.FormsCookieName, encryptedTicket);                
            
					// Add the cookie to the outgoing cookies collection.
					Response.Cookies.Add(authCookie);
					
					// Redirect the user to the originally requested page
					FormsAuthentication.RedirectFromLoginPage(username, false);
				}
				else
					lblInvalid.Text = "Invalid user name or password!  Please try again.";
			}
			catch(Exception ex)
			{
				ShowErrorMsg(ex);
			}
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnLogIn.Click += new System.EventHandler(this.btnLogIn_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
