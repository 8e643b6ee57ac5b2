/*
 * Checks the directory helper against the directory server that Hosts starts, with the service
 * account's settings stored before each test: signing in, reading an account's group names,
 * finding a user, and writing attributes.
 */
using System;
using System.DirectoryServices;
using AlviNor.DirectoryUpdate;
using Xunit;

public class ADHelperTests
{
	public ADHelperTests()
	{
		Hosts.StoreSettings(Hosts.ServiceAccount, Hosts.ServicePassword, DateTime.Now);
	}

	[Fact]
	public void SignsInWithTheRightPasswordOnly()
	{
		Assert.True(ADHelper.IsAuthenticated("corp", "jdoe", "User#2026pw"));
		Assert.False(ADHelper.IsAuthenticated("CORP", "jdoe", "wrong"));
	}

	[Fact]
	public void ReadsTheGroupsOfAnAccount()
	{
		// Group names come back joined, each ending in a bar, so this matches one whole name; an
		// account in no listed group gives an empty string.
		Assert.Contains("Account Operators|", ADHelper.GetGroupNames("127.0.0.1", "corp.example.com", Hosts.ServiceAccount, Hosts.ServicePassword));
		Assert.Equal("", ADHelper.GetGroupNames("127.0.0.1", "corp.example.com", @"CORP\plain", "Plain#2026pw"));
	}

	[Fact]
	public void AWildcardInTheNameFindsNobody()
	{
		Assert.Null(ADHelper.GetUser("jdo*"));
	}

	[Fact]
	public void ChangesAndClearsAttributesOfTheUser()
	{
		Assert.Equal("Oslo", ADHelper.GetProperty(ADHelper.GetUser("jdoe"), "l"));
		using (DirectoryEntry entry = ADHelper.GetUser("jdoe").GetDirectoryEntry())
		{
			ADHelper.SetProperty(entry, "homePhone", "555-0111");
			entry.CommitChanges();
			ADHelper.SetProperty(entry, "homePhone", "");
			// Ticks % 10000 gives 0 to 9999, so ticks ending in 4321 give 555-4321; this second
			// commit also clears homePhone, which was emptied on the line above.
			ADHelper.SetProperty(entry, "pager", "555-" + DateTime.Now.Ticks % 10000);
			entry.CommitChanges();
		}
		SearchResult user = ADHelper.GetUser("jdoe");
		Assert.Equal("", ADHelper.GetProperty(user, "homePhone"));
		Assert.Equal(ADHelper.GetProperty(user, "pager"), ADHelper.GetProperty(ADHelper.GetUser("jdoe"), "PAGER"));
	}
}
