namespace DataAccess
{
	/// <summary>
	/// SefDocument.AddRecord/GetRecords (the caller settles it): a record definition of a SEF file keyed by its name (w), with
	/// the text that defines it (what follows the '=' of its line).
	/// </summary>
	internal sealed class RecordDefinition
	{
		private readonly string name;
		private readonly string definition;

		public RecordDefinition(string name, string definition)
		{
			this.name = name ?? "";
			this.definition = definition ?? "";
		}

		public string w() { return name; }
		public string GetDefinition() { return definition; }
	}

	/// <summary>
	/// SefDocument.AddComponent/FindComponent (the caller settles it): a composite definition of a SEF file keyed by its name (J),
	/// with the text that defines it.
	/// </summary>
	internal sealed class ComponentDefinition
	{
		private readonly string name;
		private readonly string definition;

		public ComponentDefinition(string name, string definition)
		{
			this.name = name ?? "";
			this.definition = definition ?? "";
		}

		public string J() { return name; }
		public string GetDefinition() { return definition; }
	}
}
