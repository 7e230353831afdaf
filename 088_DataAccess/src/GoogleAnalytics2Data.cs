/*
 * Provides a growable int stack, a trail of named levels that renders slash paths, a tokenizer for
 * dotted and bracketed path expressions, and a reader for length-prefixed binary records.
 * EntryLocator.Load wraps root's bytes in a PacketBuffer3, reads a version byte and a mode byte,
 * then parses RecordEntry values until no bytes remain, passing the mode to each. Navigate must
 * follow Load, since it only searches the loaded entries. It picks one entry by key and then by
 * label, and copies that entry's items, label and joined segments into target, cursor and
 * pathBuilder.
 */
using System;
using System.Collections.Generic;

namespace DataAccess
{
	internal sealed class IntStack3
	{

		public void Reset()
		{
			this.count = 0;
		}

		
		/// <summary>
		/// Grows after the write once count reaches capacity, so a free slot always exists for the
		/// next push: the 16th push makes count 16 and doubles capacity to 32.
		/// </summary>
		public void Push(int a)
		{
			this.items[this.count++] = a;
			if (this.count == this.capacity)
			{
				this.capacity *= 2;
				int[] d = new int[this.capacity];
				Array.Copy(this.items, 0, d, 0, this.count);
				this.items = d;
			}
		}

		
		/// <summary>
		/// Pop and Peek on an empty stack index -1 and throw.
		/// </summary>
		public int Pop()
		{
			return this.items[--this.count];
		}

		
		public int Peek()
		{
			return this.items[this.count - 1];
		}

		
		public int Count()
		{
			return this.count;
		}

		private int[] items = new int[16];

		
		private int capacity = 16;

		private int count;
	}
	
	internal sealed class PathTrail
	{

		/// <summary>
		/// Grows before writing, then bumps this level's counter, which is not reset here, so it
		/// counts how many times this depth has been pushed since it was last cleared.
		/// </summary>
		public void Push(string a)
		{
			if (this.depth == this.capacity)
			{
				this.capacity *= 2;
				string[] array = new string[this.capacity];
				Array.Copy(this.names, 0, array, 0, this.depth);
				this.names = array;
				int[] array2 = new int[this.capacity];
				Array.Copy(this.values, 0, array2, 0, this.depth);
				this.values = array2;
				int[] array3 = new int[this.capacity];
				Array.Copy(this.counters, 0, array3, 0, this.depth);
				this.counters = array3;
			}
			this.counters[this.depth]++;
			this.names[this.depth] = a;
			this.values[this.depth] = 0;
			this.depth++;
		}

		
		/// <summary>
		/// Clears the counter one level below the top, so a popped element's children restart at 1
		/// while siblings keep counting: Push(""), Pop(), Push("") leaves counters[0] at 2 and
		/// ToPath gives "/[2]". The guard avoids indexing past a full array.
		/// </summary>
		public void Pop()
		{
			if (this.depth < this.capacity)
			{
				this.counters[this.depth] = 0;
			}
			this.depth--;
		}

		
		public void SetMarker(int a)
		{
			this.marker = a;
		}

		
		public int Marker()
		{
			return this.marker;
		}

		
		public string CurrentName()
		{
			return this.names[this.depth - 1];
		}

		
		public string NameAt(int a)
		{
			return this.names[a];
		}

		
		/// <summary>
		/// SetValue and Increment act on the top level's value, which each Push resets to 0.
		/// </summary>
		public void SetValue(int a)
		{
			this.values[this.depth - 1] = a;
		}

		
		public int ValueAt(int a)
		{
			return this.values[a];
		}

		
		public void Increment()
		{
			this.values[this.depth - 1]++;
		}

		
		public int Depth()
		{
			return this.depth;
		}

		
		/// <summary>
		/// Named levels render as "/name"; empty names render as "/[n]" using that level's counter.
		/// </summary>
		public string ToPath()
		{
			string text = "";
			for (int i = 0; i < this.depth; i++)
			{
				if (this.names[i].Length > 0)
				{
					text = text + "/" + this.names[i];
				}
				else
				{
					text = text + "/[" + this.counters[i] + "]";
				}
			}
			return text;
		}

		
		private string[] names = new string[16];

		
		private int[] values = new int[16];

		
		private int[] counters = new int[16];

		
		private int capacity = 16;

