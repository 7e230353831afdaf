namespace ODataProvider 
{
	internal  class FieldDescriptor 
	{
		public FieldDescriptor(bool isSelected, bool isNullable, string name, string type, string alias, string label, bool isRequired)
		{
			this.IsSelected = isSelected;
			this.Name = name;
			this.IsNullable = isNullable;
			this.Type = type;
			this.Alias = alias;
			this.Label = label;
			this.IsRequired = isRequired;
		}
		public ItemList2<string> Values;
		public string Name = "";
		public bool IsSelected;
		public bool IsNullable;
		public string Type = "";
		public string Alias = "";
		public string Label = "";
		public bool IsRequired;
	}
}
