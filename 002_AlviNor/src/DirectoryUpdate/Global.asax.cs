using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Security.Principal;
using System.Web.Security;

namespace DirectoryUpdate
{
	/// <summary>
	/// Summary description for Global.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		private System.ComponentModel.IContainer components = null;

		public Global()
		{
			InitializeComponent();
		}	

		protected void Application_Start(Object sender, EventArgs e)
		{

		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{

		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Rebuilds Context.User from the forms cookie on each request, so pages see the signed-in
		/// name through User.Identity. A missing or undecryptable cookie leaves the request
		/// unauthenticated.
		/// </summary>
		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{
			// Extract the forms authentication cookie
			string cookieName = FormsAuthentication.FormsCookieName;
			HttpCookie authCookie = Context.Request.Cookies[cookieName];

			if (authCookie == null)
				return;			
			
			// Get the forms authentication ticket
			FormsAuthenticationTicket authTicket = null;
			try
			{
				authTicket = FormsAuthentication.Decrypt(authCookie.Value);
			}
			catch(Exception ex)
			{
				System.Diagnostics.Debug.WriteLine("Debug :: WebUpdate.Global.Application_OnAuthenticateRequest - decrypt cookie exception; ex= " + ex.Message);
				return;
			}
			
			if (authTicket == null)
				return;

			// Retrieve the roles
			string[] roles = authTicket.UserData.Split(new char[] {'|'});			
			
			// Create the forms authentication identity
			FormsIdentity id = new FormsIdentity(authTicket);				
				
			// Create the IPrincipal object and assign to the current user
			GenericPrincipal principal = new GenericPrincipal(id, roles);
			Context.User = principal;			
		}

		protected void Application_Error(Object sender, EventArgs e)
		{

		}

		protected void Session_End(Object sender, EventArgs e)
		{

		}

		protected void Application_End(Object sender, EventArgs e)
		{

		}
		
		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
