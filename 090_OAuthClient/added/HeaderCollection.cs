using System;
using System.Collections;
using System.Collections.Generic;

namespace OAuthClient
{
	/// <summary>A table of named values (headers, attributes, options); reading a missing name gives null.</summary>
	public class HeaderCollection : Hashtable
	{
		public HeaderCollection()
		{
		}

		public HeaderCollection(IDictionary source) : base(source)
		{
		}

		public HeaderCollection(int capacity) : base(capacity)
		{
		}

		public void t(string key, object value) { this[key] = value; }
		public void Put(object key, object value) { this[key] = value; }
		public void Set(string key, object value) { this[key] = value; }
		public void add(string key, object value) { this[key] = value; }

		public object k(string key) { return key == null ? null : this[key]; }
		public object k(object key) { return key == null ? null : this[key]; }
		public void t(object key, object value) { this[key] = value; }
		public object Get(object key) { return key == null ? null : this[key]; }
		public object get(string key) { return this.k(key); }
		public object GetValue(string key) { return this.k(key); }

		/// <summary>Copies every entry of the dictionary.</summary>
		public void u(VariableDictionary<string, string> values)
		{
			for (AttributeEnumerator e = values.W(); e.nwb();)
			{
				string key = (string)e.nwm();
				this[key] = values.N(key);
			}
		}

		public int c() { return this.Count; }
		public int Size() { return this.Count; }
		public int GetCount() { return this.Count; }

		public AttributeEnumerator E() { return new AttributeEnumerator(base.Keys); }
		public AttributeEnumerator GetKeys() { return this.E(); }
		public AttributeEnumerator GetKeyEnumerator() { return this.E(); }
		public new AttributeEnumerator Keys() { return this.E(); }

		public override object Clone()
		{
			HeaderCollection copy = new HeaderCollection(this.Count);
			foreach (DictionaryEntry entry in this)
			{
				copy[entry.Key] = entry.Value;
			}
			return copy;
		}
	}

	public static partial class StringUtil2
	{
		public static AttributeEnumerator jd(HeaderCollection table) { return table.E(); }
		public static AttributeEnumerator GetIndexKeys(HeaderCollection table) { return table.E(); }
		/// <summary>The names in the table.</summary>
		public static string[] cI(HeaderCollection table)
		{
			List<string> names = new List<string>();
			foreach (object key in ((Hashtable)table).Keys)
			{
				names.Add(key.ToString());
			}
			return names.ToArray();
		}
		public static string[] cV(HeaderCollection table) { return cI(table); }
	}

	/// <summary>Where a file or a resource is read from: the local disk, HTTP, or a storage service.</summary>
	public enum ConnectionType
	{
		None,
		Unknown,
		Auto,
		Local,
		LocalFile,
		File,
		file = File,
		Folder,
		Relative,
		Stream,
		CustomStream,
		base64,
		Http,
		http = Http,
		Https,
		https = Https,
		Ftp,
		FTP = Ftp,
		Ftps,
		Sftp,
		SFTP = Sftp,
		AmazonS3,
		S3,
		S3Compatible,
		S3_COMPAT,
		MinIO,
		Wasabi,
		DigitalOceanSpaces,
		BackblazeB2,
		IbmObjectStorage,
		GoogleCloudStorage,
		GCS,
		GoogleDrive,
		SharedDrives,
		OracleCloudStorage,
		OracleCloud,
		OCS,
		Box,
		Dropbox,
		OneDrive,
		OneLake,
		AzureBlob,
		AzureBlobStorage,
		AzureFiles,
		AzureFile,
		AzureDataLakeGen1,
		AzureDataLakeStorageGen1,
		AzureDataLakeGen2,
		AzureDataLakeGen2Ssl,
		AzureDataLakeStorageGen2,
		AdlsGen2,
		SharePointSoap,
		SharePointRest,
		SharePointOnline,
		SharePointSso,
		S_GRAPH,
		S_NFS2,
		S_SHARE,
		Hdfs,
		HdfsSecure,
		WebHdfs,
		WebHdfsSsl
	}
}
