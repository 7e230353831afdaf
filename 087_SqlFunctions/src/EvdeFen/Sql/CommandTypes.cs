namespace EvdeFen.Sql
{
	/// <summary>
	/// Each code is a distinct bit: TEXT 0x001, PROCEDURE 0x004, TABLE 0x200 (512).
	/// </summary>
	public class CommandTypes
	{
		/// <summary>An SQL text command.</summary>
		public const int TEXT = unchecked((int)(0x00000001));

		/// <summary>The name of a base table.</summary>
		/// <remarks>
		/// The name of a base table when one of the ICdstConnection.GetSchema()  methods is invoked.
		/// All of the columns in the specified table will be returned.
		/// </remarks>
		public const int TABLE = unchecked((int)(0x00000200));

		/// <summary>The name of a stored procedure.</summary>
		public const int PROCEDURE = unchecked((int)(0x00000004));
	}
}
