/*
 * Wraps System.DirectoryServices access to Active Directory. It builds LDAP paths from a domain
 * controller and a dotted domain name, creates DirectoryEntry objects with credentials from the
 * registry or from the caller, checks a logon by forcing a bind, and looks up user objects by
 * samAccountName. GetUser and GetGroupNames escape the account name with EscapeLdapFilter and take
 * the single match through FindOne. GetProperty and SetProperty read and write one value of an
 * attribute. No state is shared between calls, and the entries returned by the GetDirectoryEntry
 * overloads must be disposed by the caller.
 */
using System;
using System.Text;
using System.Security.Principal;
using System.DirectoryServices;
using System.Runtime.InteropServices;

namespace AlviNor.DirectoryUpdate
{
	/// <summary>
	/// Active Directory utilities that provides simplified API
	/// for the .NET framework
	/// </summary>
	/// <remarks>
	///<NameSpace>Alvinor.DirectoryUpdate</NameSpace>
	/// </remarks>
    public class ADHelper
    {
        // The following error value indicates a failure to logon due to bad user name or 
        // password credentials.
        private const int ERROR_LOGON_FAILURE = unchecked((int)0x8007052E);
        //Gets a DirectoryEntry object based on a DomainController and a DomainName
        public static DirectoryEntry GetDirectoryEntry()
        {
            string domainController="";
            string domainName = "";
            string adUser ="";
            string adPwd = "";
            string LdapPath="";	            

            try
            {
                // All four settings come from the registry through Utilities; the password alone
                // is read with GetEncRegistryValue instead of GetRegistryValue.
                domainController = Utilities.GetRegistryValue("DomainController");
                domainName = Utilities.GetRegistryValue("DomainName");
                adUser = Utilities.GetRegistryValue("ADUser");
                adPwd = Utilities.GetEncRegistryValue("ADPwd");
                LdapPath = GetLdapPath(domainController,domainName);
            }
            catch(Exception ex )
            {
                throw ex;
            }

            DirectoryEntry entry= new DirectoryEntry();
            entry.Path="LDAP://" + LdapPath;
            entry.Username = adUser;
            entry.Password = adPwd;
            entry.AuthenticationType =AuthenticationTypes.Secure;

            return entry;
        }
        public static DirectoryEntry GetDirectoryEntry(string domain,
			string userName, string password)
        {
            string domainController="";
            string domainName = "";
            string adUser ="";
            string adPwd = "";
            string LdapPath="";	            

            try
            {
                domainController = Utilities.GetRegistryValue("DomainController");
                domainName = Utilities.GetRegistryValue("DomainName");
                adUser = domain + "\\" + userName;
                adPwd = password;
                LdapPath = GetLdapPath(domainController,domainName);
            }
            catch(Exception ex )
            {
                throw ex;
            }

            DirectoryEntry entry= new DirectoryEntry();
            entry.Path="LDAP://" + LdapPath;
            entry.Username = adUser;
            entry.Password = adPwd;
            // FastBind skips the extra object-class lookup on bind, so IsAuthenticated relies on
            // NativeObject to make the server actually check these credentials.
            entry.AuthenticationType =AuthenticationTypes.FastBind |
				AuthenticationTypes.Secure;

            return entry;
        }

		public static bool IsAuthenticated(String domain,
			String userName, String password)
		{	
			// The using block disposes the entry on every exit, including when an unexpected
			// COMException is rethrown.
			using (DirectoryEntry entry=GetDirectoryEntry(domain, userName, password))
			{
			
				try
				{	
					// Bind to the native AdsObject to force authentication.			
					Object obj = entry.NativeObject;

					return true;
				}
				catch (COMException ex)
				{
					// Failed to authenticate. Most likely it is caused by 
					// unknown user name or bad password.
					if (ex.ErrorCode == ERROR_LOGON_FAILURE)
						return false;
					else
						throw;	// Unknown/unhandled error.
				}		
			}
		}

       
        /// <summary>
        /// GetGroupNames. 
        /// </summary>
        /// <returns>
        /// Returns the names of the groups the user is a member of, each followed by "|",
        /// or string.Empty if the user is not a member of any group
        /// </returns>
        public static string GetGroupNames(string domainCtrl, string domainName, string adUser, string adPwd)
        {

            DirectoryEntry entry = null;
            DirectorySearcher ds = null;
            SearchResult result = null;
            StringBuilder sb = null;

            int count = 0;
            string[] arrUserName;
            string userName = "";
            int posStart = 0;
            int posEnd = 0;
            string s;

            arrUserName = adUser.Split("\\".ToCharArray());
            userName = arrUserName[1];

            using (entry = new DirectoryEntry("LDAP://" + GetLdapPath(domainCtrl, domainName), adUser, adPwd, AuthenticationTypes.Secure))
            {
                using (ds = new DirectorySearcher(entry))
                {

                    // Matches only person objects of class user with this exact account name, and
                    // loads just memberOf to keep the result small.
                    ds.Filter = "(&(objectCategory=Person)(objectClass=user)(samAccountName=" + EscapeLdapFilter(userName) + "))";
                    ds.SizeLimit = 1;
                    ds.PropertiesToLoad.Add("memberOf");

                    sb = new StringBuilder();
                    result =FindOne(ds);
                    if (result.Properties.Contains("memberOf"))
                    {
                        count =result.Properties["memberOf"].Count;

                        for (int i = 0; i < count; i++)
                        {
                            // Each memberOf value is a distinguished name such as
                            // "CN=Sales,OU=Groups,DC=corp,DC=com"; the first "=" after index 0 is
                            // at 2 and the first comma at 8, so Substring(3, 5) yields "Sales".
                            s = (string)result.Properties["memberOf"][i];
                            posStart = s.IndexOf("=", 1);
                            posEnd = s.IndexOf(",", 1);
                            // A value with no "=" past its first character makes the whole call
                            // return null instead of a partial list.
                            if (posStart == -1)
                                return null;
                            
                                sb.Append(s.Substring(posStart + 1, posEnd - posStart - 1));
                                // Every name is followed by "|", so two groups give
                                // "Sales|Admins|" with a trailing separator.
                                sb.Append("|");
                            
                        }
                    }
                    // When the user has no memberOf attribute nothing was appended and the result
                    // is an empty string.
                    return sb.ToString();
                }
            }
        }

