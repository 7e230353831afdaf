/*
 * Abstract base for nodes that carry a name, a value, a label, a repeat count and a sequence
 * number. Repeat and sequence start at 1, and ResetState restores those values. Subclasses must
 * supply GetCategory and GetMaxLength, and they can supply children through GetChildren.
 */
using System;

namespace ODataProvider
{
	internal abstract class SegmentNodeBase : AmqpObject
	{
		//------------------------------------------------------------------------------
		private int repeat;
		private string name = "";
		private int sequence;
		private string value = "";
		private string label = "";

		//------------------------------------------------------------------------------

		public SegmentNodeBase()
		{
				repeat = 1;
				sequence = 1;
		}

		/// <summary>
		/// Puts the fields back to their constructed state: repeat and sequence become 1, and the
		/// strings become empty.
		/// </summary>
		public virtual void ResetState()
		{
				repeat = 1;
				sequence = 1;
				label = "";
				name = "";
				value = "";
		}

		public int GetSequence()
		{
				return sequence;
		}

		//------------------------------------------------------------------------------

		public void SetSequence(int newSequence)
		{
				sequence = newSequence;
		}

		//------------------------------------------------------------------------------

		public int GetRepeat()
		{
				return repeat;
		}

		//------------------------------------------------------------------------------

		public void SetRepeat(int newRepeat)
		{
				repeat = newRepeat;
		}

		//------------------------------------------------------------------------------

		public string GetName()
		{
				return name;
		}

		//------------------------------------------------------------------------------

		public void SetName(string newName)
		{
				name = newName;
		}

		//------------------------------------------------------------------------------

		public string GetValue()
		{
				return value;
		}

		//------------------------------------------------------------------------------

		public void SetValue(string newValue)
		{
				value = newValue;
		}

		//------------------------------------------------------------------------------

		public string GetLabel()
		{
				return label;
		}

		//------------------------------------------------------------------------------

		public void SetLabel(string newLabel)
		{
				label = newLabel;
		}

		//------------------------------------------------------------------------------

		public bool IsRepeatDepleted()
		{
				// A repeat of 0 or less counts as used up, so a negative repeat also returns true.
				return GetRepeat() <= 0;
		}

		//------------------------------------------------------------------------------

		public virtual bool IsSameAs(SegmentNodeBase other)
		{
				// Compares all five fields but no state from the base class. The strings are
				// compared with Equals and never null-checked, so a null name, value or label on
				// this node throws.
				return name.Equals(other.name) && value.Equals(other.value) && repeat == other.repeat && sequence == other.sequence && label.Equals(other.label);
		}

		//------------------------------------------------------------------------------

		public bool IsComposite()
		{
				// Category 2 marks a composite node; categories come from the subclass's
				// GetCategory.
				return GetCategory() == 2;
		}

		public abstract int GetCategory();

		public virtual XmlNode GetChildren()
		{
				// The default is null, meaning no children; subclasses can override this.
				return null;
		}

		public abstract int GetMaxLength();
		//------------------------------------------------------------------------------

		public virtual void Yz(SegmentNodeBase other)
		{
				// Copies the base state first, then all five fields; the strings are shared by
				// reference.
				base.Yz((AmqpObject)other);
				name = other.name;
				value = other.value;
				label = other.label;
				repeat = other.GetRepeat();
				sequence = other.GetSequence();
		}
	}
}
