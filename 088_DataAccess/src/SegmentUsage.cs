/*
 * One use of a segment, built from lists of element names and match rules, then resolved into a
 * cached element list on first request. Resolution can start from the owning SegmentDefinition's
 * expanded names, pull in a sibling usage's resolved list found by position, add own and added
 * names, and finally strip excluded ones. The owner is set by SegmentDefinition.AddChild. All
 * additions should happen before the first GetResolvedElements call, because the cached result is
 * never rebuilt.
 */
namespace DataAccess
{



	internal sealed class SegmentUsage : BaseCommand
	{
		public int GetPosition()
		{
			return position;
		}
		public void SetSegment(SegmentDefinition value)
		{
			segment = value;
		}
		public void SetPosition(int value)
		{
			position = value;
		}
		public void SetReferencePosition(int value)
		{
			referencePosition = value;
		}
		public void SetInheritsParent(bool value)
		{
			inheritsParent = value;
		}
		/// <summary>
		/// True places the name in the list that is always appended. False places it in the own
		/// list, which resolution skips when inheritsParent is set.
		/// </summary>
		public void AddElement(string elementName, bool added)
		{
			if (added)
			{
				this.addedElements.Add((object) elementName);
				return;
			}
			ownElements.Add((object) elementName);
		}
		public void AddExcludedElement(string elementName)
		{
			excludedElements.Add((object) elementName);
		}
		public void AddCondition(RuleCondition condition)
		{
			conditions.Add((object) condition);
		}
		/// <summary>
		/// Steps run in a fixed order: parent names, then the sibling's list, then own names (only
		/// without inheritance), then added names, then removal. Example: an inheriting usage whose
		/// parent has A,B,C, with added D and excluded B, gives A,C,D.
		/// </summary>
		public ObjectList3 GetResolvedElements()
		{
			if (resolvedElements == null)
			{
				resolvedElements = new ObjectList3();
				if (inheritsParent && segment != null)
				{
					AppendElements(resolvedElements, segment.GetExpandedElementNames(), false);
				}
				if (referencePosition > 0 && segment != null)
				{
					// A reference position of zero or less skips this step, and an unmatched
					// position adds nothing.
					SegmentUsage reference = segment.FindChildByPosition(referencePosition);
					if (reference != null)
					{
						AppendElements(resolvedElements, reference.GetResolvedElements(), false);
					}
				}
				if (!inheritsParent)
				{
					AppendElements(resolvedElements, ownElements, true);
				}
				AppendElements(resolvedElements, this.addedElements, true);
				RemoveElements(resolvedElements, excludedElements);
			}
			return resolvedElements;
		}
		/// <summary>
		/// Returns true at the first matching rule, and false when there are no rules. Mode 0
		/// compares name, element position, occurrence and sub position. Other modes compare value,
		/// occurrence and sub position and ignore element position. Equals is called on the rule's
		/// string, so a null name or value simply fails to match.
		/// </summary>
		public bool MatchesCondition(string name, string value, int elementPosition, int occurrence, int subPosition)
		{
			if (conditions.Count == 0)
			{
				return false;
			}
			for (int index = 0; index < conditions.Count; index++)
			{
				RuleCondition condition = (RuleCondition) conditions[index];
				if (condition.matchMode == 0)
				{
					if (condition.matchName.Equals(name) && condition.elementPosition == elementPosition && condition.occurrence == occurrence && condition.subPosition == subPosition)
					{
						return true;
					}
				}
				else
				{
					if (condition.matchValue.Equals(value) && condition.occurrence == occurrence && condition.subPosition == subPosition)
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// With expand, names that RangeHelper.a accepts go through its two-argument form. Without
		/// expand, names are copied as they are; this is used for lists that are already resolved,
		/// such as the parent's expanded names or a sibling's result.
		/// </summary>
		private void AppendElements(ObjectList3 target, ObjectList3 source, bool expand)
		{
			if (expand)
			{
				for (int index = 0; index < source.Count; index++)
				{
					string elementName = (string) source[index];
					if (RangeHelper.a(elementName))
					{
						RangeHelper.a(elementName, target);
					}
					else
					{
						target.Add((object) elementName);
					}
				}
				return;
			}
			for (int index = 0; index < source.Count; index++)
			{
				string elementName = (string) source[index];
				target.Add((object) elementName);
			}
		}
		/// <summary>
		/// Only the first match of each excluded name is removed, so for example A,B,A minus A
		/// gives B,A.
		/// </summary>
		private void RemoveElements(ObjectList3 target, ObjectList3 removed)
		{
			for (int index = 0; index < removed.Count; index++)
			{
				string elementName = (string) removed[index];
				for (int position = 0; position < target.Count; position++)
				{
					if (elementName.Equals(target[position]))
					{
						target.RemoveAt(position);
						break;
					}
				}
			}
		}
		private int position;
		private SegmentDefinition segment;
		private int referencePosition;
		private bool inheritsParent;
		private ObjectList3 ownElements = new ObjectList3();
		private ObjectList3 addedElements = new ObjectList3();
		private ObjectList3 excludedElements = new ObjectList3();
		private ObjectList3 conditions = new ObjectList3();
		private ObjectList3 resolvedElements;
	}
}