        public static SearchResult GetUser(string userName)
        {
            DirectoryEntry entry = null;
            DirectorySearcher ds = null;
            SearchResult result = null;

            // Searches with the registry-configured entry, so lookups run under the service
            // account rather than the user's own credentials.
            using (entry=GetDirectoryEntry())
            {
                using (ds = new DirectorySearcher(entry))
                {
                    ds.Filter = "(&(objectCategory=Person)(objectClass=user)(samAccountName=" + EscapeLdapFilter(userName) + "))";
                    // FindOne yields null when no account matches, and GetUser passes that null
                    // on.
                    result =FindOne(ds);
                    return result;
                }
            }
        }

        /// <summary>
        /// Returns the first hit of a FindAll capped at one result, or null when the search finds
        /// nothing; the result collection is disposed before returning.
        /// </summary>
        public static SearchResult FindOne(DirectorySearcher ds)
        {
            SearchResult first = null;
            ds.SizeLimit = 1;
            using (SearchResultCollection results = ds.FindAll())
            {
                foreach (SearchResult result in results)
                {
                    first = result;
                    break;
                }
                return first;
            }
        }

        public static string GetProperty(SearchResult result, string propertyName)
        {
            string ret="";            
            // Only the first value of a multi-valued attribute is returned, and an absent
            // attribute gives an empty string rather than null.
            if (result.Properties.Contains(propertyName))            
                ret =  result.Properties[propertyName][0].ToString();           
            return ret;
        }

        public static void SetProperty (DirectoryEntry entry ,string propertyName, string propertyValue){
            // A non-empty value replaces the current value or is added if the attribute is absent,
            // while an empty string clears the attribute; the change stays cached in the entry
            // until the caller commits it.
            if (propertyValue!="")
                if (entry.Properties.Contains(propertyName)) entry.Properties[propertyName].Value=propertyValue;
                    else entry.Properties[propertyName].Add(propertyValue);
                else entry.Properties[propertyName].Clear();
        }

        //Used to get the LDAP path of the domain's naming context based on a DomainController and DomainName
        private static string GetLdapPath(string domainCtrl, string domainName)
        {
            // For "dc01" and "corp.example.com" this builds "dc01/DC=corp,DC=example,DC=com".
            string ret="";
            // Each dot-separated label becomes one DC component, so a name without dots yields a
            // single "DC=" part.
            string [] arrScope= domainName.Split('.');

            //Append it to the LDAP Path
            ret=domainCtrl + "/";
            for (int i = 0; i < arrScope.Length; i++)
            {
                // Only the last label is written without a trailing comma, keeping the
                // distinguished name well formed.
                if(i != (arrScope.Length - 1))
                    ret += "DC=" + arrScope[i] + ",";
                else
                    ret += "DC=" + arrScope[i];
            }

            return ret;
        }

        //Escapes the characters that have a special meaning in an LDAP search filter
        private static string EscapeLdapFilter(string value)
        {
            // A null name is treated as empty, which produces a filter asking for an empty
            // samAccountName.
            if (value == null)
                return "";

            StringBuilder escaped = new StringBuilder();
            foreach (char ch in value)
            {
                switch (ch)
                {
                    // Each character with filter meaning is replaced by a backslash and its
                    // two-digit hex code, so "a*b" becomes "a\2ab" and matches a literal asterisk
                    // instead of acting as a wildcard.
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(ch); break;
                }
            }
            return escaped.ToString();
        }
        
    }

}
