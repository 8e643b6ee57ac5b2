// Stand-in for System.DirectoryServices, the .NET Framework's client of ADSI's LDAP provider.
// Mono's build of it cannot sign a user in (DirectoryEntry.NativeObject is not implemented, and a bad
// password comes out as a Novell LdapException instead of ADSI's COMException), so this assembly of
// the same name holds the members that the site and the settings program call, behaving as ADSI
// does, and hands the LDAP work to Novell.Directory.Ldap from Mono.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using Novell.Directory.Ldap;

namespace System.DirectoryServices
{
	[Flags]
	public enum AuthenticationTypes
	{
		Secure = 1,
		FastBind = 32
	}

	/// <summary>
	/// An object in the directory, named by a path "LDAP://server/DN". It binds with its own
	/// credentials on first use and keeps that connection until it is disposed.
	/// </summary>
	public class DirectoryEntry : IDisposable
	{
		private LdapConnection _connection;
		private PropertyCollection _properties;

		public DirectoryEntry()
		{
		}

		public DirectoryEntry(string path, string username, string password, AuthenticationTypes authenticationType)
		{
			Path = path;
			Username = username;
			Password = password;
			AuthenticationType = authenticationType;
		}

		public string Path { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		public AuthenticationTypes AuthenticationType { get; set; }

		internal string Server
		{
			get { return Path.Substring("LDAP://".Length).Split('/')[0]; }
		}

		internal string DistinguishedName
		{
			get { return Path.Substring("LDAP://".Length + Server.Length + 1); }
		}

		/// <summary>
		/// Binds to the server with the entry's credentials (a simple bind).
		/// </summary>
		public object NativeObject
		{
			get { return Connection; }
		}

		internal LdapConnection Connection
		{
			get
			{
				if (_connection == null)
				{
					LdapConnection connection = new LdapConnection();
					try
					{
						Call(delegate
						{
							connection.Connect(Server, LdapConnection.DEFAULT_PORT);
							connection.Bind(LdapConnection.Ldap_V3, Username, Password);
							// Novell binds a name without a password anonymously; ADSI refuses that logon.
							if (!String.IsNullOrEmpty(Username) && !connection.Bound)
								throw new LdapException("Invalid Credentials", LdapException.INVALID_CREDENTIALS, null);
							return connection;
						});
					}
					catch (COMException)
					{
						Unbind(connection);
						throw;
					}
					_connection = connection;
				}
				return _connection;
			}
		}

		/// <summary>
		/// The object's attributes, read on first use; changes stay here until CommitChanges.
		/// </summary>
		public PropertyCollection Properties
		{
			get
			{
				if (_properties == null)
				{
					LdapEntry entry = Call(delegate { return Connection.Read(DistinguishedName); });
					_properties = new PropertyCollection();
					foreach (LdapAttribute attribute in entry.getAttributeSet())
						_properties[attribute.Name].Load(attribute.StringValueArray);
				}
				return _properties;
			}
		}

		/// <summary>
		/// Sends every changed attribute in one modify request; an attribute left without values is
		/// removed, which is no error when it was absent.
		/// </summary>
		public void CommitChanges()
		{
			if (_properties == null)
				return;
			List<LdapModification> changes = new List<LdapModification>();
			foreach (PropertyValueCollection values in _properties.Values)
			{
				if (!values.Changed)
					continue;
				LdapAttribute attribute = new LdapAttribute(values.PropertyName);
				foreach (object value in values)
					attribute.addValue(value.ToString());
				changes.Add(new LdapModification(LdapModification.REPLACE, attribute));
			}
			if (changes.Count > 0)
				Call(delegate { Connection.Modify(DistinguishedName, changes.ToArray()); return changes; });
			_properties = null;
		}

		public void Dispose()
		{
			if (_connection != null)
				Unbind(_connection);
			_connection = null;
		}

		/// <summary>
		/// An unbind lets the server end the connection, so Novell's reader thread stops by itself;
		/// its Disconnect, also called by its finalizer, aborts that thread, which Mono fails to do
		/// inside ASP.NET.
		/// </summary>
		private static void Unbind(LdapConnection connection)
		{
			GC.SuppressFinalize(connection);
			try
			{
				if (connection.Connected)
					connection.SendRequest(new LdapUnbindRequest(null), null);
			}
			catch (LdapException)
			{
			}
		}

		/// <summary>
		/// Runs an LDAP call and turns its failure into the COMException that ADSI throws.
		/// </summary>
		internal static T Call<T>(Func<T> ldapCall)
		{
			try
			{
				return ldapCall();
			}
			catch (LdapException ex)
			{
				throw ToComException(ex);
			}
		}

		internal static COMException ToComException(LdapException ex)
		{
			if (ex.ResultCode == LdapException.INVALID_CREDENTIALS)
				return new COMException("Logon failure: unknown user name or bad password.", unchecked((int)0x8007052E));
			if (ex.ResultCode == LdapException.REFERRAL)
				return new COMException("A referral was returned from the server", unchecked((int)0x8007202B));
			if (ex.ResultCode == LdapException.INSUFFICIENT_ACCESS_RIGHTS)
				return new COMException("General access denied error", unchecked((int)0x80070005));
			return new COMException(String.IsNullOrEmpty(ex.LdapErrorMessage) ? ex.Message : ex.LdapErrorMessage, unchecked((int)0x80004005));
		}
	}

