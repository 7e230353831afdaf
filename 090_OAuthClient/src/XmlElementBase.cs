/*
 * Provides JSON-style reading and writing for derived classes through two IEdiOutput instances.
 * Writer is filled by the Write helpers. Reader is loaded by UQ, moved by path, and queried for
 * names, text and children. AccessProperty exposes the reader's position and contents as
 * X-prefixed settings, and the TryRead helpers fetch a single value.
 */
using OAuthClient;

namespace OAuthClient
{
	internal abstract class XmlElementBase : ProviderHelper
	{
		protected internal IEdiOutput Writer;

		protected internal IEdiOutput Reader;

		/// <summary>
		/// Shared scratch buffer for ReadInt and ReadLong, overwritten on every call.
		/// </summary>
		private ByteBuffer numberBuffer = new ByteBuffer();

		public XmlElementBase(object owner, object context)
			: base(owner, context)
		{
			Writer = new IEdiOutput(owner, context);
			Reader = new IEdiOutput(owner, context);
			ResetState();
		}

		private void ResetState()
		{
			ResetWriter();
			ResetReader();
			numberBuffer.o();
		}

		public DirEntryList GetChildren()
		{
			return Reader.M();
		}

		public int ChildCount()
		{
			return Reader.c();
		}

		public string CurrentName()
		{
			return Reader.P();
		}

		public string ParentPath()
		{
			return Reader.B();
		}

		public string PathValue()
		{
			return Reader.j();
		}

		public void SetPath(string path)
		{
			Reader.Z(path);
		}

		public string SubTreeValue()
		{
			return Reader.l();
		}

		public string TextValue()
		{
			return Reader.W();
		}

		public override void Reinitialize()
		{
			base.Reinitialize();
			// The base class is reinitialized first, then Writer, Reader and the scratch buffer
			// are reset.
			ResetState();
		}

		protected internal override string AccessProperty(SettingReader setting)
		{
			if (setting.a("XChildCount"))
			{
				if (setting.P())
				{
					return string.Concat(ChildCount());
				}
			}
			else if (setting.a("XChildName"))
			{
				if (setting.P())
				{
					int num = setting.r();
					// Out-of-range indexes give an empty string.
					if (num >= 0 && num < ChildCount())
					{
						return ((JsonEntry)GetChildren()[num]).M();
					}
				}
			}
			else if (setting.a("XChildXText"))
			{
				if (setting.P())
				{
					int num2 = setting.r();
					if (num2 >= 0 && num2 < ChildCount())
					{
						return ((JsonEntry)GetChildren()[num2]).x();
					}
				}
			}
			else if (setting.a("XElement"))
			{
				if (setting.P())
				{
					return CurrentName();
				}
			}
			else if (setting.a("XParent"))
			{
				if (setting.P())
				{
					return ParentPath();
				}
			}
			else if (setting.a("XPath"))
			{
				if (setting.P())
				{
					return PathValue();
				}
				// XPath is the only X entry that can be changed; the others return an empty string
				// on the store path.
				SetPath(setting.x());
			}
			else if (setting.a("XSubTree"))
			{
				if (setting.P())
				{
					return SubTreeValue();
				}
			}
			else if (setting.a("XText"))
			{
				if (setting.P())
				{
					return TextValue();
				}
			}
			else
			{
				return base.AccessProperty(setting);
			}
			return "";
		}

		protected internal override void UQ(ByteBuffer data)
		{
			// The reader is reset even for empty data, so empty input leaves no document from an
			// earlier call.
			ResetReader();
			if (data.N() != 0)
			{
				Reader.E(data.P());
				Reader.SO();
				// This uses the same Reader.Z call as SetPath to move to "/json", so later paths
				// can start from there.
				Reader.Z("/json");
			}
		}

		internal void ResetWriter()
		{
			Writer.SS();
			Writer.c(true);
			Writer.EE(3);
		}

