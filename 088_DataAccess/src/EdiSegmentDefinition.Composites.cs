namespace DataAccess
{
	/// <summary>
	/// The composite element rules of a segment's schema: EdifactStandard's DefineSegmentV4 adds UNB1...UNB6 with
	/// AddComposite(id, optional, description) and fills each through GetComposite(its position) with AddLeaf.
	/// </summary>
	internal partial class EdiSegmentDefinition
	{
		// EdifactStandard.DefineSegmentV4: a composite rule (ComplexElementGroup) with its id, usage (0 when optional, as ComplexElementGroup.AddLeaf marks its leaves) and description.
		public void AddComposite(string id, bool optional, string description)
		{
			ComplexElementGroup group = new ComplexElementGroup();
			group.SetValue(id);
			if (optional)
			{
				group.SetUsage(0);
			}
			group.SetLabel(description);
			elements.Add(group);
		}

		// EdifactStandard.DefineSegmentV4: the composite rule at a position ("GetComposite(n) relies on it, including index 5 for UNB6").
		public ComplexElementGroup GetComposite(int index) { return (ComplexElementGroup)elements[index]; }
	}
}
