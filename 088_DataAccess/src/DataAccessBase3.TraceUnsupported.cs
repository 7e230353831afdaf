namespace DataAccess
{
	internal partial class DataAccessBase3
	{
		// 087's ExecModel.TraceUnsupported (MinMaxRewriter after its analysis): the pushed level and each element the service does not support, traced
		public static void p(EvdeFen.Sql.IQueryEvaluationResult result, EvdeFen.Sql.OperationRank rank)
		{
			if (!TraceLog.K)
			{
				return;
			}
			TraceLog.f("Pushing level -> " + rank);
			SqlFunctions.ItemList<object> elements = result.GetUnsupportedElements();
			if (elements == null)
			{
				return;
			}
			foreach (object element in elements)
			{
				string text = "not supported: ";
				if (element is EvdeFen.Sql.SqlCriteria)
				{
					text += " operator " + ((EvdeFen.Sql.SqlCriteria)element).GetOperatorAsString();
				}
				else if (element is EvdeFen.Sql.SqlColumn)
				{
					text += ((EvdeFen.Sql.SqlColumn)element).GetColumnName();
				}
				else if (element is EvdeFen.Sql.SqlTable)
				{
					text += ((EvdeFen.Sql.SqlTable)element).GetName();
				}
				else
				{
					text += element;
				}
				TraceLog.f(text);
			}
		}
	}
}
