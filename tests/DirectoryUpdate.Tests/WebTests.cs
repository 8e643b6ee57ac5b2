/*
 * Uses the web site over HTTP as a browser does: one cookie container keeps the session, and each
 * response's final address becomes the next Referer and post target. The last page's HTML is kept
 * for the assertions and for building the next form post. Forms are scraped with regular
 * expressions, which need double-quoted attributes, name first in a select and selected first in
 * the chosen option. Each test first stores the service account's settings with today's install
 * date and starts the site's script.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using AlviNor.DirectoryUpdate;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// The site's jobs over HTTP, through the host of stubs/web, as a browser with cookies uses it.
/// </summary>
public class WebTests
{
	const string Site = "http://127.0.0.1:8080/";
	/// <summary>
	/// One container serves the whole test, so the sign-in cookie goes with every later request.
	/// </summary>
	CookieContainer cookies = new CookieContainer();
	Uri address;
	/// <summary>
	/// Redirects are followed, so this is the page finally reached, e.g. Login.aspx after asking
	/// for default.aspx while signed out.
	/// </summary>
	string page;

	public WebTests()
	{
		Hosts.StoreSettings(Hosts.ServiceAccount, Hosts.ServicePassword, DateTime.Now);
		Hosts.Start("stubs/web/start.sh");
	}

	void Get(string path)
	{
		Send(new Uri(new Uri(Site), path), null);
	}

	void Send(Uri uri, string form)
	{
		HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
		request.CookieContainer = cookies;
		if (address != null)
			request.Referer = address.ToString();
		if (form != null)
		{
			byte[] body = Encoding.UTF8.GetBytes(form);
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			using (Stream stream = request.GetRequestStream())
				stream.Write(body, 0, body.Length);
		}
		using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
		using (StreamReader reader = new StreamReader(response.GetResponseStream()))
		{
			address = response.ResponseUri;
			page = reader.ReadToEnd();
		}
	}

	/// <summary>
	/// Posts the page's form as a browser does: each field that is not disabled with its value, a
	/// list with its selected option, then the changes and the clicked button given as name=value.
	/// </summary>
	void Post(params string[] changes)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		// Submit buttons are left out so that only the clicked one, passed in changes, is posted;
		// disabled inputs are left out as a browser leaves them out. An input with no value
		// attribute posts an empty string because the failed group's Value is empty.
		foreach (Match input in Regex.Matches(page, "<input [^>]*>"))
			if (!Regex.IsMatch(input.Value, "type=\"submit\"|disabled="))
				fields[Attribute(input.Value, "name")] = Attribute(input.Value, "value");
		foreach (Match list in Regex.Matches(page, "<select name=\"([^\"]*)\".*?</select>", RegexOptions.Singleline))
			fields[list.Groups[1].Value] = Attribute(Regex.Match(list.Value, "<option selected[^>]*>").Value, "value");
		foreach (string change in changes)
			fields[change.Split('=')[0]] = change.Substring(change.IndexOf('=') + 1);
		StringBuilder form = new StringBuilder();
		foreach (KeyValuePair<string, string> field in fields)
			form.Append(HttpUtility.UrlEncode(field.Key)).Append('=').Append(HttpUtility.UrlEncode(field.Value)).Append('&');
		// Posts back to the page's own final address, as a postback does.
		Send(address, form.ToString());
	}

	static string Attribute(string tag, string name)
	{
		return HttpUtility.HtmlDecode(Regex.Match(tag, "\\b" + name + "=\"([^\"]*)\"").Groups[1].Value);
	}

	void SignIn(string userName, string password)
	{
		Get("Login.aspx");
		Post("txtUserName=" + userName, "txtPassword=" + password, "btnLogIn=Log in");
	}

	[Fact]
	public void SignsInWithTheRightPasswordOnly()
	{
		SignIn("jdoe", "wrong");
		Assert.Contains("Invalid user name or password!", page);
		Assert.Contains("<span id=\"lblDomain\">corp</span>", page);
		SignIn("jdoe", "");
		Assert.Contains("Invalid user name or password!", page);
		SignIn(@"CORP\jdoe", "User#2026pw");
		Assert.Equal("/default.aspx", address.AbsolutePath);
		Assert.Contains("Jane Doe", page);
	}

	[Fact]
	public void ShowsAFailureAsText()
	{
		RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\AlviNor\DirectoryUpdate", true);
		key.DeleteValue("DomainName");
		key.Close();
		Get("Login.aspx");
		Assert.Matches("<span id=\"lblError\">An error occured:<br><br>[^<]+<br><br>[^<]+</span>", page);
	}

	[Fact]
	public void AnAnonymousRequestIsSentToTheLogin()
	{
		Get("default.aspx");
		Assert.Equal("/Login.aspx", address.AbsolutePath);
		// A static file is served without a sign-in, so no redirect happens.
		Get("logo.png");
		Assert.Equal("/logo.png", address.AbsolutePath);
	}

	[Fact]
	public void ShowsTheUserAsTheSettingsLayHerOut()
	{
		SignIn("jdoe", "User#2026pw");
		// The constructor stored an install date of now, so the page counts 10 days left; the
		// install date 11 days back stored below is past that period and gives the expiration
		// message without editable fields.
		Assert.Contains("10 day(s) remaining", page);
		Assert.Contains("value=\"Oslo\" name=\"txtCity\"", page);
		Assert.Contains("value=\"Building A\" name=\"txtOffice\" disabled=\"disabled\"", page);
		Assert.Matches("<select name=\"ddlDepartment\"[^<]*<option value=\"\"></option>\\s*<option selected=\"selected\" value=\"Sales\">", page);
		Assert.DoesNotContain("txtCompany", page);
		Assert.Contains("Your changes are saved", page);

		Hosts.StoreSettings(Hosts.ServiceAccount, Hosts.ServicePassword, DateTime.Now.AddDays(-11));
		Get("default.aspx");
		Assert.Contains(Utilities.GetExpirationMsg(), page);
		Assert.DoesNotContain("txtCity", page);
	}

	[Fact]
	public void UpdateWritesTheFieldsThroughTheServiceAccount()
	{
		// The pager gets a value first, so that posting an empty txtPager below shows a real
		// clearing.
		using (DirectoryEntry entry = ADHelper.GetUser("jdoe").GetDirectoryEntry())
		{
			ADHelper.SetProperty(entry, "pager", "555-0199");
			entry.CommitChanges();
		}
		SignIn("jdoe", "User#2026pw");
		Post("txtTitle=Team lead", "ddlDepartment=Marketing", "txtPager=", "btnUpdate=Update");
		SearchResult user = ADHelper.GetUser("jdoe");
		Assert.Equal("Team lead", ADHelper.GetProperty(user, "title"));
		Assert.Equal("Marketing", ADHelper.GetProperty(user, "department"));
		Assert.Equal("", ADHelper.GetProperty(user, "pager"));
		// The office field is disabled, so it is not posted and the stored value stays.
		Assert.Equal("Building A", ADHelper.GetProperty(user, "physicalDeliveryOfficeName"));
		Post("txtTitle=Engineer", "ddlDepartment=Sales", "btnUpdate=Update");
		Assert.Equal("Engineer", ADHelper.GetProperty(ADHelper.GetUser("jdoe"), "title"));

		// Stored settings naming an account without rights make the next update fail, while the
		// session stays signed in.
		Hosts.StoreSettings(@"CORP\plain", "Plain#2026pw", DateTime.Now);
		Post("txtTitle=Intern", "btnUpdate=Update");
		Assert.Contains("Directory Update does not have permissions to update this user account.", page);
		Assert.Equal("Engineer", ADHelper.GetProperty(ADHelper.GetUser("jdoe"), "title"));
	}

	[Fact]
	public void ResetBringsBackTheStoredValues()
	{
		SignIn("jdoe", "User#2026pw");
		Post("txtCity=Bergen", "btnReset=Reset");
		Assert.Contains("value=\"Oslo\" name=\"txtCity\"", page);
	}

	[Fact]
	public void LogOutAsksForALoginAgain()
	{
		SignIn("jdoe", "User#2026pw");
		// __EVENTTARGET names the control whose postback event ASP.NET raises; the link posts back
		// without any button.
		Post("__EVENTTARGET=linkLogOut");
		Assert.Equal("/Login.aspx", address.AbsolutePath);
		Get("default.aspx");
		Assert.Equal("/Login.aspx", address.AbsolutePath);
	}

	[Fact]
	public void TheDialogBoxShowsHelpAndTheUpdateResult()
	{
		SignIn("jdoe", "User#2026pw");
		Assert.Contains("function OpenResultDialog", page);
		Assert.Contains("href=\"DialogBox.aspx?Action=Help\"", page);
		Get("DialogBox.aspx?Action=Help");
		Assert.Contains("<title>Help - Directory Update</title>", page);
		Assert.Contains("Reset brings back the details stored in the directory.", page);
		Get("DialogBox.aspx?Action=Result");
		Assert.Contains("You have successfully updated your information!", page);
	}
}
