/*
 * Splits a character stream into fixed-width fields and also holds two small group containers.
 * FieldRecordParser receives characters through its writer methods and fills its buffer field by
 * field according to fieldWidths. Each finished field's text, trimmed if trimValues is set, goes
 * to the resolver, and a line break ends the record by clearing the resolver's aliases. fieldIndex
 * and lineEnded carry the position between calls, and Close emits any last field and ends an
 * unterminated record.
 */
using System;

namespace ODataProvider
{
	internal class GroupIndex
	{
		public GroupIndex()
		{
			this.nameIndex.N("", this.groups.y());
			this.groups.Add(new NamedGroup(null));
		}

		private KeyValueMap<string, int> nameIndex = new KeyValueMap<string, int>();

		private ItemList<NamedGroup> groups = new ItemList<NamedGroup>();
	}
}

namespace ODataProvider
{
	internal sealed class NamedGroup
	{
		public NamedGroup(string name)
		{
			this.name = name;
		}

		private string name;

		private KeyValueMap<string, int> itemIndex = new KeyValueMap<string, int>();

		private ItemList<GroupItem> items = new ItemList<GroupItem>();
	}
}

namespace ODataProvider
{
	internal class FieldRecordParser : ICharBufferWriter
	{
		public void WriteCharsAll(char[] chars)
		{
			this.WriteCharRange(chars, 0, chars.Length);
		}

		public void WriteCharRange(char[] chars, int offset, int count)
		{
			int i = offset;
			while (i < offset + count)
			{
				this.WriteChar(chars[i]);
				i++;
			}
		}

		public void Flush()
		{
			// Discards the buffered text and position without passing anything to the resolver.
			this.buffer.C(0);
			this.fieldIndex = 0;
			this.lineEnded = false;
		}

		public void Close()
		{
			if (this.buffer.W() > 0)
			{
				this.EmitField();
			}
			if (!this.lineEnded)
			{
				this.EndRecord();
			}
		}

		private void EmitField()
		{
			string text = this.buffer.ToString();
			if (this.trimValues)
			{
				text = text.Trim();
			}
			this.resolver.ResolveAlias(text);
			this.buffer.C(0);
			this.fieldIndex++;
		}

		private void EmitEmptyField()
		{
			// A zero-width field is reported as null rather than as an empty string.
			this.resolver.ResolveAlias(null);
			this.fieldIndex++;
		}

		private void EndRecord()
		{
			this.resolver.ClearAliases();
			this.fieldIndex = 0;
			this.lineEnded = true;
		}

		private void WriteChar(char c)
		{
			if (c != '\n' && c != '\r')
			{
				// Characters beyond the last configured field are dropped until the line break.
				if (this.fieldIndex >= this.fieldWidths.Length)
				{
					return;
				}
				this.lineEnded = false;
				if (this.fieldWidths[this.fieldIndex] == 0)
				{
					this.EmitEmptyField();
					if (this.fieldIndex < this.fieldWidths.Length)
					{
						this.buffer.OGI(c);
					}
					return;
				}
				if (this.buffer.W() < this.fieldWidths[this.fieldIndex])
				{
					this.buffer.OGI(c);
					return;
				}
				// A field is emitted only when the next character arrives or the line ends, and
				// that character starts the following field.
				this.EmitField();
				if (this.fieldIndex < this.fieldWidths.Length)
				{
					this.buffer.OGI(c);
					return;
				}
			}
			else if (!this.lineEnded)
			{
				// If every field was already emitted, the line break ends the record without
				// emitting an extra field.
				if (this.fieldIndex < this.fieldWidths.Length)
				{
					this.EmitField();
				}
				this.EndRecord();
				return;
			}
		}

		private readonly IAliasResolver resolver;

		private readonly int[] fieldWidths;

		private int fieldIndex;

		private readonly SqlStringBuilder buffer;

		private bool lineEnded;

		private bool trimValues;
	}
}
