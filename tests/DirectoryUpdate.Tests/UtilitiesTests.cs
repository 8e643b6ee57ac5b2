/*
 * Checks that an encrypted registry value reads back raw as different text and decrypted as the
 * original, and that the hashed key ignores letter case but not a changed character.
 */
using AlviNor.DirectoryUpdate;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class UtilitiesTests
{
	[Fact]
	public void StoredPasswordComesBackDecrypted()
	{
		RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\AlviNor\DirectoryUpdate");
		key.SetValue("TestPwd", Utilities.GetEncryptedString("Secret#1"));
		key.Close();
		Assert.NotEqual("Secret#1", Utilities.GetRegistryValue("TestPwd"));
		Assert.Equal("Secret#1", Utilities.GetEncRegistryValue("TestPwd"));
	}

	[Fact]
	public void HashedKeyIgnoresLetterCase()
	{
		Assert.Equal(Utilities.CreateHashedKey("abc-123"), Utilities.CreateHashedKey("ABC-123"));
		Assert.NotEqual(Utilities.CreateHashedKey("abc-123"), Utilities.CreateHashedKey("abc-124"));
	}
}
