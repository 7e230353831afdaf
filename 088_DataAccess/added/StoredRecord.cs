namespace DataAccess
{
	/// <summary>
	/// An entry of a folder as the file service lists it (IStorageProvider.FetchRecords): o its name, m its kind ("file" or
	/// "dir"), t its full path; MoveAction moves each entry of a folder by them.
	/// </summary>
	internal sealed class StoredRecord
	{
		internal string o;
		internal string m;
		internal string t;

		public StoredRecord(string name, string kind, string path)
		{
			o = name;
			m = kind;
			t = path;
		}
	}
}
