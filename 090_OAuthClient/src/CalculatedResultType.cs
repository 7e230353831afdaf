namespace OAuthClient
{
	internal static partial class RequestDispatcher
	{
		/// <summary>
		/// A calculated column's result type (GetList's ResultType, a SharePoint field type name) in the words of FieldTypeNames,
		/// as GetListFields, GetListColumns' twin, writes the result type of its calculated fields: "Number" gives "number"; a
		/// name it does not hold gives "text", as FieldTypeNames does for a type it does not hold; none stays none.
		/// </summary>
		public static string k(string resultType)
		{
			if (StringUtil2.Tk(resultType))
			{
				return "";
			}
			for (int i = 0; i <= 33; i++)
			{
				if (StringUtil2.kC(FieldTypeNames.GetFieldTypeName(i), resultType))
				{
					return FieldTypeNames.GetFieldTypeName(i);
				}
			}
			return "text";
		}
	}
}