		internal void WriteArray(string name, PathSegments values, int valueType)
		{
			// EU is called only for a non-null name that passes the q check; otherwise the array
			// is written without it.
			if (name != null && ((ConfigBase)this).q(name) > 0)
			{
				Writer.EU(name);
			}
			Writer.ST();
			for (int i = 0; i < values.c(); i++)
			{
				Writer.V(values.Y(i), valueType);
			}
			Writer.Sc();
		}

		internal void WriteNonEmptyArray(string name, PathSegments values, int valueType)
		{
			// Unlike WriteArray, nothing is written at all when the name is missing, or when
			// values is null or has a c() of 0.
			if (name != null && ((ConfigBase)this).q(name) > 0 && values != null && values.c() != 0)
			{
				WriteArray(name, values, valueType);
			}
		}

		internal void WriteStringValue(string name, string value)
		{
			Writer.g(name, value, 2);
		}

		internal void WriteValue(string name, string value, int valueType)
		{
			// The write is skipped when either the name or the value is null or fails the q check;
			// WriteStringValue has no such check.
			if (name != null && ((ConfigBase)this).q(name) > 0 && value != null && ((ConfigBase)this).q(value) > 0)
			{
				Writer.g(name, value, valueType);
			}
		}

		internal void WriteBool(string name, bool value)
		{
			// WriteBool, WriteInt and WriteLong pass the fixed codes 4, 3 and 3, with the value
			// already turned into text.
			Writer.g(name, value ? "true" : "false", 4);
		}

		internal void WriteInt(string name, int value)
		{
			Writer.g(name, string.Concat(value), 3);
		}

		internal void WriteLong(string name, long value)
		{
			Writer.g(name, string.Concat(value), 3);
		}

		internal void ResetReader()
		{
			Reader.SS();
			Reader.c(true);
			Reader.EE(3);
		}

		internal void ReadArrayInto(PathSegments values)
		{
			values.E();
			// The value returned by Reader.Sd() is handed back to Reader.EJ in the finally block,
			// so it is restored even when reading a child throws.
			bool previous = Reader.Sd();
			try
			{
				DirEntryList children = GetChildren();
				int num = ChildCount();
				for (int i = 0; i < num; i++)
				{
					values.B(((JsonEntry)children[i]).x());
				}
			}
			finally
			{
				Reader.EJ(previous);
			}
		}

		internal bool IsTrue()
		{
			return ((ConfigBase)this).c("true", TextValue()) == 0;
		}

		internal int ReadInt()
		{
			numberBuffer.B(TextValue());
			return numberBuffer.x();
		}

		internal long ReadLong()
		{
			numberBuffer.B(TextValue());
			return numberBuffer.W();
		}

		internal bool IsNull()
		{
			return ((ConfigBase)this).c("null", TextValue()) == 0;
		}

		internal void AppendPath(string basePath, string relativePath)
		{
			SetPath(basePath + relativePath);
		}

		internal void AppendIndex(string path, int index)
		{
			AppendIndexed(path, index, "");
		}

		internal void AppendIndexed(string path, int index, string suffix)
		{
			// Example: path "/json/items", index 2 and suffix "/id" give "/json/items/[2]/id".
			SetPath(path + "/[" + index + "]" + suffix);
		}

		internal bool HasPath(string path)
		{
			return Reader.ED(path);
		}

		internal bool TryRead(string path, ByteBuffer result)
		{
			return TryReadPath(path, false, result);
		}

		internal bool TryReadPath(string path, bool skipNull, ByteBuffer result)
		{
			// The saved path is put back only after a successful read; both false returns skip the
			// restore.
			string savedPath = Reader.j();
			if (!KeyExists(path))
			{
				return false;
			}
			// With skipNull set, a value whose text is "null" counts as absent.
			if (skipNull && IsNull())
			{
				return false;
			}
			result.B(Reader.W());
			Reader.Z(savedPath);
			return true;
		}

		internal bool KeyExists(string path)
		{
			return Reader.EG(path);
		}

		internal bool KeyPathExists(string basePath, string relativePath)
		{
			return KeyExists(basePath + relativePath);
		}
	}
}
