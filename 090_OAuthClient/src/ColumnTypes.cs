namespace OAuthClient
{
	internal static partial class RequestDispatcher
	{
		/// <summary>
		/// SharePoint's field types at their numbers (SPFieldType); FieldTypeNames gives the same names lower-cased (0 and 2
		/// as "text"), and BuildFieldsXml writes "Text" and tests "Lookup" in this form.
		/// </summary>
		private static readonly string[] FieldTypes = { "Invalid", "Integer", "Text", "Note", "DateTime", "Counter", "Choice", "Lookup",
			"Boolean", "Number", "Currency", "URL", "Computed", "Threading", "Guid", "MultiChoice", "GridChoice", "Calculated", "File",
			"Attachments", "User", "Recurrence", "CrossProjectLink", "ModStat", "Error", "ContentTypeId", "PageSeparator",
			"ThreadIndex", "WorkflowStatus", "AllDayEvent", "WorkflowEventType", "Geolocation", "OutcomeChoice", "MaxItems" };

		/// <summary>
		/// A column's type as AddListColumnsOperation and UpdateListColumn send it (the ColumnType input, in the words of
		/// FieldTypeNames that GetListColumns gives, in any case) in the form of SharePoint's Type attribute: "datetime" gives
		/// "DateTime"; a text that names no field type goes as given.
		/// </summary>
		public static string toColumnType(string columnType)
		{
			for (int i = 1; i < FieldTypes.Length; i++)
			{
				if (StringUtil2.kC(FieldTypeNames.GetFieldTypeName(i), columnType))
				{
					return FieldTypes[i];
				}
			}
			return columnType;
		}
	}
}
