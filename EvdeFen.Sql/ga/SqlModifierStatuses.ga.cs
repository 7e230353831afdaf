namespace EvdeFen.Sql
{
	/// <summary>088's names of SqlModifier's stack of enclosing statements read by index (LiteralParameterizer).</summary>
	public static class SqlModifierStatusesGa
	{
		/// <summary>The count of enclosing statements.</summary>
		public static int w(this SqlModifierStatuses statuses)
		{
			return statuses.Count;
		}

		/// <summary>The enclosing statement at an index: 0 the outermost, w() - 1 the nearest.</summary>
		public static SqlModifierStatus q(this SqlModifierStatuses statuses, int index)
		{
			SqlModifierStatus[] items = statuses.ToArray();
			return items[items.Length - 1 - index];
		}
	}
}
