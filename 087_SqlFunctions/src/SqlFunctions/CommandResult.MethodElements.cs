namespace SqlFunctions
{
	/// <summary>j(methods, element): the element of a script block kept under each method it answers, as ScriptBlock hands
	/// the info its children's methods; following 089's readable twin OperationDescriptor.RegisterOperations, which its
	/// script element calls at the same place (no methods or no element: nothing kept; each name normalised, the first
	/// element of a name kept).</summary>
	internal partial class CommandResult
	{
		private TypedHashtable<string, ElementNode> operationInfos;

		public void j(string methods, ElementNode element)
		{
			if (StringUtil2.IsNullOrEmpty(methods) || element == null)
			{
				return;
			}
			string[] names = StringUtil2.Split(methods, true, ",");
			if (names.Length == 0)
			{
				return;
			}
			if (operationInfos == null)
			{
				operationInfos = new TypedHashtable<string, ElementNode>();
			}
			for (int i = 0; i < names.Length; i++)
			{
				string name = StringUtil2.NormalizeName(names[i]);
				if (!operationInfos.ContainsKey(name))
				{
					operationInfos.Put(name, element);
				}
			}
		}
	}
}
