using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;

namespace DirectoryUpdate
{
	/// <summary>
	/// Summary description for DialogBox.
	/// </summary>
	public class DialogBox : System.Web.UI.Page
	{
		#region FIELDS
		/// <summary>
		/// Each message loader sets it for its own request.
		/// </summary>
		protected string pageTitle = "";
		protected System.Web.UI.WebControls.Label lblErrorMsg;
		protected System.Web.UI.WebControls.Label lblMessage;
		#endregion
		#region EVENT HANDLERS
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!Page.IsPostBack )
			{
				// A request without Action throws. Values other than Help and Result leave both
				// labels empty.
				string action = Request.QueryString["Action"].ToString();

				switch(action)
				{
					case "Help":
						LoadHelpMessage();
						break;
					case "Result":
						LoadResultMessage();
						break;
				}
			}
		}
		#endregion
		#region METHODS
		private void LoadResultMessage()
		{
			pageTitle = "Update Result";
			lblMessage.Text = "You have successfully updated your information!";
		}

		private void LoadHelpMessage()
		{
			try
			{
				pageTitle = "Help - Directory Update";
				lblMessage.Text = this.GetHelpMessage();
			}
			catch (Exception ex)
			{
				lblErrorMsg.Text = "An error occured:<br><br>" + Server.HtmlEncode(ex.Message) + "<br><br>" + Server.HtmlEncode(ex.StackTrace);
			}			
		}

		/// <summary>
		/// Reads the settings file on every call. A missing helpMessage node throws, and
		/// LoadHelpMessage reports it.
		/// </summary>
		private string GetHelpMessage()
		{
			XmlDocument doc = new XmlDocument();
			XmlNode node		= null;
			doc.Load(Server.MapPath("AppSettings.xml"));
			node = doc.SelectSingleNode("/settings/helpMessage");
			
			return node.InnerText;
		}
		#endregion
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