	/// <summary>
	/// An entry's attributes by name, in any letter case; a name not held gives an empty collection.
	/// </summary>
	public class PropertyCollection
	{
		private Dictionary<string, PropertyValueCollection> _values = new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

		public PropertyValueCollection this[string propertyName]
		{
			get
			{
				if (!_values.ContainsKey(propertyName))
					_values[propertyName] = new PropertyValueCollection(propertyName);
				return _values[propertyName];
			}
		}

		public bool Contains(string propertyName)
		{
			return _values.ContainsKey(propertyName) && _values[propertyName].Count > 0;
		}

		internal ICollection<PropertyValueCollection> Values
		{
			get { return _values.Values; }
		}
	}

	public class PropertyValueCollection : CollectionBase
	{
		internal readonly string PropertyName;
		internal bool Changed;

		internal PropertyValueCollection(string propertyName)
		{
			PropertyName = propertyName;
		}

		internal void Load(string[] values)
		{
			InnerList.AddRange(values);
		}

		/// <summary>
		/// Setting the value replaces all the values with this one.
		/// </summary>
		public object Value
		{
			get { return Count == 0 ? null : InnerList[0]; }
			set
			{
				Clear();
				Add(value);
			}
		}

		public int Add(object value)
		{
			Changed = true;
			return InnerList.Add(value);
		}

		protected override void OnClearComplete()
		{
			Changed = true;
		}
	}

	/// <summary>
	/// Searches the subtree under its root entry with the root's connection.
	/// </summary>
	public class DirectorySearcher : IDisposable
	{
		private DirectoryEntry _searchRoot;
		private StringCollection _propertiesToLoad = new StringCollection();

		public DirectorySearcher(DirectoryEntry searchRoot)
		{
			_searchRoot = searchRoot;
			Filter = "(objectClass=*)";
		}

		public string Filter { get; set; }
		public int SizeLimit { get; set; }

		public StringCollection PropertiesToLoad
		{
			get { return _propertiesToLoad; }
		}

		/// <summary>
		/// Returns the entries found, skipping the references to other partitions that the server
		/// returns, and stopping without error at the size limit.
		/// </summary>
		public SearchResultCollection FindAll()
		{
			string[] attributes = null;
			if (_propertiesToLoad.Count > 0)
			{
				attributes = new string[_propertiesToLoad.Count];
				_propertiesToLoad.CopyTo(attributes, 0);
			}
			LdapSearchConstraints constraints = new LdapSearchConstraints(_searchRoot.Connection.SearchConstraints);
			constraints.MaxResults = SizeLimit;
			SearchResultCollection found = new SearchResultCollection();
			try
			{
				LdapSearchResults results = _searchRoot.Connection.Search(_searchRoot.DistinguishedName,
					LdapConnection.SCOPE_SUB, Filter, attributes, false, constraints);
				while (results.hasMore())
				{
					try
					{
						found.Add(new SearchResult(_searchRoot, results.next()));
					}
					catch (LdapReferralException)
					{
					}
				}
			}
			catch (LdapException ex)
			{
				if (ex.ResultCode != LdapException.SIZE_LIMIT_EXCEEDED)
					throw DirectoryEntry.ToComException(ex);
			}
			return found;
		}

		public void Dispose()
		{
		}
	}

	public class SearchResultCollection : ReadOnlyCollectionBase, IDisposable
	{
		internal void Add(SearchResult result)
		{
			InnerList.Add(result);
		}

		public void Dispose()
		{
		}
	}

	public class SearchResult
	{
		private DirectoryEntry _searchRoot;
		private string _distinguishedName;

		internal SearchResult(DirectoryEntry searchRoot, LdapEntry entry)
		{
			_searchRoot = searchRoot;
			_distinguishedName = entry.DN;
			Properties = new ResultPropertyCollection();
			foreach (LdapAttribute attribute in entry.getAttributeSet())
				Properties.Add(attribute.Name, attribute.StringValueArray);
		}

		public ResultPropertyCollection Properties { get; private set; }

		/// <summary>
		/// The found object, bound with the search root's credentials.
		/// </summary>
		public DirectoryEntry GetDirectoryEntry()
		{
			return new DirectoryEntry("LDAP://" + _searchRoot.Server + "/" + _distinguishedName,
				_searchRoot.Username, _searchRoot.Password, _searchRoot.AuthenticationType);
		}
	}

	/// <summary>
	/// A search result's attributes by name, in any letter case.
	/// </summary>
	public class ResultPropertyCollection
	{
		private Dictionary<string, ResultPropertyValueCollection> _values = new Dictionary<string, ResultPropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

		internal void Add(string propertyName, string[] values)
		{
			_values[propertyName] = new ResultPropertyValueCollection(values);
		}

		public ResultPropertyValueCollection this[string propertyName]
		{
			get { return Contains(propertyName) ? _values[propertyName] : new ResultPropertyValueCollection(new string[0]); }
		}

		public bool Contains(string propertyName)
		{
			return _values.ContainsKey(propertyName);
		}
	}

	public class ResultPropertyValueCollection : ReadOnlyCollectionBase
	{
		internal ResultPropertyValueCollection(string[] values)
		{
			InnerList.AddRange(values);
		}

		public object this[int index]
		{
			get { return InnerList[index]; }
		}
	}
}
