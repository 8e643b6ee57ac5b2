/*
 * A wizard step that collects Active Directory connection settings, checks them against the
 * directory and saves them to the local machine registry. On construction the fields are filled
 * from earlier saved values, with the stored password decrypted. Next stays disabled until "Test
 * Directory Settings" shows that the service account belongs to Domain Admins or Account
 * Operators. Any edit to a field disables Next again. The form shares the wizard's previous form
 * through InstanceRef: Back hides this form and shows that one, while Cancel and a successful save
 * close both.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using AlviNor.DirectoryUpdate;

namespace AlviNor.DirectoryUpdate.DirectorySetting
{
	/// <summary>
	/// Summary description for ADSettings.
	/// </summary>
	public class ADSettings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel header;
		private System.Windows.Forms.Label formName;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label lblMsg;
		private System.Windows.Forms.Label lblSeviceAcct;
		private System.Windows.Forms.TextBox txtDomainName;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.ErrorProvider myErrorProvider;
		private System.Windows.Forms.TextBox txtDomainCtrl;
		private System.Windows.Forms.Label lblPwd;
		private System.Windows.Forms.TextBox txtPwd;
		private System.Windows.Forms.Label lblDomainName;
		private System.Windows.Forms.Label lblDomainCtrl;
		private System.Windows.Forms.Button btnTest;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.TextBox txtServiceAcct;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Form _parentForm = null;

		private string _orgName;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ADSettings(string orgName)		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Loads the saved values before _orgName is assigned; loading does not use _orgName,
			// so this order is harmless.
			GetDataFromRegistry();
      
			txtDomainCtrl.Focus();

			_orgName = orgName;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Must be set before Back, Cancel or a successful Next is used, because those handlers
		/// call _parentForm without a null check.
		/// </summary>
		public Form InstanceRef
		{
			get{ return _parentForm; }
			set{ _parentForm = value; }
		}
      

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ADSettings));
			this.header = new System.Windows.Forms.Panel();
			this.formName = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lblMsg = new System.Windows.Forms.Label();
			this.lblSeviceAcct = new System.Windows.Forms.Label();
			this.txtServiceAcct = new System.Windows.Forms.TextBox();
			this.lblPwd = new System.Windows.Forms.Label();
			this.txtPwd = new System.Windows.Forms.TextBox();
			this.lblDomainName = new System.Windows.Forms.Label();
			this.txtDomainName = new System.Windows.Forms.TextBox();
			this.txtDomainCtrl = new System.Windows.Forms.TextBox();
			this.lblDomainCtrl = new System.Windows.Forms.Label();
			this.btnTest = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.myErrorProvider = new System.Windows.Forms.ErrorProvider();
			this.btnBack = new System.Windows.Forms.Button();
			this.header.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// header
			// 
			this.header.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.header.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("header.BackgroundImage")));
			this.header.Controls.Add(this.formName);
			this.header.Location = new System.Drawing.Point(0, -8);
			this.header.Name = "header";
			this.header.Size = new System.Drawing.Size(640, 77);
			this.header.TabIndex = 0;
			// 
			// formName
			// 
			this.formName.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.formName.Location = new System.Drawing.Point(16, 24);
			this.formName.Name = "formName";
			this.formName.Size = new System.Drawing.Size(184, 23);
			this.formName.TabIndex = 0;
			this.formName.Text = "Directory Settings";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.lblMsg);
			this.groupBox1.Controls.Add(this.lblSeviceAcct);
			this.groupBox1.Controls.Add(this.txtServiceAcct);
			this.groupBox1.Controls.Add(this.lblPwd);
			this.groupBox1.Controls.Add(this.txtPwd);
			this.groupBox1.Controls.Add(this.lblDomainName);
			this.groupBox1.Controls.Add(this.txtDomainName);
			this.groupBox1.Controls.Add(this.txtDomainCtrl);
			this.groupBox1.Controls.Add(this.lblDomainCtrl);
			this.groupBox1.Controls.Add(this.btnTest);
			this.groupBox1.Controls.Add(this.panel2);
			this.groupBox1.Location = new System.Drawing.Point(-8, 64);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(664, 272);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			// 
			// lblMsg
			// 
			this.lblMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMsg.Location = new System.Drawing.Point(24, 16);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new System.Drawing.Size(456, 23);
			this.lblMsg.TabIndex = 0;
			this.lblMsg.Text = "Please enter the Active Directory information. All fields are required.";
			// 
			// lblSeviceAcct
			// 
			this.lblSeviceAcct.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSeviceAcct.Location = new System.Drawing.Point(24, 136);
			this.lblSeviceAcct.Name = "lblSeviceAcct";
			this.lblSeviceAcct.Size = new System.Drawing.Size(280, 15);
			this.lblSeviceAcct.TabIndex = 0;
			this.lblSeviceAcct.Text = "Service Account  [<domain>\\<user>]:";
			this.lblSeviceAcct.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtServiceAcct
			// 
			this.txtServiceAcct.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtServiceAcct.Location = new System.Drawing.Point(24, 160);
			this.txtServiceAcct.MaxLength = 256;
			this.txtServiceAcct.Name = "txtServiceAcct";
			this.txtServiceAcct.Size = new System.Drawing.Size(466, 20);
			this.txtServiceAcct.TabIndex = 3;
			this.txtServiceAcct.Text = "";
			this.txtServiceAcct.WordWrap = false;
			this.txtServiceAcct.Validating += new System.ComponentModel.CancelEventHandler(this.txtUserID_Validating);
			this.txtServiceAcct.TextChanged += new System.EventHandler(this.txtSetting_TextChanged);
			// 
			// lblPwd
			// 
			this.lblPwd.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblPwd.Location = new System.Drawing.Point(24, 184);
			this.lblPwd.Name = "lblPwd";
			this.lblPwd.Size = new System.Drawing.Size(275, 15);
			this.lblPwd.TabIndex = 0;
			this.lblPwd.Text = "Service Account Password::";
			this.lblPwd.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtPwd
			// 
			this.txtPwd.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtPwd.Location = new System.Drawing.Point(24, 208);
			this.txtPwd.MaxLength = 256;
			this.txtPwd.Name = "txtPwd";
			this.txtPwd.PasswordChar = '*';
			this.txtPwd.Size = new System.Drawing.Size(466, 20);
			this.txtPwd.TabIndex = 4;
			this.txtPwd.Text = "";
			this.txtPwd.WordWrap = false;
			this.txtPwd.TextChanged += new System.EventHandler(this.txtSetting_TextChanged);
			// 
			// lblDomainName
			// 
			this.lblDomainName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDomainName.Location = new System.Drawing.Point(24, 88);
			this.lblDomainName.Name = "lblDomainName";
			this.lblDomainName.Size = new System.Drawing.Size(280, 15);
			this.lblDomainName.TabIndex = 0;
			this.lblDomainName.Text = "DNS Domain Name:";
			this.lblDomainName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtDomainName
			// 
			this.txtDomainName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtDomainName.Location = new System.Drawing.Point(24, 112);
			this.txtDomainName.MaxLength = 256;
			this.txtDomainName.Name = "txtDomainName";
			this.txtDomainName.Size = new System.Drawing.Size(466, 20);
			this.txtDomainName.TabIndex = 2;
			this.txtDomainName.Text = "";
			this.txtDomainName.WordWrap = false;
			this.txtDomainName.TextChanged += new System.EventHandler(this.txtSetting_TextChanged);
			// 
			// txtDomainCtrl
			// 
			this.txtDomainCtrl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtDomainCtrl.Location = new System.Drawing.Point(24, 64);
			this.txtDomainCtrl.MaxLength = 256;
			this.txtDomainCtrl.Name = "txtDomainCtrl";
			this.txtDomainCtrl.Size = new System.Drawing.Size(466, 20);
			this.txtDomainCtrl.TabIndex = 1;
			this.txtDomainCtrl.Text = "";
			this.txtDomainCtrl.WordWrap = false;
			this.txtDomainCtrl.TextChanged += new System.EventHandler(this.txtSetting_TextChanged);
			// 
			// lblDomainCtrl
			// 
			this.lblDomainCtrl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDomainCtrl.Location = new System.Drawing.Point(24, 40);
			this.lblDomainCtrl.Name = "lblDomainCtrl";
			this.lblDomainCtrl.Size = new System.Drawing.Size(280, 15);
			this.lblDomainCtrl.TabIndex = 0;
			this.lblDomainCtrl.Text = "Domain Controller:";
			this.lblDomainCtrl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnTest
			// 
			this.btnTest.Location = new System.Drawing.Point(314, 240);
			this.btnTest.Name = "btnTest";
			this.btnTest.Size = new System.Drawing.Size(176, 23);
			this.btnTest.TabIndex = 5;
			this.btnTest.Text = "Test Directory Settings...";
			this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
			// 
			// panel2
			// 
			this.panel2.Location = new System.Drawing.Point(8, -32);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(496, 72);
			this.panel2.TabIndex = 8;
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(214, 344);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(85, 24);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnNext
			// 
			this.btnNext.Enabled = false;
			this.btnNext.Location = new System.Drawing.Point(398, 344);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(85, 24);
			this.btnNext.TabIndex = 6;
			this.btnNext.Text = "Next >";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// myErrorProvider
			// 
			this.myErrorProvider.ContainerControl = this;
			// 
			// btnBack
			// 
			this.btnBack.Location = new System.Drawing.Point(306, 344);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(85, 24);
			this.btnBack.TabIndex = 7;
			this.btnBack.Text = "< Back";
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// ADSettings
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(496, 381);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.header);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnCancel);
			this.Name = "ADSettings";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Directory Update";
			this.header.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void setFileWriteAccess(string strFile)
		{
			FileIOPermission f1 = new FileIOPermission(FileIOPermissionAccess.AllAccess,strFile);
			f1.SetPathList(FileIOPermissionAccess.AllAccess,strFile);
		}

		private bool inputNotValid(TextBox control, string message)
		{
			// Shows the message with this form as owner and moves focus to the bad field. It
			// always returns false, so callers can return its result directly as the validation
			// outcome.
			MessageBox.Show(this, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			control.Focus();
			return false;
		}

		private bool isURL(string strURL)
		{
			Regex objRegex = new Regex(@"^http[s]?\://[a-zA-Z0-9\-\.]+");
			if (objRegex.IsMatch(strURL)) 
				return true;
			else
				return false;
		}

		private bool isDomainLogin(string strLogin)
		{
			// (\w|\W) matches any character, so the pattern only requires at least one character,
			// a backslash, then at least one more. "corp\svc" passes, while "\svc" and "svc" fail.
			Regex objRegex = new Regex(@"^(\w|\W)+\\(\w|\W)+");
			if (objRegex.IsMatch(strLogin)) 
				return true;
			else
				return false;
		}

		private bool notAlphaNumeric(string strInput)
		{
			// True when the input contains any character other than a space, an ASCII letter, a
			// digit, an underscore or a hyphen.
			Regex objRegex = new Regex(@"[^ a-zA-Z0-9_-]");
			return objRegex.IsMatch(strInput);
		}

		private bool invalidChar(string strInput)
		{
			Regex objRegex = new Regex("['&]");
			return objRegex.IsMatch(strInput);
		}

		private bool InputValidated()
		{
			// Checks run in field order and stop at the first failure, so only one message appears
			// and focus lands on the earliest bad field.
			if (txtDomainCtrl.Text.Trim().Length < 1)
				return inputNotValid(txtDomainCtrl, "Domain Controller cannot be blank!");
			else if (txtDomainName.Text.Trim().Length < 1)
				return inputNotValid(txtDomainName, "DNS Domain Name cannot be blank!");
			else if (txtServiceAcct.Text.Trim().Length < 1)
				return inputNotValid(txtServiceAcct, "Service Account cannot be blank!");
			else if (!isDomainLogin(txtServiceAcct.Text.Trim()))
				return inputNotValid(txtServiceAcct, "Service Account format: <domain>\\<user>");
			else if (txtPwd.Text.Trim().Length < 1)
				return inputNotValid(txtPwd, "Service Account Password cannot be blank!");
			else
				return true;
		}

		private void txtUserID_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A blank account is skipped here and reported by InputValidated instead. The handler
			// shows the message and refocuses the field but leaves e.Cancel unset.
			if ((txtServiceAcct.Text.Trim().Length > 0) && !isDomainLogin(txtServiceAcct.Text.Trim()))
				inputNotValid(txtServiceAcct, "Service Account format: <domain>\\<user>");
		}

		private bool IsAdminUser(string groupNames)
		{
			bool _ret = false;

			// The input is a '|' separated list. An empty string splits into one empty entry,
			// which matches nothing, so the result is false.
			string[] groups = groupNames.Split('|');


			int len = groups.Length;
			if (len > 0)
			{
				for (int i=0;i<len;i++)
				{
					// The comparison ignores case through ToUpper, so "domain admins|Users"
					// returns true at the first entry.
					if (groups[i].ToUpper() == "DOMAIN ADMINS" || groups[i].ToUpper() == "ACCOUNT OPERATORS")
					{
						_ret = true;
						break;
					}
				}
			}

			return _ret;
		}

		private void GetDataFromRegistry()
		{
			try 
			{
				// The key is opened only to test whether settings were ever saved. The values
				// themselves are read through Utilities.GetRegistryValue.
				RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\AlviNor\DirectoryUpdate");


				if (regKey != null)
				{
					string encryptedPwd = "";
					string serviceAccount = "";
					string _pwd="";

					try
					{

						serviceAccount = Utilities.GetRegistryValue("ADUser");
						encryptedPwd = Utilities.GetRegistryValue("ADPwd");

						DataProtector dp1 = new DataProtector(DataProtector.Store.USE_MACHINE_STORE);

						if (encryptedPwd != "")
						{
							// The stored password is Base64 text. It is decoded, decrypted with
							// the machine store and read as UTF-8.
							byte[] _encByte = Convert.FromBase64String(encryptedPwd);
							_pwd = System.Text.Encoding.UTF8.GetString(dp1.Decrypt(_encByte, null));
						}
						else
							_pwd = "";


					}
					catch (Exception ex)
					{
						// A decryption failure is reported, but loading continues, so the domain
						// fields are still filled and the password stays empty.
						MessageBox.Show("Decryption: " + ex.Message + "\n" + ex.StackTrace);
					}

					txtDomainCtrl.Text = Utilities.GetRegistryValue("DomainController");
					txtDomainName.Text = Utilities.GetRegistryValue("DomainName");
					txtServiceAcct.Text = serviceAccount;
					  txtPwd.Text = _pwd;

				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Registry: " + ex.Message + "\n" + ex.StackTrace);
			}
		}

		/// <summary>
		/// WriteToRegistry shows its own message box on failure and returns false, so the wizard
		/// stays open after a failed save. Organization and InstallDate are stored encrypted, as is the
		/// password.
		/// </summary>
		private bool WriteToRegistry()
		{
			this.Cursor = Cursors.WaitCursor;

			string encryptedPwd="";

			string isoDateTime="";

			string encryptedOrg="";

			try 
			{
				// The password is stored as typed, as the test used it.
				encryptedPwd = Utilities.GetEncryptedString(txtPwd.Text);
				// The "s" format gives a sortable local timestamp such as yyyy-MM-ddTHH:mm:ss, and
				// it is encrypted like the other protected values.
				isoDateTime = Utilities.GetEncryptedString(DateTime.Now.ToString("s"));
				encryptedOrg = Utilities.GetEncryptedString(_orgName);

				RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\AlviNor\DirectoryUpdate",true);

				// Opened writable so existing values can be overwritten; the key is created on
				// first save.
				if (regKey == null)
					regKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\AlviNor\DirectoryUpdate");

				// Text values are trimmed before they are stored, which matches how InputValidated
				// checked them.
				regKey.SetValue("DomainController", txtDomainCtrl.Text.Trim());
				regKey.SetValue("DomainName", txtDomainName.Text.Trim());
				regKey.SetValue("ADUser", txtServiceAcct.Text.Trim());
				regKey.SetValue("ADPwd", encryptedPwd);
				regKey.SetValue("Organization", encryptedOrg);
				regKey.SetValue("InstallDate", isoDateTime);

				regKey.Close();
				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Registry: " + ex.Message);
				return false;
			}
			finally
			{
				// Restores the cursor on both the success path and the failure path.
				this.Cursor = Cursors.Default;
			}
		}

		private void btnTest_Click(object sender, System.EventArgs e)
		{
			string groupNames="";

			if (InputValidated())
			{
				try 
				{
					// The raw field text is passed untrimmed, the same text the save later writes.
					groupNames = ADHelper.GetGroupNames(txtDomainCtrl.Text, txtDomainName.Text, txtServiceAcct.Text, txtPwd.Text);

					if (IsAdminUser(groupNames))
					{
						MessageBox.Show(this, "Test completed successfully.", "Test Directory Settings", MessageBoxButtons.OK, MessageBoxIcon.Information);
						btnNext.Enabled = true;
					}
					else
					{
						MessageBox.Show(this, "Service Account must be a member of Domain Admins or Account Operators group!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
						btnNext.Enabled = false;
					}
				}
				catch (Exception ex)
				{
					// Matches the exception text exactly and reports it as a bad DNS domain name.
					// Any other error shows its own message.
					if (ex.Message == "A referral was returned from the server")
						MessageBox.Show(this, "DNS Domain name is invalid!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					else
						MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);

					btnNext.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Input is validated again before the save. An edit after a successful test disables Next
		/// until the next test.
		/// </summary>
		private void btnNext_Click(object sender, System.EventArgs e)
		{
			try 
			{
				if (InputValidated())
				{
					if (WriteToRegistry())
					{
						// This form closes first, then the previous wizard form, which ends the
						// wizard.
						Close();
						_parentForm.Close();
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message + "\n" + ex.StackTrace, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}


		}

		private void txtSetting_TextChanged(object sender, System.EventArgs e)
		{
			// Shared by all four text boxes, so any change, including the load from the registry
			// in the constructor, requires a new test.
			btnNext.Enabled = false;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
			_parentForm.Close();
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			// Hides rather than closes, so entered values are kept if this form is shown again.
			Hide();
			_parentForm.Show();
		}


	}
}
