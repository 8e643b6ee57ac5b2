/*
 * Lets a signed-in user view and edit their own directory record, with the form laid out by
 * AppSettings.xml. On the first request Page_Load loads the settings into _xml, checks the
 * evaluation or licence state, hides or configures each section and field, and then fills the
 * controls from the user's directory entry found through ADHelper. The visibility each field gets
 * at that point is what later steps test: GetUserProperties and UpdateUserProperties read or write
 * a field only through the text box or list left visible. Update writes the editable sections back
 * in one commit, Reset re-reads the directory, and Log Out or Exit end the forms sign-in.
 */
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
	/// Summary description for _Default.
	/// </summary>
	public class _Default : System.Web.UI.Page
	{
		/// <summary>
		/// Static, so every instance of this page shares one value; each first-time load overwrites
		/// it with the settings' pageTitle.
		/// </summary>
		protected static string pageTitle = "";
		/// <summary>
		/// Length of the evaluation period, passed to Utilities.IsEvalExpired and
		/// Utilities.GetDaysRemaining together with the stored install date.
		/// </summary>
		const int EVAL_PERIOD = 10; //days
		/// <summary>
		/// Filled only by InitializePage, which runs on the first request alone; every method that
		/// queries it depends on running after that load in the same request.
		/// </summary>
		private XmlDocument _xml = new XmlDocument();
		/// <summary>
		/// Set at the start of every request, including postbacks, because Update and Reset look
		/// the user up again rather than keeping the search result between requests.
		/// </summary>
		private string _userName;

		protected System.Web.UI.WebControls.Button btnUpdate;
		protected System.Web.UI.WebControls.LinkButton linkLogOut;
		protected System.Web.UI.WebControls.Button btnExit;
		protected System.Web.UI.HtmlControls.HtmlGenericControl mainDiv;
		protected System.Web.UI.HtmlControls.HtmlGenericControl errorDiv;
		protected System.Web.UI.WebControls.Label FormLabel;
		protected System.Web.UI.WebControls.Label lblNote;
		protected System.Web.UI.HtmlControls.HtmlGenericControl mainBody;
		protected System.Web.UI.WebControls.Label lblError;
		protected System.Web.UI.WebControls.Button btnReset;
		protected System.Web.UI.WebControls.DropDownList ddlDepartment;
		protected System.Web.UI.WebControls.DropDownList ddlOffice;
		protected System.Web.UI.WebControls.DropDownList ddlCompany;
		protected System.Web.UI.WebControls.DropDownList ddlCity;
		protected System.Web.UI.WebControls.DropDownList ddlState;
		protected System.Web.UI.WebControls.DropDownList ddlCountry;
		protected System.Web.UI.WebControls.TextBox txtHomePhone;
		protected System.Web.UI.WebControls.TextBox txtFax;
		protected System.Web.UI.WebControls.TextBox txtMobile;
		protected System.Web.UI.WebControls.TextBox txtPager;
		protected System.Web.UI.WebControls.TextBox txtStreetAddress;
		protected System.Web.UI.WebControls.TextBox txtIpPhone;
		protected System.Web.UI.WebControls.Label lblDepartment;
		protected System.Web.UI.WebControls.Label lblOffice;
		protected System.Web.UI.WebControls.Label lblCompany;
		protected System.Web.UI.WebControls.Label lblFax;
		protected System.Web.UI.WebControls.Label lblHomePhone;
		protected System.Web.UI.WebControls.Label lblMobile;
		protected System.Web.UI.WebControls.Label lblPager;
		protected System.Web.UI.WebControls.Label lblIpPhone;
		protected System.Web.UI.WebControls.Label lblStreetAddress;
		protected System.Web.UI.WebControls.Label lblCity;
		protected System.Web.UI.WebControls.Label lblState;
		protected System.Web.UI.WebControls.Label lblCountry;
		protected System.Web.UI.WebControls.TextBox txtTitle;
		protected System.Web.UI.WebControls.Label lblTitle;
		protected System.Web.UI.WebControls.Label txtFirstName;
		protected System.Web.UI.WebControls.Label txtInitials;
		protected System.Web.UI.WebControls.Label txtLastName;
		protected System.Web.UI.WebControls.Label txtDisplayName;
		protected System.Web.UI.WebControls.Label txtUserName;
		protected System.Web.UI.WebControls.Label txtEmail;
		protected System.Web.UI.WebControls.Label lblFirstName;
		protected System.Web.UI.WebControls.Label lblLastName;
		protected System.Web.UI.WebControls.Label lblUserName;
		protected System.Web.UI.WebControls.Label lblInitials;
		protected System.Web.UI.WebControls.Label lblDisplayName;
		protected System.Web.UI.WebControls.Label lblEmail;
		protected System.Web.UI.WebControls.Image imgLogo;
		protected System.Web.UI.WebControls.Label lblLicenseInfo;
		protected System.Web.UI.WebControls.Label lblVersion;
		protected System.Web.UI.WebControls.Label lblEvaluation;
		protected System.Web.UI.WebControls.DropDownList ddlTitle;
		protected System.Web.UI.WebControls.TextBox txtDepartment;
		protected System.Web.UI.WebControls.TextBox txtOffice;
		protected System.Web.UI.WebControls.TextBox txtCompany;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divTelephones;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divOrganization;
		protected System.Web.UI.WebControls.Label lblOfficePhone;
		protected System.Web.UI.WebControls.TextBox txtOfficePhone;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spOfficePhone;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spFax;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spMobile;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spHomePhone;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spPager;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spIpPhone;
		protected System.Web.UI.WebControls.DropDownList ddlOfficePhone;
		protected System.Web.UI.WebControls.DropDownList ddlFax;
		protected System.Web.UI.WebControls.DropDownList ddlMobile;
		protected System.Web.UI.WebControls.DropDownList ddlHomePhone;
		protected System.Web.UI.WebControls.DropDownList ddlPager;
		protected System.Web.UI.WebControls.DropDownList ddlIpPhone;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spTitle;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spDepartment;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spOffice;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spCompany;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divAddress;
		protected System.Web.UI.WebControls.Label lblPoBox;
		protected System.Web.UI.WebControls.TextBox txtPoBox;
		protected System.Web.UI.WebControls.DropDownList ddlStreetAddress;
		protected System.Web.UI.WebControls.DropDownList ddlPoBox;
		protected System.Web.UI.WebControls.TextBox txtCity;
		protected System.Web.UI.WebControls.TextBox txtState;
		protected System.Web.UI.WebControls.Label lblZipCode;
		protected System.Web.UI.WebControls.TextBox txtZipCode;
		protected System.Web.UI.WebControls.DropDownList ddlZipCode;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spStreetAddress;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spPoBox;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spCity;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spState;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spZipCode;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spCountry;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divGeneral;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spFirstName;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spInitials;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spLastName;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spDisplayName;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spUserName;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spEmail;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spNote;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			try
			{
				// The name comes from the principal that Global.Application_AuthenticateRequest
				// builds from the decrypted forms ticket.
				_userName = this.User.Identity.Name;

				if (!Page.IsPostBack)
				{
					// Settings must be loaded before InitializeFields, which reads every section
					// and field node from _xml.
					InitializePage();
					if (IsValidVersion())
					{
						// Fields are configured before GetUserProperties because that method
						// decides which controls to fill from the visibility set here.
						InitializeFields();
						GetUserProperties();					
					}
					else
					{
						// When the evaluation has expired the form is never configured or filled,
						// and only the expiry message is shown.
						ShowExpirationMsg();
					}
				}
				
			}
			catch (Exception ex)
			{
				// Any failure, including a missing settings node or attribute, replaces the form
				// with the error panel.
				ShowErrorMsg(ex, "");
			}
		}

		/// <summary>
		/// The caller's message is inserted as given, while the exception text and stack trace are
		/// HTML-encoded; passing a null exception shows the message alone. In every case the main
		/// form is hidden and the error panel shown.
		/// </summary>
		private void ShowErrorMsg(Exception exception, string message)
		{
			string msg = "";

			msg = "An error occured:<br><br>" + message;

			if (exception != null)
				msg += Server.HtmlEncode(exception.Message) + "<br><br>" + Server.HtmlEncode(exception.StackTrace);
			
		    lblError.Text = msg;
			errorDiv.Visible = true;
			mainDiv.Visible = false;
		}

		private void ShowExpirationMsg()
		{
			// Reuses the error panel to show the expiry text, hiding the form in the same way
			// ShowErrorMsg does.
			lblEvaluation.Text = Utilities.GetExpirationMsg();
			errorDiv.Visible = true;
			mainDiv.Visible = false;
		}

		/// <summary>
		/// Returns false only for an evaluation install whose period has run out. The organization
		/// value is compared case-insensitively, so "Evaluation" and "EVALUATION" both take the
		/// evaluation branch; any other organization is treated as a licence holder and shown with
		/// the version.
		/// </summary>
		private bool IsValidVersion()
		{
			string org = "";
			string version = "";
			string installDate = "";
			bool valid = true;

			org = Utilities.GetEncRegistryValue("Organization");
			installDate = Utilities.GetEncRegistryValue("InstallDate");
			version = Utilities.GetVersion();			

			if (org.ToUpper() == "EVALUATION")
			{
				if (Utilities.IsEvalExpired(installDate, EVAL_PERIOD))
				{
					valid = false;				
				}
				else
				{
					// Valid evaluations still show how many days remain, computed from the same
					// install date and period.
					lblVersion.Text = "Evaluation Verion " + version + "<br>" +
						Utilities.GetDaysRemaining(installDate, EVAL_PERIOD) + " day(s) remaining";
				}
			}
			else 
			{
				lblLicenseInfo.Text	= "Licensed to: " + org;
				lblVersion.Text		= "Version: " + version;
			}

			

			return valid;
		}

		/// <summary>
		/// Reads page title, logo, form title and the optional note from the settings, and hooks
		/// the Update button to the client-side OpenResultDialog function.
		/// </summary>
		private void InitializePage()
		{
			_xml.Load(Server.MapPath("AppSettings.xml"));
			pageTitle				= _xml.SelectSingleNode("/settings/pageTitle").InnerText;
			imgLogo.ImageUrl		= _xml.SelectSingleNode("/settings/logoPath").InnerText;
			FormLabel.Text			= _xml.SelectSingleNode("/settings/formTitle").InnerText;
			XmlNode noteNode		= _xml.SelectSingleNode("/settings/noteMessage");
			// The note shows only when its visible attribute is "YES" in any letter case;
			// otherwise its whole span is hidden.
			if (noteNode.Attributes["visible"].Value.ToUpper() == "YES")
				lblNote.Text = noteNode.InnerText;
			else
				spNote.Visible = false;

			errorDiv.Visible = false;
			btnUpdate.Attributes.Add("onclick","OpenResultDialog()");
		}

		/// <summary>
		/// Each block runs only if its section is displayed, so fields inside a hidden section keep
		/// their default visibility and are not configured.
		/// </summary>
		private void InitializeFields()
		{			
			if (InitializeSection(divGeneral, "general"))
			{
				// General 
				InitializeGeneralField(spFirstName, lblFirstName, "general/firstName");
				InitializeGeneralField(spInitials, lblInitials, "general/initials");
				InitializeGeneralField(spLastName, lblLastName, "general/lastName");
				InitializeGeneralField(spDisplayName, lblDisplayName, "general/displayName");
				InitializeGeneralField(spUserName, lblUserName, "general/userName");
				InitializeGeneralField(spEmail, lblEmail, "general/email");
			}

			if (InitializeSection(divOrganization, "organization"))
			{
				// Organizational Info
  				InitializeField(spTitle, lblTitle, txtTitle, ddlTitle, "organization/title");
				InitializeField(spDepartment, lblDepartment, txtDepartment, ddlDepartment, "organization/department");
				InitializeField(spOffice, lblOffice, txtOffice, ddlOffice, "organization/office");
				InitializeField(spCompany, lblCompany, txtCompany, ddlCompany, "organization/company");
			}

			if (InitializeSection(divTelephones, "telephones"))
			{
				// Telephone & Fax
				InitializeField(spOfficePhone, lblOfficePhone, txtOfficePhone, ddlOfficePhone, "telephones/officePhone");
				InitializeField(spFax, lblFax, txtFax, ddlFax, "telephones/fax");
				InitializeField(spMobile, lblMobile, txtMobile, ddlMobile, "telephones/mobile");
				InitializeField(spHomePhone, lblHomePhone, txtHomePhone, ddlHomePhone, "telephones/homePhone");
				InitializeField(spPager, lblPager, txtPager, ddlPager, "telephones/pager");
				InitializeField(spIpPhone, lblIpPhone, txtIpPhone, ddlIpPhone, "telephones/ipPhone");
			}

			if (InitializeSection(divAddress, "address"))
			{
				// Address
				InitializeField(spStreetAddress, lblStreetAddress, txtStreetAddress, ddlStreetAddress, "address/streetAddress");
				InitializeField(spPoBox, lblPoBox, txtPoBox, ddlPoBox, "address/postOfficeBox");
				InitializeField(spCity, lblCity, txtCity, ddlCity, "address/city");
				InitializeField(spState, lblState, txtState, ddlState, "address/stateOrProvince");
				InitializeField(spZipCode, lblZipCode, txtZipCode, ddlZipCode, "address/zipOrPostalCode");
				// Country is handled separately because its options carry a code attribute used as
				// the item value.
				InitializeCountryField();			
			}
		}

		/// <summary>
		/// Hides a section only when visible is "NO" in any letter case; any other value, including
		/// an empty one, leaves it displayed. A missing node or attribute throws a
		/// NullReferenceException.
		/// </summary>
		private bool InitializeSection(HtmlGenericControl div, string section)
		{
			string visible			= "";
			bool	displayed		= true;
			XmlNode divNode			= _xml.SelectSingleNode("/settings/directory/" + section);

			visible	= divNode.Attributes["visible"].Value.ToUpper();
			if (visible == "NO")
			{
				div.Visible	= false;
				displayed	= false;
			}

			return displayed;
		}

		/// <summary>
		/// Unlike sections, a field shows only when visible is "YES"; any other value hides it. A
		/// shown field uses a drop-down when type is "DROPDOWN" and a text box for any other type,
		/// and the unused control is hidden.
		/// </summary>
		private void InitializeField(HtmlGenericControl span, Label label, TextBox text, DropDownList list, string field)
		{
			string visible		= "";
			string type			= "";
			XmlNode fieldNode	= _xml.SelectSingleNode("/settings/directory/" + field);

			visible	= fieldNode.Attributes["visible"].Value.ToUpper();
			if (visible == "YES")			
			{
				type = fieldNode.Attributes["type"].Value.ToUpper();
				if (type == "DROPDOWN")
				{
					text.Visible		= false;
					// The list is filled even when it is disabled, so the user still sees the
					// stored value selected.
					list.Enabled		= IsEnable(field);
					PopulateList(list, field);
				}
				else
				{
					list.Visible		= false;
					text.Enabled		= IsEnable(field);
				}
	
				label.Text = SetLabel(field);
			}
			else
			{
				// Hiding both inputs as well as the span makes GetUserProperty and
				// UpdateUserProperty skip the field entirely, so its directory value is neither
				// read nor written.
				span.Visible	= false;
				text.Visible	= false;
				list.Visible	= false;
			}
		}

		/// <summary>
		/// General fields only get a label or are hidden; their values are shown in labels and
		/// UpdateUserProperties never writes them back.
		/// </summary>
		private void InitializeGeneralField(HtmlGenericControl span, Label label, string field)
		{
			string visible		= "";
			XmlNode fieldNode	= _xml.SelectSingleNode("/settings/directory/" + field);

			visible	= fieldNode.Attributes["visible"].Value.ToUpper();
			if (visible == "YES")			
				label.Text = SetLabel(field);
			else
				span.Visible = false;						
		}
		
		private void InitializeCountryField()
		{
			string visible		= "";
			XmlNode fieldNode	= _xml.SelectSingleNode("/settings/directory/address/country");

			visible	= fieldNode.Attributes["visible"].Value.ToUpper();
			if (visible == "YES")
			{
				lblCountry.Text				= SetLabel("address/country");
				ddlCountry.Enabled			= IsEnable("address/country");
				// A blank first entry lets an unset country match index 0 and lets the user clear
				// the value.
				ddlCountry.Items.Add(new ListItem("", ""));
				// Each child node becomes one option, shown by its text with its code attribute as
				// the value that is stored.
				foreach (XmlNode item in fieldNode)
					ddlCountry.Items.Add(new ListItem(item.InnerText, item.Attributes["code"].Value));
			}
			else
				spCountry.Visible = false;			
		}

		/// <summary>
		/// Items are appended, and this runs only from InitializeFields on the first request; Reset
		/// does not call it, so the lists are not doubled.
		/// </summary>
		private void PopulateList(DropDownList list, string field)
		{			
			XmlNode node;
			ListItem newItem;

			// add an emptry entry in this case since AD does NOT allow removal of a value
			// it must be replaced with an empty string.
			newItem = new ListItem("","");
			list.Items.Add(newItem);

			node = _xml.SelectSingleNode("/settings/directory/" + field);			
			foreach (XmlNode option in node)
			{
				// Text and value are the same here, so the stored directory value is the option
				// text itself.
				newItem = new ListItem(option.InnerText, option.InnerText);
				list.Items.Add(newItem);
			}
		}

		/// <summary>
		/// Appends a colon to the field's label attribute; for example, a label of "Office" becomes
		/// "Office:".
		/// </summary>
		private string SetLabel(string field)
		{
			string label	= "";
			XmlNode node	= _xml.SelectSingleNode("/settings/directory/" + field);
			label			= node.Attributes["label"].Value + ":";

			return label;
		}

		/// <summary>
		/// Only an editable value of "NO" in any letter case disables the control; any other value
		/// leaves it enabled.
		/// </summary>
		private bool IsEnable(string field)
		{
			bool state		= true;
			XmlNode node	= _xml.SelectSingleNode("/settings/directory/" + field);

			if (node.Attributes["editable"].Value.ToUpper() == "NO")
				state = false;						

			return state;
		}

		/// <summary>
		/// Maps each shown field to its directory attribute: "SN" is the surname, "l" the city,
		/// "st" the state or province and "c" the country code. Sections hidden in the settings are
		/// skipped.
		/// </summary>
		private void GetUserProperties()
		{
			SearchResult result;			
		
			result = ADHelper.GetUser(_userName);

			if (result != null)
			{
				// General values go into read-only labels rather than inputs.
				if (divGeneral.Visible)
				{
					txtUserName.Text			= ADHelper.GetProperty(result, "samAccountName");
					txtDisplayName.Text		= ADHelper.GetProperty(result, "displayName");
					txtLastName.Text			= ADHelper.GetProperty(result, "SN");
					txtFirstName.Text			= ADHelper.GetProperty(result, "givenName");
					txtInitials.Text			= ADHelper.GetProperty(result, "initials");
					txtEmail.Text			= ADHelper.GetProperty(result, "mail");
				}

				if (divOrganization.Visible)
				{
					GetUserProperty(result, "title", txtTitle, ddlTitle);
					GetUserProperty(result, "department", txtDepartment, ddlDepartment);
					GetUserProperty(result, "physicalDeliveryOfficeName", txtOffice, ddlOffice);
					GetUserProperty(result, "company", txtCompany, ddlCompany);
				}

				if (divTelephones.Visible)
				{
					GetUserProperty(result, "telephoneNumber", txtOfficePhone, ddlOfficePhone);
					GetUserProperty(result, "facsimileTelephoneNumber", txtFax, ddlFax);	
					GetUserProperty(result, "homePhone", txtHomePhone, ddlHomePhone);
					GetUserProperty(result, "mobile",txtMobile, ddlMobile);
					GetUserProperty(result, "pager", txtPager, ddlPager);	
					GetUserProperty(result, "ipPhone",txtIpPhone, ddlIpPhone);
				}

				if (divAddress.Visible)
				{
					GetUserProperty(result, "streetAddress", txtStreetAddress, ddlStreetAddress);	
					GetUserProperty(result, "postOfficeBox", txtPoBox, ddlPoBox);
					GetUserProperty(result, "l", txtCity, ddlCity);
					GetUserProperty(result, "st", txtState, ddlState);
					GetUserProperty(result, "postalCode", txtZipCode, ddlZipCode);
					// The country list is matched against the "c" attribute and the option codes.
					if (spCountry.Visible)
						SetDropDownList(result, "c", ddlCountry);
				}
			}
			else
				ShowErrorMsg(null, "Unable to retrieve your directory information!");
		}
		
		/// <summary>
		/// Fills whichever control InitializeField left visible; if neither is visible the field is
		/// left untouched.
		/// </summary>
		private void GetUserProperty(SearchResult result, string property, 
			TextBox text, DropDownList list)
		{
			if (text.Visible)
				text.Text = ADHelper.GetProperty(result, property);
			else if (list.Visible)
				SetDropDownList(result, property, list);
		}

		/// <summary>
		/// Matching ignores case, so a stored value differing from an option only in letter case
		/// still selects it. An empty stored value matches the blank first entry. When nothing
		/// matches, the selection is left as it was, normally the blank entry after a fresh fill.
		/// </summary>
		private void SetDropDownList(SearchResult result, string property, DropDownList list)
		{
			string val = ADHelper.GetProperty(result, property).ToUpper();
	
			for (int i = 0; i < list.Items.Count; i++)
			{
				if (list.Items[i].Value.ToUpper() == val)
				{
					list.SelectedIndex = i;
					break;
				}
			}
		}

		/// <summary>
		/// Fetches the entry again, sets every shown field, and commits all of them in one
		/// CommitChanges call, so nothing is saved before the end. The general section is not
		/// written, and the using block disposes the entry afterwards.
		/// </summary>
		private void UpdateUserProperties()
		{
			SearchResult result;	

			result = ADHelper.GetUser(_userName);
			
			if (result != null)
			{
				using (DirectoryEntry entry = result.GetDirectoryEntry())
				{
					if (divOrganization.Visible)
					{
						UpdateUserProperty(entry, "title", txtTitle, ddlTitle);
						UpdateUserProperty(entry, "department", txtDepartment, ddlDepartment);
						UpdateUserProperty(entry, "physicalDeliveryOfficeName", txtOffice, ddlOffice);
						UpdateUserProperty(entry, "company", txtCompany, ddlCompany);
					}

					if (divTelephones.Visible)
					{
						UpdateUserProperty(entry, "telephoneNumber", txtOfficePhone, ddlOfficePhone);
						UpdateUserProperty(entry, "facsimileTelephoneNumber", txtFax, ddlFax);	
						UpdateUserProperty(entry, "homePhone", txtHomePhone, ddlHomePhone);
						UpdateUserProperty(entry, "mobile",txtMobile, ddlMobile);
						UpdateUserProperty(entry, "pager", txtPager, ddlPager);	
						UpdateUserProperty(entry, "ipPhone",txtIpPhone, ddlIpPhone);
					}

					if (divAddress.Visible)
					{
						UpdateUserProperty(entry, "streetAddress",txtStreetAddress, ddlStreetAddress);	
						UpdateUserProperty(entry, "postOfficeBox", txtPoBox, ddlPoBox);
						UpdateUserProperty(entry, "l", txtCity, ddlCity);
						UpdateUserProperty(entry, "st", txtState, ddlState);
						UpdateUserProperty(entry, "postalCode", txtZipCode, ddlZipCode);
						// The country is written as the selected option's code, taken from the
						// list's values.
						if (spCountry.Visible)
							ADHelper.SetProperty(entry, "c", ddlCountry.SelectedValue);
					}

					entry.CommitChanges();
				}
			}
			else
				ShowErrorMsg(null, "Unable to update your directory information!");
		}

		/// <summary>
		/// Text box values are trimmed before they are written; a list writes its selected value,
		/// and the blank entry writes an empty string.
		/// </summary>
		private void UpdateUserProperty(DirectoryEntry entry, string property,
			TextBox text, DropDownList list)
		{
			if (text.Visible)
				ADHelper.SetProperty(entry, property, text.Text.Trim());
			else if (list.Visible)
				ADHelper.SetProperty(entry, property, list.SelectedValue);			
		}
		
		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit so the Load and button handlers are attached
		/// before those events are raised.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			this.InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.linkLogOut.Click += new System.EventHandler(this.linkLogOut_Click);
			this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		#endregion

		/// <summary>
		/// Clears the forms sign-in and then redirects to the referring page, or to this page's own
		/// URL when there is no referrer. Passing true ends the current response at the redirect.
		/// </summary>
		private void SignOut()
		{
			FormsAuthentication.SignOut();
			Response.Redirect(Request.UrlReferrer == null ? Request.RawUrl : Request.UrlReferrer.ToString(), true);
		}

		private void btnUpdate_Click(object sender, System.EventArgs e)
		{
			try
			{
				UpdateUserProperties();	
			}
			catch(Exception ex)
			{
				// Only this exact exception message is replaced by a friendlier permissions note;
				// any other failure shows its full message and stack trace.
				if (ex.Message == "General access denied error")
					ShowErrorMsg(null, "Directory Update does not have permissions to " +
						"update this user account.");
				else
					ShowErrorMsg(ex, "");
			}
		}

		/// <summary>
		/// Re-reads the user's directory values into the current controls, discarding unsaved
		/// edits; field layout and list options are not rebuilt.
		/// </summary>
		private void btnReset_Click(object sender, System.EventArgs e)
		{
			try
			{
				GetUserProperties();				
			}
			catch(Exception ex)
			{
				ShowErrorMsg(ex, "");
			}
		}

		/// <summary>
		/// Log Out and Exit both end the session the same way.
		/// </summary>
		private void linkLogOut_Click(object sender, System.EventArgs e)
		{
			this.SignOut();
		}

		private void btnExit_Click(object sender, System.EventArgs e)
		{
			this.SignOut();
		}

	}
}
