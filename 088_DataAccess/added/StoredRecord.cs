namespace DataAccess
{
	/// <summary>
	/// An entry of a folder as the file service lists it (IStorageProvider.FetchRecords): o its name, m its kind ("file" or
	/// "dir"), t its full path; MoveAction moves each entry of a folder by them, FileCopyOperation and FileDeleteOperation
	/// read the same under the names Name, Type and Path.
	/// </summary>
	internal sealed class StoredRecord
	{
		internal string o;
		internal string m;
		internal string t;

		public string Name { get { return o; } }

		public string Type { get { return m; } }

		public string Path { get { return t; } }

		public StoredRecord(string name, string kind, string path)
		{
			o = name;
			m = kind;
			t = path;
		}
	}
}
