using System;

namespace SqlFunctions
{
	/// <summary>OAuthContext's two helpers of EvdeFen.Sql's StringUtil2, static extensions as 087 names DataRow2
	/// and SynchronizedHashtable's callers here.</summary>
	internal static class StringUtil2OAuth
	{
		private static readonly string[] CertificateTypes = { "USER", "MACHINE", "PFXFILE", "PFXBLOB", "JKSFILE", "JKSBLOB", "PEMKEY_FILE", "PEMKEY_BLOB", "PUBLIC_KEY_FILE", "PUBLIC_KEY_BLOB", "SSHPUBLIC_KEY_BLOB", "P7BFILE", "P7BBLOB", "SSHPUBLIC_KEY_FILE", "PPKFILE", "PPKBLOB", "XMLFILE", "XMLBLOB" };

		extension(StringUtil2)
		{
			// 090's StringUtil2.Ix (ParseCertStoreType): a certificate store type's code, 0 when none is given, -1 if unknown
			// (PEMKEY_BLOB 7, as lfs220C.cs stores a service account's private key)
			public static int Qs(string name)
			{
				if (string.IsNullOrWhiteSpace(name))
				{
					return 0;
				}
				return Array.FindIndex(CertificateTypes, type => type.Equals(name.Trim(), StringComparison.OrdinalIgnoreCase));
			}

			// 090's StringUtil2.CollectAttrs: an item's values whose names match "prefix*", under their names without the prefix
			public static SynchronizedHashtable Qo(DataRow2 item, string pattern)
			{
				SynchronizedHashtable values = new SynchronizedHashtable();
				string prefix = pattern.TrimEnd('*');
				foreach (string name in item.GetNames(pattern))
				{
					values.Put(name.Substring(prefix.Length), item.UM(name));
				}
				return values;
			}
		}
	}
}
