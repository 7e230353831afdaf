namespace EvdeFen.Sql
{
	/// <summary>
	/// The rest of a prepared parameter that 089's ProcedureStatement reads (passthrough parameters), like 088's
	/// PreparedParameterInfo built from a name and a type: mode 1, size, precision and scale -1 (unknown), not nullable.
	/// </summary>
	public sealed partial class PreparedParameterInfo
	{
		public int Mode { get { return 1; } }

		public int Type { get { return DataType; } }

		public int Size { get { return -1; } }

		public int Precision { get { return -1; } }

		public int Scale { get { return -1; } }

		public bool IsNullable { get { return false; } }
	}
}
