namespace DataAccess
{
	internal partial class ObjectList2
	{
		/// <summary>The number of items (SftpFileSystem waits when more than 200 writes are pending).</summary>
		public int Y() { return Count; }
	}
}
