/*
 * Node of the schema tree: a segment or group with occurrence limits, labels and an ordered child
 * list built by AddChild.
 */
namespace DataAccess
{
	internal sealed class SchemaSegment : BaseCommand
	{
		private string name;

		/// <summary>
		/// Occurrence limits default to 1..1; SchemaParser stores -1 in maxOccurs for unbounded.
		/// </summary>
		private int minOccurs = 1;

		private string description;

		private int maxOccurs = 1;

		private string code;

		private int position;

		private int repeatMin = 1;

		private string typeName;

		/// <summary>
		/// Created on the first AddChild, so GetChildren returns null for a node that never had a
		/// child; HasChildren covers both null and empty.
		/// </summary>
		private ObjectList3 children;

		private int depth = 1;

		private string reference;

		public SchemaSegment()
		{
		}

		public string GetName()
		{
			return this.name;
		}

		public void SetName(string value)
		{
			this.name = value;
		}

		public string GetDescription()
		{
			return this.description;
		}

		public void SetDescription(string value)
		{
			this.description = value;
		}

		public string GetCode()
		{
			return this.code;
		}

		public void SetCode(string value)
		{
			this.code = value;
		}

		public int GetMinOccurs()
		{
			return this.minOccurs;
		}

		public void SetMinOccurs(int value)
		{
			this.minOccurs = value;
		}

		public int GetMaxOccurs()
		{
			return this.maxOccurs;
		}

		public void SetMaxOccurs(int value)
		{
			this.maxOccurs = value;
		}

		public int GetPosition()
		{
			return this.position;
		}

		public void SetPosition(int value)
		{
			this.position = value;
		}

		public int GetRepeatMin()
		{
			return this.repeatMin;
		}

		public void SetRepeatMin(int value)
		{
			this.repeatMin = value;
		}

		public string GetTypeName()
		{
			return this.typeName;
		}

		public void SetTypeName(string value)
		{
			this.typeName = value;
		}

		public int GetDepth()
		{
			return this.depth;
		}

		public void SetDepth(int value)
		{
			this.depth = value;
		}

		public ObjectList3 GetChildren()
		{
			return this.children;
		}

		public string GetReference()
		{
			return this.reference;
		}

		public void SetReference(string value)
		{
			this.reference = value;
		}

		public void AddChild(SchemaSegment child)
		{
			if (this.children == null)
			{
				this.children = new ObjectList3();
			}
			this.children.Add(child);
		}

		public bool HasChildren()
		{
			return this.children != null && this.children.Count > 0;
		}

		/// <summary>
		/// Follows first children down to a leaf and returns its name, or its description when the
		/// name is null; for an LSLoop1 group whose first child is LS, that gives "LS".
		/// </summary>
		public string GetRootName()
		{
			string result;
			if (this.HasChildren())
			{
				result = ((SchemaSegment)this.children[0]).GetRootName();
			}
			else if (this.GetName() != null)
			{
				result = this.GetName();
			}
			else
			{
				result = this.GetDescription();
			}
			return result;
		}

		/// <summary>
		/// Prefers code, then description, then name, each taken when not null.
		/// </summary>
		public string GetDisplayName()
		{
			string result;
			if (this.GetCode() != null)
			{
				result = this.GetCode();
			}
			else if (this.GetDescription() != null)
			{
				result = this.GetDescription();
			}
			else
			{
				result = this.GetName();
			}
			return result;
		}

		/// <summary>
		/// Prefers description, then name, each taken when TQ does not hold for it, and otherwise
		/// falls back to base.ToString().
		/// </summary>
		public override string ToString()
		{
			string result;
			if (!StringUtil2.TQ(this.GetDescription()))
			{
				result = this.GetDescription();
			}
			else if (!StringUtil2.TQ(this.GetName()))
			{
				result = this.GetName();
			}
			else
			{
				result = base.ToString();
			}
			return result;
		}
	}
}
