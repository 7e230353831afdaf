namespace EvdeFen.Sql
{
	/// <summary>The stored procedures' constants that the engine's callers name.</summary>
	public static class Procedures
	{
		/// <summary>
		/// The kinds of a procedure parameter (SpParameterInfo.GetParamType): input 1, input-output 2, output 4, return
		/// value 5, the codes that RealDbDataAccessBase.ToParameterDirection maps to ADO.NET directions.
		/// </summary>
		public static class DIRECTION
		{
			public const int INPUT = 1;
			public const int INPUTOUTPUT = 2;
			public const int OUTPUT = 4;
			public const int RETURN = 5;
		}
	}
}
