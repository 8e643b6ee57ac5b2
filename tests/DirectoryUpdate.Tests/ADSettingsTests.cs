/*
 * Drives the Directory Settings page through its buttons and checks which message boxes it shows,
 * when Next is enabled, what Next stores and how the page closes. The page's controls are private,
 * so they are read by reflection. Before each test, settings for a plain account are stored and a
 * new page is shown over an owner form, as Program.Main sets it up.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AlviNor.DirectoryUpdate;
using AlviNor.DirectoryUpdate.DirectorySetting;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// The Directory Settings page as Program.Main creates it, shown under X; the test answers each
/// message box the page shows.
/// </summary>
public class ADSettingsTests : IDisposable
{
	private Form _owner = new Form();
	private ADSettings _page;

	public ADSettingsTests()
	{
		Hosts.StoreSettings(@"CORP\plain", "Plain#2026pw", DateTime.Now);
		_page = new ADSettings("Evaluation");
		_page.InstanceRef = _owner;
		_page.Show();
	}

	public void Dispose()
	{
		_page.Dispose();
		_owner.Dispose();
	}

	[DllImport("libc")]
	private static extern int seteuid(uint euid);

	private T Control<T>(string name)
	{
		// Controls are read by field name, so a misspelt name gives a null FieldInfo, and the
		// GetValue call on it throws a NullReferenceException.
		return (T)typeof(ADSettings).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_page);
	}

	private void Fill(string domainController, string serviceAccount, string password)
	{
		Control<TextBox>("txtDomainCtrl").Text = domainController;
		Control<TextBox>("txtDomainName").Text = "corp.example.com";
		Control<TextBox>("txtServiceAcct").Text = serviceAccount;
		Control<TextBox>("txtPwd").Text = password;
	}

	/// <summary>
	/// Clicks the button and closes each message box that it shows, returning their texts.
	/// </summary>
	private string Click(string button)
	{
		string shown = "";
		// A Windows Forms timer ticks on the UI thread even while a modal message box runs its own
		// loop, so it can close that box; PerformClick returns only after every box the click
		// opened has closed.
		Timer answer = new Timer();
		answer.Interval = 50;
		answer.Tick += delegate
		{
			foreach (Form form in Application.OpenForms)
				if (form.GetType() == typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic))
				{
					// Each tick closes one box, so the texts of several boxes run together in the
					// returned string.
					shown += form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
					form.Close();
					return;
				}
		};
		answer.Start();
		Control<Button>(button).PerformClick();
		answer.Stop();
		return shown;
	}

	[Fact]
	public void TestEnablesNextOnlyForAnAdministrativeAccount()
	{
		Fill("127.0.0.1", Hosts.ServiceAccount, Hosts.ServicePassword);
		Assert.Equal("Test completed successfully.", Click("btnTest"));
		Assert.True(Control<Button>("btnNext").Enabled);

		Fill("127.0.0.1", @"CORP\plain", "Plain#2026pw");
		Assert.Equal("Service Account must be a member of Domain Admins or Account Operators group!", Click("btnTest"));
		Assert.False(Control<Button>("btnNext").Enabled);

		Fill("127.0.0.1", Hosts.ServiceAccount, "wrong");
		Assert.StartsWith("Logon failure", Click("btnTest"));
		Assert.False(Control<Button>("btnNext").Enabled);
	}

	[Fact]
	public void TestRefusesABlankFieldOrAnAccountWithoutDomain()
	{
		Fill("", Hosts.ServiceAccount, Hosts.ServicePassword);
		Assert.Equal("Domain Controller cannot be blank!", Click("btnTest"));
		Fill("127.0.0.1", "svc-dirupdate", Hosts.ServicePassword);
		Assert.Equal("Service Account format: <domain>\\<user>", Click("btnTest"));
		Assert.False(Control<Button>("btnNext").Enabled);
	}

	[Fact]
	public void NextStoresTheSettingsAndClosesTheWizard()
	{
		Fill("127.0.0.1", Hosts.ServiceAccount, Hosts.ServicePassword);
		Click("btnTest");
		// With the key gone, the page must create it again, which the nobody account set below may
		// not do.
		Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\AlviNor\DirectoryUpdate");
		string refused;
		seteuid(65534); // nobody, who may not write the machine registry
		try
		{
			refused = Click("btnNext");
		}
		finally
		{
			// Root is restored in finally, so later tests can still write the registry even if the
			// click throws.
			seteuid(0);
		}
		Assert.StartsWith("Registry: ", refused);
		Assert.True(_page.Visible);

		// With rights back, the same click shows no box, stores the settings and closes the page.
		Assert.Equal("", Click("btnNext"));

		Assert.True(_page.IsDisposed);
		Assert.False(_owner.Visible);
		Assert.Equal("127.0.0.1", Utilities.GetRegistryValue("DomainController"));
		Assert.Equal("corp.example.com", Utilities.GetRegistryValue("DomainName"));
		Assert.Equal(Hosts.ServiceAccount, Utilities.GetRegistryValue("ADUser"));
		Assert.Equal(Hosts.ServicePassword, Utilities.GetEncRegistryValue("ADPwd"));
		Assert.Equal("Evaluation", Utilities.GetEncRegistryValue("Organization"));
		// InstallDate is stored encrypted as text that DateTime.Parse reads back, and it must fall
		// within the last minute.
		Assert.InRange(DateTime.Parse(Utilities.GetEncRegistryValue("InstallDate")), DateTime.Now.AddMinutes(-1), DateTime.Now);
	}

	[Fact]
	public void ANewPageShowsTheStoredSettings()
	{
		Assert.Equal("127.0.0.1", Control<TextBox>("txtDomainCtrl").Text);
		Assert.Equal("corp.example.com", Control<TextBox>("txtDomainName").Text);
		Assert.Equal(@"CORP\plain", Control<TextBox>("txtServiceAcct").Text);
		Assert.Equal("Plain#2026pw", Control<TextBox>("txtPwd").Text);
	}

	[Fact]
	public void BackShowsTheOwnerAndCancelClosesBoth()
	{
		// Back hides the page and shows the owner form that stands for the previous page.
		Click("btnBack");
		Assert.False(_page.Visible);
		Assert.True(_owner.Visible);

		_page.Show();
		Click("btnCancel");
		Assert.True(_page.IsDisposed);
		Assert.True(_owner.IsDisposed);
	}
}
