using System.Collections.Generic;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace DataAccess
{
	/// <summary>
	/// The JSON writing side of EdiWriter, as X12Reader and EdiDocumentWriter write EDI documents as JSON: objects and
	/// arrays opened and closed (BeginObject/EndObject, BeginArray/EndArray; EdiDocumentWriter's StartEntry/EndEntry,
	/// StartBody/EndBody), a property name before a nested value (WritePropertyName, WriteName) and a named value
	/// (WriteValue, WriteHeader) of a kind: 2 a text, 3 a number, 4 a boolean (written as given), 5 null. GetText gives
	/// what was written, and with clear starts over, so a reader can take the document part by part. Its reading side
	/// (the DNS client's short names) is in src/EdiWriter.Reading.cs.
	/// </summary>
	internal sealed partial class EdiWriter
	{
		private readonly object owner;
		private readonly object syncRoot;
		private readonly StringBuilder text = new StringBuilder();
		private readonly Stack<bool> hasMembers = new Stack<bool>();
		private bool afterName;

		public EdiWriter(object owner, object syncRoot)
		{
			this.owner = owner;
			this.syncRoot = syncRoot;
		}

		public void BeginObject() { Open('{'); }

		public void EndObject() { Close('}'); }

		public void BeginArray() { Open('['); }

		public void EndArray() { Close(']'); }

		public void WritePropertyName(string name)
		{
			Separate();
			text.Append(Quote(name)).Append(':');
			afterName = true;
		}

		public void WriteValue(string name, string value, int kind)
		{
			WritePropertyName(name);
			afterName = false;
			if (value == null || kind == 5)
			{
				text.Append("null");
			}
			else if (kind == 3 || kind == 4)
			{
				text.Append(value);
			}
			else
			{
				text.Append(Quote(value));
			}
		}

		public void StartEntry() { BeginObject(); }

		public void EndEntry() { EndObject(); }

		public void StartBody() { BeginArray(); }

		public void EndBody() { EndArray(); }

		public void WriteName(string name) { WritePropertyName(name); }

		public void WriteHeader(string name, string value, int kind) { WriteValue(name, value, kind); }

		public string GetText(bool clear)
		{
			string result = text.ToString();
			if (clear)
			{
				text.Clear();
			}
			return result;
		}

		private void Open(char bracket)
		{
			Separate();
			afterName = false;
			text.Append(bracket);
			hasMembers.Push(false);
		}

		private void Close(char bracket)
		{
			if (hasMembers.Count > 0)
			{
				hasMembers.Pop();
			}
			text.Append(bracket);
		}

		/// <summary>A comma before every member of a container but its first (a value right after its name takes none).</summary>
		private void Separate()
		{
			if (afterName)
			{
				afterName = false;
				return;
			}
			if (hasMembers.Count > 0)
			{
				if (hasMembers.Peek())
				{
					text.Append(',');
				}
				else
				{
					hasMembers.Pop();
					hasMembers.Push(true);
				}
			}
		}

		private static string Quote(string value)
		{
			return "\"" + JsonEncodedText.Encode(value ?? "", JavaScriptEncoder.UnsafeRelaxedJsonEscaping).ToString() + "\"";
		}
	}
}
