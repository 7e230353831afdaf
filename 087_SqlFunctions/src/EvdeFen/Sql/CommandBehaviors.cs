namespace EvdeFen.Sql
{
	/// <summary>
	/// Each non-default value is a single bit, so they can be combined with |. For example,
	/// SCHEMA_ONLY | KEYINFO = 0x06. DEFAULT sets no bit.
	/// </summary>
	public class CommandBehaviors
	{
		/// <summary>Default behavior.</summary>
		public const int DEFAULT = unchecked((int)(0x00));

		/// <summary>When the behavior is specified, the ICdstReader.NextResult()</summary>
		/// <remarks>When the behavior is specified, the ICdstReader.NextResult()  method returns the schema information for each specified result set.</remarks>
		public const int SCHEMA_ONLY = unchecked((int)(0x02));

		/// <summary>When the behavior is specified, the ICdstReader.Read()</summary>
		/// <remarks>
		/// When the behavior is specified, the ICdstReader.Read()  method returns schema and key-column
		/// information for each specified result set.
		/// </remarks>
		public const int KEYINFO = unchecked((int)(0x04));

		/// <summary>When the behavior is specified, the ICdstReader.Read()</summary>
		/// <remarks>
		/// When the behavior is specified, the ICdstReader.Read()  method is optimized
		/// for a single-row result set.
		/// </remarks>
		public const int SINGLE_ROW = unchecked((int)(0x08));
	}
}
