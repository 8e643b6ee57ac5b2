using System;
using System.Security.Cryptography;

namespace AlviNor.DirectoryUpdate
{
	/// <summary>
	/// Encrypts and decrypts data with the Data Protection API (DPAPI).
	/// </summary>
	public class DataProtector
	{
		/// <summary>
		/// The machine store lets every account on this computer decrypt the data, so the
		/// settings program and the web site can share what one of them stored.
		/// </summary>
		public enum Store {USE_MACHINE_STORE};

		private DataProtectionScope _scope;

		public DataProtector(Store store)
		{
			_scope = DataProtectionScope.LocalMachine;
		}

		public byte[] Encrypt(byte[] plainText, byte[] optionalEntropy)
		{
			return ProtectedData.Protect(plainText, optionalEntropy, _scope);
		}

		public byte[] Decrypt(byte[] cipherText, byte[] optionalEntropy)
		{
			return ProtectedData.Unprotect(cipherText, optionalEntropy, _scope);
		}
	}
}
