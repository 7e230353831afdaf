namespace DataAccess
{
	internal partial class DataTypeInfo2
	{
		// SourceDataType under the name SqlServerDataAccess2 sets (the same "stands for" code MySqlDataAccess's LONGTEXT carries)
		public int NativeDataType { get { return O; } set { O = value; } }
	}
}
