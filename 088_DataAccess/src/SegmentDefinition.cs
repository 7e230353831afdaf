/*
 * Segment definition holding a name, an ordered list of element names and a list of SegmentUsage
 * children. Expanded element names are built lazily through RangeHelper and cached until the next
 * AddElementName. Each child added gets a back-reference to this segment, which it uses to resolve
 * its own elements.
 */
namespace DataAccess
{



	internal sealed class SegmentDefinition : BaseCommand
	{
		public SegmentDefinition(string name)
		{
			this.name = name;
		}
		public string GetName()
		{
			return name;
		}
		public void AddElementName(string elementName)
		{
			elementNames.Add((object) elementName);
			// Clears the cache so the next GetExpandedElementNames call rebuilds it with the new
			// name.
			expandedElementNames = null;
		}
		public ObjectList3 GetExpandedElementNames()
		{
			if (expandedElementNames == null)
			{
				expandedElementNames = new ObjectList3();
				for (int index = 0; index < elementNames.Count; index++)
				{
					string elementName = (string) elementNames[index];
					// Names that RangeHelper.a accepts go, with the result list, to its
					// two-argument form; other names are added as they are.
					if (RangeHelper.a(elementName))
					{
						RangeHelper.a(elementName, expandedElementNames);
					}
					else
					{
						expandedElementNames.Add((object) elementName);
					}
				}
			}
			return expandedElementNames;
		}
		public void AddChild(SegmentUsage usage)
		{
			if (usage != null)
			{
				usage.SetSegment(this);
				children.Add((object) usage);
			}
		}
		public ObjectList3 GetChildren()
		{
			return children;
		}
		/// <summary>
		/// Linear scan that returns the first child with the position, or null. With duplicate
		/// positions, only the earliest child is found.
		/// </summary>
		public SegmentUsage FindChildByPosition(int position)
		{
			for (int index = 0; index < children.Count; index++)
			{
				SegmentUsage child = (SegmentUsage) children[index];
				if (child.GetPosition() == position)
				{
					return child;
				}
			}
			return null;
		}
		private string name;
		private ObjectList3 expandedElementNames;
		private ObjectList3 elementNames = new ObjectList3();
		private ObjectList3 children = new ObjectList3();
	}
}
