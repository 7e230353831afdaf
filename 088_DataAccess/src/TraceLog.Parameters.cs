namespace DataAccess
{
	internal partial class TraceLog
	{
		// DataAccess.cs traces the pushed parameters with a label; 089's twin DebugLog.WriteParameters at the same lines: the label, then each name = value, as a trace line.
		public static void a(EvdeFen.Sql.QueryParameterCollection parameters, string label)
		{
			if (!K || parameters == null)
			{
				return;
			}
			System.Text.StringBuilder text = new System.Text.StringBuilder(label);
			for (int i = 0; i < parameters.Count; i++)
			{
				text.Append(i == 0 ? "" : ", ").Append(parameters[i].GetName()).Append(" = ").Append(parameters[i].GetValueAsString());
			}
			f(text.ToString());
		}
	}
}
