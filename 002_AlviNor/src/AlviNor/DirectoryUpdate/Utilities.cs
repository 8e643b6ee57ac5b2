using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Win32;
using System.Web.Security;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace AlviNor.DirectoryUpdate
{
	public class Utilities
	{
        private const string SALT = "SALT_PLACEHOLDER";

        /// <summary>
        /// Upper-casing first makes the hash case-insensitive, so "abc" and "ABC" give the same hex
        /// digest.
        /// </summary>
        public static string CreateHashedKey(string key)
        {
           // Addition 'salt' to key
           string x = key.ToUpper() + SALT;

           // hash the Key
           string y = FormsAuthentication.HashPasswordForStoringInConfigFile(x, "MD5");

           return y;
        }

        /// <summary>
        /// Output is Base64 so it can be stored as registry text; GetEncRegistryValue reverses each
        /// step in opposite order.
        /// </summary>
        public static string GetEncryptedString(string input)
        {
            byte[] clearText;
			string output = "";
			
			DataProtector prot = new DataProtector(DataProtector.Store.USE_MACHINE_STORE);	
			clearText = System.Text.Encoding.UTF8.GetBytes(input);
			output = Convert.ToBase64String(prot.Encrypt(clearText, null));

			return output;
        }

        public static string GetEncRegistryValue(string key)
        {
			string output = "";
			string encVal = GetRegistryValue(key);
			
			
			DataProtector prot = new DataProtector(DataProtector.Store.USE_MACHINE_STORE);	
			Byte[] cipherText = Convert.FromBase64String(encVal);
			output = System.Text.Encoding.UTF8.GetString(prot.Decrypt(cipherText, null));
			
            return output;
        }

        /// <summary>
        /// Reads from HKLM\SOFTWARE\AlviNor\DirectoryUpdate; if a subkey or the value is absent,
        /// the calls throw, but the finally block still closes whatever keys were opened.
        /// </summary>
        public static string GetRegistryValue(string Key)
        { 
            RegistryKey rootKey = Registry.LocalMachine.OpenSubKey("SOFTWARE");
            RegistryKey softKey = null;
            RegistryKey appKey = null;
            string retVal;

            try
            {
                softKey = rootKey.OpenSubKey("AlviNor");
                appKey = softKey.OpenSubKey("DirectoryUpdate");

                retVal = appKey.GetValue(Key).ToString();
            }
            finally
            {
                if (appKey != null)
                    appKey.Close();
                if (softKey != null)
                    softKey.Close();
                rootKey.Close();
            }

            return retVal;
        }
		
		/// <summary>
		/// Needs at least one character, a backslash, then at least one more: "CORP\jo" matches,
		/// "jo" does not.
		/// </summary>
		public static bool IsDomainLogin(string userName)
		{
			Regex RegExp = new Regex(@"^(\w|\W)+\\(\w|\W)+");
			if (RegExp.IsMatch(userName))
				return (true);
			else
				return(false);
		}

		public static void SetFocus(Control control) 
		{
		   if( control.Page == null )
  			  throw new ArgumentException("The Control must be added to a Page before you can set the IntialFocus to it.");

		   if( control.Page.Request.Browser.JavaScript )
		   {
				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				sb.Append("\n<SCRIPT LANGUAGE='JavaScript'>\n");
				sb.Append("<!--\n");
				sb.Append("function SetFocus()\n");
				sb.Append("{\n");
				sb.Append("   document.");
				// Climbs the parent chain to the enclosing form, whose client ID prefixes the
				// element lookup in script.
				Control p = control.Parent;
				while( ! (p is System.Web.UI.HtmlControls.HtmlForm) )
				   p = p.Parent;
				sb.Append(p.ClientID);
				sb.Append("['");
				sb.Append(control.UniqueID);

				// Radio lists render one element per item, so the selected item's index is
				// appended; with the third item selected this gives "_2", with none "_0".
				if( control is RadioButtonList )
				{
				   string id = "_0";
				   int i = 0;
				   foreach(ListItem liCurr in (control as RadioButtonList).Items)
				   {
					  if( liCurr.Selected )
					  {
						 id = "_" + i.ToString();
						 break;
					  }
					  i++;
				   }
				   sb.Append(id);
				}
				if( control is CheckBoxList )
				   sb.Append("_0");

				sb.Append("'].focus();\n");
				sb.Append("}\n");
 
   			 // With smart navigation, focus is set after a 500 ms delay instead of on window load.
   			 if( control.Page.SmartNavigation )
					 sb.Append("window.setTimeout(SetFocus, 500);\n");
			 else 
					 sb.Append("window.onload = SetFocus;\n");

				sb.Append("// -->\n");
				sb.Append("</SCRIPT>");
				// Registered under a fixed key, so one focus script is emitted per page.
				control.Page.RegisterClientScriptBlock("InitialFocus", sb.ToString());
		   }
		}


		private static DateTime GetExpirationDate(string strInstallDate, double evalPeriod)
		{
			DateTime installDate = DateTime.Parse(strInstallDate);
			DateTime expDate = installDate.AddDays(evalPeriod);
						
			return expDate;
		}

		/// <summary>
		/// Example: installed 10 days before today with a 30-day period, expiry is 20 days ahead
		/// and 20 is returned; the int cast truncates fractions, so 20.5 becomes 20.
		/// </summary>
		public static int GetDaysRemaining(string strInstallDate, double evalPeriod)
		{
			DateTime expDate;
			DateTime today;
		 	TimeSpan span;
			int daysLeft = 0;
			
			try 
			{		
				expDate = GetExpirationDate(strInstallDate, evalPeriod);
				today = DateTime.Today;
						
				span = expDate.Subtract(today);
						
				daysLeft = (int)span.TotalDays;
			}
			catch (Exception ex) 
			{
				throw ex;
			}

			return daysLeft;
		}

		public static bool IsEvalExpired(string strInstallDate, double evalPeriod)
		{
			bool isExpired = false;
			int daysLeft = 0;

			try 
			{		
				daysLeft = GetDaysRemaining(strInstallDate, evalPeriod);

				// check for installation preceeding the current date
				if (daysLeft > evalPeriod)
					isExpired = true;
				else
				{
					// Zero counts as expired, so the period ends on the expiry day itself.
					if (daysLeft <= 0)
						isExpired = true;
				}
			}
			catch (Exception ex) 
			{
				throw ex;
			}

			return isExpired;
		}

		public static string GetVersion()
		{
			string strVersion="";

			strVersion = Assembly.GetExecutingAssembly().GetName().Version.Major.ToString();
			strVersion += ".";
			strVersion += Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString();
			strVersion += ".";
			strVersion += Assembly.GetExecutingAssembly().GetName().Version.Build.ToString();
	
			return strVersion;
		}

		public static string GetExpirationMsg()
		{
		
			string msg = "This software is an evaluation version.  The evaluation period has expired.<br><br>Please contact the administrator to have a licensed version of this software installed.";

			return msg;
		}

	}
}