		private int depth;

		private int marker;
	}
	
	internal sealed class PathParser
	{
		
		public void Load(string a)
		{
			this.tokens = PathParser.Tokenize(a);
			this.index = 0;
		}

		
		public string Next()
		{
			if (this.tokens == null || !this.HasNext())
			{
				return null;
			}
			return this.tokens[this.index++];
		}

		
		public bool HasNext()
		{
			return this.tokens != null && this.index < this.tokens.Count;
		}

		
		/// <summary>
		/// After the StringUtil2.TQ check, a leading '$' or a "['" … "']" pair marks an expression,
		/// and a leading '/' never does. Otherwise the first '.' must follow some text and precede
		/// a character other than '.' or '/': "a.b" passes; "a..b", "a." and ".x" fail.
		/// </summary>
		public static bool IsPathExpression(string a)
		{
			if (StringUtil2.TQ(a))
			{
				return false;
			}
			if (a[0] == '$')
			{
				return true;
			}
			if (a[0] == '/')
			{
				return false;
			}
			if (a.IndexOf("['", StringComparison.Ordinal) >= 0 && a.IndexOf("']", StringComparison.Ordinal) > 0)
			{
				return true;
			}
			int num = a.IndexOf('.');
			return num > 0 && a.Length > num + 1 && a[num + 1] != '.' && a[num + 1] != '/';
		}

		
		private static List<string> Tokenize(string a)
		{
			List<string> list = new List<string>();
			int num = 0;
			int length = a.Length;
			char current;
			char previous = '0';
			if (length <= 0)
			{
				return list;
			}
			for (int i = 0; i < length; i++)
			{
				current = a[i];
				switch (current)
				{
				// Jumps i to the matching closing quote so dots and brackets inside quotes don't
				// split tokens; with no closing quote, scanning resumes after the quote.
				case '\'':
				{
					for (int j = i + 1; j < length; j++)
					{
						if (a[j] == '\'')
						{
							i = j;
							break;
						}
					}
					break;
				}
				case '.':
				{
					// A second consecutive dot emits ".." instead of an empty segment.
					if (previous == '.')
					{
						list.Add("..");
					}
					else if (i - num > 0)
					{
						list.Add(StringUtil2.o(a, num, i));
					}
					num = i + 1;
					break;
				}
				case '[':
				{
					if (i - num > 0)
					{
						list.Add(StringUtil2.o(a, num, i));
					}
					// The bracket token starts at '[' itself, so ']' can emit the whole "[0]".
					num = i;
					break;
				}
				case ']':
				{
					// previous holds the opening quote after a skip, so "['x']" takes the branch
					// whose indices num + 2 and i - 1 drop the [' and the closing quote.
					if (previous == '\'')
					{
						list.Add(StringUtil2.o(a, num + 2, i - 1));
					}
					else
					{
						list.Add(StringUtil2.o(a, num, i + 1));
					}
					num = i + 1;
					break;
				}
				}
				previous = current;
			}
			// Text after the last separator becomes the final token.
			if (num < length)
			{
				list.Add(StringUtil2.GO(a, num));
			}
			return list;
		}

		private List<string> tokens;

		
		private int index;
	}
	
	internal sealed class RecordEntry
	{
		
		public RecordEntry()
		{
			this.size = 0;
			this.nameCount = 0;
			this.offset = 0;
			this.flags = 0;
			this.kind = 0;
			this.extra = 0;
			this.key = 0;
		}

		
		/// <summary>
		/// num marks the position just after the size field, so size - position + num is the number
		/// of declared bytes still unread. With size 30, num 10 and position 36, 4 bytes remain and
		/// extra is read. Mode 1 records carry no offset field.
		/// </summary>
		public void Read(int a, PacketBuffer3 d)
		{
			this.size = d.ReadInt32();
			int num = d.GetPosition();
			this.nameCount = d.ReadInt16();
			this.label.b(d.ReadBytes(d.ReadInt16()));
			for (int i = 0; i < this.nameCount; i++)
			{
				this.segments.f(StringUtil2.xh(d.ReadBytes(d.ReadInt16())));
			}
			if (a != 1)
			{
				this.offset = d.ReadInt32();
			}
			this.flags = d.ReadInt32();
			this.kind = d.ReadByte();
			this.key = d.ReadInt16();
			int num2 = d.ReadInt16();
			this.items.Assign(d.ReadBytes(num2), 0, num2);
			if (this.size - d.GetPosition() + num >= 4)
			{
				this.extra = d.ReadInt32();
			}
		}

