namespace EvdeFen.Sql
{
	/// <summary>The kinds of a procedure parameter under the names StoredProcedureStatement and ExecStoredProcedureStatement compare
	/// GetParamType() with: the codes of Procedures.DIRECTION (input 1, input-output 2, output 4, return 5). No source gives a
	/// variadic code, so VARIADIC takes 7, one no other kind (087's result column is 6) uses.</summary>
	internal static class ParameterType
	{
		public const int IN = 1;
		public const int INOUT = 2;
		public const int OUT = 4;
		public const int RETURN = 5;
		public const int VARIADIC = 7;
	}
}
