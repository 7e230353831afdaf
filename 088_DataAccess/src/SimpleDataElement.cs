/*
 * Simple data element definition: a data type, minimum and maximum length, and an optional list of
 * allowed values with optional per-value attributes. IsAllowedValue checks input against that
 * list, IsEquivalentTo compares two definitions, and GetValueSource turns the definition into an
 * "sde" node. The value list and attribute map are created lazily, so a new element has neither
 * and accepts any value.
 */
using System.Collections;

namespace DataAccess
{



    // Element definition class
    internal sealed class SimpleDataElement : ElementRuleBase
	{
		public SimpleDataElement()
		{
		}
		/// <summary>
		/// This override returns 1 in every case; the stored minimum is read through GetMinLength2
		/// instead.
		/// </summary>
		public override int GetMinLength()
		{
			return 1;
		}
		public override int GetMaxLength()
		{
			return maxLength;
		}
		public void SetMaxLength(int value)
		{
			maxLength = value;
		}
		public int GetMinLength2()
		{
			return minLength;
		}
		public void SetMinLength(int value)
		{
			minLength = value;
		}
		public int GetDataType()
		{
			return dataType;
		}
		public void SetDataType(int value)
		{
			dataType = value;
		}
		public void SetEnumValues(ObjectList3 values)
		{
			enumValues = values;
		}
		public void SetAttributes(Hashtable values)
		{
			attributes = values;
		}
		public void AddEnumValue(string value)
		{
			if (enumValues == null)
			{
				enumValues = new ObjectList3();
			}
			enumValues.Add((object) value);
		}
		/// <summary>
		/// Every value joins the enum list, even when its attribute is empty, and adding the same
		/// value twice lists it twice. Only non-empty attributes get a map entry.
		/// </summary>
		public void AddAttribute(string value, string attribute)
		{
			if (attributes == null)
			{
				attributes = new Hashtable();
			}
			AddEnumValue(value);
			if (attribute != null && attribute.Length > 0)
			{
				DictionaryUtil.h((IDictionary) attributes, (object) value, (object) attribute);
			}
		}
		/// <summary>
		/// Returns an empty string when there is no map or it is empty; otherwise returns whatever
		/// DictionaryUtil.Y yields for the value.
		/// </summary>
		public string GetAttribute(string value)
		{
			if (attributes == null || DictionaryUtil.k(attributes) <= 0)
			{
				return "";
			}
			return (string) DictionaryUtil.Y((IDictionary) attributes, (object) value);
		}
		/// <summary>
		/// Each value goes to the buffer followed by the separator, including after the last one.
		/// Without a list, the result is an empty string.
		/// </summary>
		public string JoinEnumValues(char separator)
		{
			if (enumValues != null)
			{
				TextBuffer2 buffer = new TextBuffer2();
				for (int index = 0; index < enumValues.Count; index++)
				{
					buffer.Py((string) enumValues[index]).Py(separator);
				}
				return buffer.S();
			}
			return "";
		}
		public bool HasEnumValues()
		{
			return enumValues != null && enumValues.Count > 0;
		}
		/// <summary>
		/// An optional element accepts any value that EdiHelper.Y flags. Otherwise every value
		/// passes when there is no enum list, and with a list only exact members pass.
		/// </summary>
		public bool IsAllowedValue(string value)
		{
			if (IsOptional() && EdiHelper.Y(value))
			{
				return true;
			}
			return !HasEnumValues() || !(enumValues.IndexOf((object) value) < 0);
		}
		/// <summary>
		/// Values flagged by EdiHelper.Y add nothing. Splitting uses the null character, the same
		/// separator GetValueSource passes to JoinEnumValues.
		/// </summary>
		public void AddEnumValues(string values)
		{
			if (EdiHelper.Y(values))
			{
				return;
			}
			string[] parts = EdiHelper.q(values, '\x0');
			for (int count = parts.Length, index = 0; index < count; index++)
			{
				AddEnumValue(parts[index]);
			}
		}
		/// <summary>
		/// The other element must report minimum length 1 and pass the base check before the cast.
		/// After that, data type, stored lengths and the number of enum values must match, but the
		/// values themselves are not compared, so {A,B} and {C,D} count as equivalent.
		/// </summary>
		public override bool IsEquivalentTo(ElementRuleBase other)
		{
            if (other.GetMinLength() != 1)
			{
				return false;
			}
			if (!base.IsEquivalentTo(other))
			{
				return false;
			}
			SimpleDataElement element = (SimpleDataElement) (object) other;
			ObjectList3 ownValues = enumValues;
			ObjectList3 otherValues = element.enumValues;
			if (dataType == element.dataType && minLength == element.minLength && maxLength == element.maxLength)
			{
				return ((ownValues != null?ownValues.Count:0) == (otherValues != null?otherValues.Count:0));
			}
			return false;
		}
		/// <summary>
		/// minOccurs and maxOccurs come from GetUsage and GetOccurrence, and minLen comes from the
		/// stored minimum rather than the fixed 1 of GetMinLength.
		/// </summary>
		public override EdiDocumentNode GetValueSource()
		{
			ObjectList3 items = new ObjectList3();
			items.Add((object) ElementFactory.h("name", GetValue()));
			items.Add((object) ElementFactory.E("type", GetDataType()));
			items.Add((object) ElementFactory.E("minLen", GetMinLength2()));
			items.Add((object) ElementFactory.E("maxLen", GetMaxLength()));
			items.Add((object) ElementFactory.E("minOccurs", GetUsage()));
			items.Add((object) ElementFactory.E("maxOccurs", GetOccurrence()));
			items.Add((object) ElementFactory.h("enum", JoinEnumValues('\x0')));
			return ElementFactory.J("sde", items, "");
		}
		private int dataType;
		private ObjectList3 enumValues;
		private Hashtable attributes;
		/// <summary>
		/// Stays -1 until SetMaxLength is called.
		/// </summary>
		private int maxLength = -1;
		private int minLength;
	}
}