		public int size;

		
		public int nameCount;

		
		public int offset;

		public int flags;

		public int kind;

		public int extra;

		public int key;

		public ByteBuffer2 label = new ByteBuffer2();
		
		public StringList segments = new StringList();

		public DigestState items = new DigestState();
	}
	
	internal sealed class EntryLocator
	{
		public int version;

		public int mode;

		public void Load()
		{
			PacketBuffer3 d = new PacketBuffer3(CertificateHelper.jA(this.root.f()));
			this.version = d.ReadByte();
			this.mode = d.ReadByte();
			while (d.GetRemaining() > 0)
			{
				RecordEntry value = new RecordEntry();
				value.Read(this.mode, d);
				this.entries.Add(value);
			}
		}

		
		/// <summary>
		/// Only runs when root.k() is positive; otherwise, or when no entry has key b, returns
		/// false.
		/// </summary>
		public bool Navigate(int b, string d)
		{
			if (this.root.k() > 0)
			{
				ObjectList3 matches = new ObjectList3();
				for (int i = 0; i < this.entries.Count; i++)
				{
					RecordEntry entry = (RecordEntry)this.entries[i];
					if (b == entry.key)
					{
						matches.Add(i);
					}
				}
				if (matches.Count > 1 && !StringUtil2.TQ(d))
				{
					// Walks backward removing candidates whose label fails Y(d), but stops once
					// one remains, so filtering never empties the list; the first survivor wins.
					for (int j = matches.Count - 1; j >= 0; j--)
					{
						if (matches.Count <= 1)
						{
							break;
						}
						RecordEntry candidate = (RecordEntry)this.entries.q((int)matches[j]);
						if (!candidate.label.Y(d))
						{
							matches.RemoveAt(j);
						}
					}
				}
				if (matches.Count > 0)
				{
					RecordEntry found = (RecordEntry)this.entries.q((int)matches[0]);
					target.a(found.items.ToArray(), found.items.R());
					cursor.ub(found.label);
					this.pathBuilder.l();
					for (int k = 0; k < found.nameCount; k++)
					{
						if (k != 0)
						{
							this.pathBuilder.x("/");
						}
						this.pathBuilder.x(found.segments.a(k));
					}
					return true;
				}
			}
			return false;
		}

		public ObjectList3 entries = new ObjectList3();

		public ByteBuffer2 root = new ByteBuffer2();

		public ByteBuffer2 target = new ByteBuffer2();

		public ByteBuffer2 cursor = new ByteBuffer2();

		
		public ByteBuffer2 pathBuilder = new ByteBuffer2();
	}
	
	internal sealed class ResultList
	{
		
		public ResultList()
		{
		}

		public ObjectList3 items = new ObjectList3();
	}
	
	internal sealed class ByteBuffer3
	{
		
		public int position;

		public byte[] data;

		
		public byte[] header;
	}

	internal sealed class CursorState : BaseCommand
	{
		/// <summary>
		/// MemberwiseClone is shallow: the clone shares the parts and ranges lists and the byte
		/// arrays with the original.
		/// </summary>
		public override object Clone()
		{
			return base.MemberwiseClone();
		}

		public int level;

		
		public string title = "";

		
		public string prefix = "";

		public byte[] payload = ByteConstants.f;

		
		public ObjectList3 parts = new ObjectList3();

		public ObjectList3 ranges = new ObjectList3();

		public byte[] salt = ByteConstants.f;

		public byte[] hash = ByteConstants.f;

		
		public long start;

		public long end;

		
		public long length;

		
		public long limit;

		public bool isReady;

		public int rank;
	}
}
