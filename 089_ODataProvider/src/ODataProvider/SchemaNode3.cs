/*
 * One node of a message schema tree, a segment or group created by SchemaParser. It carries name,
 * reference, alias, occurrence limits, level, index, position, description and an optional code
 * value. Child nodes are attached with AddChild. GetDisplayName, GetLabel and ToString each choose
 * among name, reference and alias in their own order.
 */
namespace ODataProvider
{
	internal sealed class SchemaNode3 : AmqpObject
	{
		private string name = null;

		private int minOccurs = 1;

		private string reference = null;

		/// <summary>
		/// SchemaParser stores -1 here for maxOccurs="unbounded".
		/// </summary>
		private int maxOccurs = 1;

		private string alias = null;

		private int level;

		private int index = 1;

		private string description = null;

		/// <summary>
		/// Stays null until the first AddChild, so GetChildren can return null; HasChildren treats
		/// null and empty alike.
		/// </summary>
		private ObjectList2 children = null;

		private int position = 1;

		private string codeValue = null;

		public string GetName()
		{
			return this.name;
		}

		public void SetName(string value)
		{
			this.name = value;
		}

		public string GetReference()
		{
			return this.reference;
		}

		public void SetReference(string value)
		{
			this.reference = value;
		}

		public string GetAlias()
		{
			return this.alias;
		}

		public void SetAlias(string value)
		{
			this.alias = value;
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

		public int GetLevel()
		{
			return this.level;
		}

		public void SetLevel(int value)
		{
			this.level = value;
		}

		public int GetIndex()
		{
			return this.index;
		}

		public void SetIndex(int value)
		{
			this.index = value;
		}

		public string GetDescription()
		{
			return this.description;
		}

		public void SetDescription(string value)
		{
			this.description = value;
		}

		public int GetPosition()
		{
			return this.position;
		}

		public void SetPosition(int value)
		{
			this.position = value;
		}

		public ObjectList2 GetChildren()
		{
			return this.children;
		}

		public string GetCodeValue()
		{
			return this.codeValue;
		}

		public void SetCodeValue(string value)
		{
			this.codeValue = value;
		}

		public void AddChild(SchemaNode3 child)
		{
			if (this.children == null)
			{
				this.children = new ObjectList2();
			}
			this.children.Add(child);
		}

		public bool HasChildren()
		{
			return this.children != null && this.children.Count > 0;
		}

		/// <summary>
		/// Follows first children down to a leaf and returns that leaf's name, or its reference
		/// when the name is null. For example, an LSLoop1 node whose first child is the LS segment
		/// yields "LS".
		/// </summary>
		public string GetDisplayName()
		{
			if (this.HasChildren())
			{
				return ((SchemaNode3)this.children[0]).GetDisplayName();
			}
			if (this.GetName() != null)
			{
				return this.GetName();
			}
			return this.GetReference();
		}

		/// <summary>
		/// Prefers alias, then reference, then name, taking the first that is non-null.
		/// </summary>
		public string GetLabel()
		{
			if (this.GetAlias() != null)
			{
				return this.GetAlias();
			}
			if (this.GetReference() != null)
			{
				return this.GetReference();
			}
			return this.GetName();
		}

		/// <summary>
		/// Unlike GetLabel, this ignores alias and skips any value for which StringHelper.ia is
		/// true, ending at the base ToString.
		/// </summary>
		public override string ToString()
		{
			if (!StringHelper.ia(this.GetReference()))
			{
				return this.GetReference();
			}
			if (!StringHelper.ia(this.GetName()))
			{
				return this.GetName();
			}
			return base.ToString();
		}
	}
}
