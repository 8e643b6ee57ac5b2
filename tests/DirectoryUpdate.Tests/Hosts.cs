/*
 * Starts the directory and web servers through bash scripts located from the solution root, and
 * writes the registry values that the code under test reads. StoreSettings runs the directory
 * script on every call before writing. It encrypts the password, organization and install date
 * with Utilities so that readers decrypt them.
 */
using System;
using System.Diagnostics;
using System.IO;
using AlviNor.DirectoryUpdate;
using Microsoft.Win32;

/// <summary>
/// Starts the stand-in hosts through their scripts in stubs/, and stores the directory settings as
/// the settings program stores them.
/// </summary>
static class Hosts
{
	public const string ServiceAccount = @"CORP\svc-dirupdate";
	public const string ServicePassword = "Service#2026pw";
	public static readonly string Root = FindRoot(Path.GetDirectoryName(typeof(Hosts).Assembly.Location));

	static string FindRoot(string folder)
	{
		// Walks up from the test assembly's folder until a folder holds DirectoryUpdate.slnx; past
		// the filesystem root GetDirectoryName returns null and Path.Combine throws.
		return File.Exists(Path.Combine(folder, "DirectoryUpdate.slnx")) ? folder : FindRoot(Path.GetDirectoryName(folder));
	}

	public static void Start(string script)
	{
		ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(Root, script));
		start.UseShellExecute = false;
		start.RedirectStandardOutput = true;
		using (Process process = Process.Start(start))
		{
			// Reading the output to the end before WaitForExit keeps a full pipe from blocking the
			// script.
			process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			if (process.ExitCode != 0)
				throw new Exception(script + " failed");
		}
	}

	public static void StoreSettings(string adUser, string adPwd, DateTime installDate)
	{
		Start("stubs/ad/start.sh");
		RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\AlviNor\DirectoryUpdate");
		key.SetValue("DomainController", "127.0.0.1");
		key.SetValue("DomainName", "corp.example.com");
		key.SetValue("ADUser", adUser);
		key.SetValue("ADPwd", Utilities.GetEncryptedString(adPwd));
		key.SetValue("Organization", Utilities.GetEncryptedString("Evaluation"));
		key.SetValue("InstallDate", Utilities.GetEncryptedString(installDate.ToString("s")));
		key.Close();
	}
}
