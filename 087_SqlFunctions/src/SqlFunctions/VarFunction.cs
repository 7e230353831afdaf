/*
 * VAR aggregate whose result type follows NumericAggregateFunction's 7-or-8 rule.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class VarFunction : NumericAggregateFunction
	{
		public VarFunction() : base(CountMarker.VarName)
		{
		}
	}
}
