/*
 * Parses one line made of a name followed by space-separated key="value" pairs, keeping the name
 * and two lists whose entries share an index, and writes them back in bracketed form such as [name
 * a="b"]. The getters, setters, RemoveAt and Count all rely on that shared index, so the two lists
 * must change together.
 */
using System;
using System.Data.CData.Shared;
using System.Resources;

namespace DataAccess
{
	internal sealed class CommandLine
	{
		public CommandLine()
		{
		}
		
		/// <summary>
		/// A line that is exactly "-" counts as valid and leaves the name and lists untouched.
		/// Pairs accepted before a failing part stay in the lists after false is returned.
		/// </summary>
		public bool Parse(string line)
		{
			if ("-".Equals(line))
			{
				return true;
			}
			string[] parts = line.Split(new char[]{' '});
			name = parts[0];
			int separator;
			{
				int index = 1;
				for (; index < parts.Length; index++)
				{
					separator = parts[index].IndexOf("=", StringComparison.Ordinal);
					// A part with no '=', or with '=' first or last, is rejected: "a=" and "=x"
					// both return false, and so does the empty part a double space produces.
					if (separator <= 0 || separator >= (parts[index].Length - 1))
					{
						return false;
					}
					string key = StringUtil2.o(parts[index], 0, separator);
					string value = StringUtil2.GO(parts[index], separator + 1);
					int length = value.Length;
					// The value derived from the text after '=' must be longer than two characters
					// and wrapped in double quotes, so an empty quoted value fails.
					if (length <= 2 || value[0] != '"' || value[length - 1] != '"')
					{
						return false;
					}
					keys.Add(key);
					values.Add(StringUtil2.o(value, 1, length - 1));
				}
			}
			return true;
		}
		
		public override string ToString()
		{
			string text = "[" + name;
			for (int index = 0; index < keys.Count; index++)
			{
				text = text + " " + keys[index] + "=\"" + values[index] + "\"";
			}
			text += "]";
			return text;
		}
		
		public string GetKey(int index)
		{
			return (string) keys[index];
		}
		
		public void SetKey(string key, int index)
		{
			keys.V(key, index);
		}
		
		public string GetValue(int index)
		{
			return (string) values[index];
		}

		public void SetValue(string value, int index)
		{
			values.V(value, index);
		}
		
		public string GetName()
		{
			return name;
		}
		
		public void SetName(string value)
		{
			name = value;
		}
		
		public int Count()
		{
			return keys.Count;
		}
		
		public void RemoveAt(int index)
		{
			keys.f(index);
			values.f(index);
		}
		private string name = "";
		private ObjectList3 keys = new ObjectList3();
		private ObjectList3 values = new ObjectList3();
	}
}
