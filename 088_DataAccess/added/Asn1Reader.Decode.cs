using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// Asn1Reader as its callers (LDAP, OCSP, PKCS#8, certificate ids, LDAP filters) use it besides the DER writer:
	/// <para>Writing: pl()/pv() open and close a SEQUENCE, Gf(tag)/pw() a constructed value of that tag, inside what
	/// is being written; pg() wraps what was written into a SET (as pK() into a SEQUENCE); i(bytes, tag) is a
	/// primitive value, Gx an OCTET STRING, GO an INTEGER from its bytes, GG an INTEGER, GM an ENUMERATED, Gv a
	/// BOOLEAN, Y(bool, tag) a tagged BOOLEAN, Ga an OBJECT IDENTIFIER, vo(bytes, tag) a BIT STRING (the unused-bits
	/// byte 0 put in front); GQ appends what another writer wrote and pr() gives the bytes.</para>
	/// <para>Reading: new Asn1Reader(bytes) reads the DER elements of the bytes; pO()/pC() enter the first of them, w()
	/// enters the element that a primitive value (an OCTET STRING) holds. A node's children: Gj(i)/a(i) (an
	/// EdiException when there is none), o(i, tag) (null when there is none; 0x1bf takes any tag), ph() their count,
	/// h(i)/g(i, tag) the content of one, b(i) its integer, Gh(tag) the first of that tag; E()/b() the node's own
	/// tag, pN() its content bytes, buk its whole encoding. The sequential reads pN/pp/pb/ps/pY take the node's next
	/// child in turn (a primitive node reads itself): content, integer, OBJECT IDENTIFIER text, the child as a node
	/// (of a primitive node: its content as a node, buk then the content), the tag of the next child (-1 at the end).
	/// pm() is the key of a SubjectPublicKeyInfo (its BIT STRING without the unused-bits byte); GL(bytes) tells
	/// whether bytes are one well-formed element.</para>
	/// <para>Receiving: x(bytes) appends received bytes, C() tells whether a whole element is there, z() takes it
	/// out, h() drops what was taken.</para>
	/// </summary>
	internal sealed partial class Asn1Reader
	{
		private Stack<MemoryStream> openValues;
		private Stack<int> openTags;

		/// <summary>The whole encoding of the node (of a reader over bytes: the bytes).</summary>
		public byte[] buk = new byte[0];
		private int nodeTag = -1;
		private byte[] content = new byte[0];
		private List<Asn1Reader> children;
		private int cursor;
		private int received;

		public Asn1Reader(byte[] data)
		{
			buk = data ?? new byte[0];
			content = buk;
		}

		private static Asn1Reader Node(byte[] data, int start, int end, int tag, int contentStart)
		{
			Asn1Reader node = new Asn1Reader();
			node.buk = new byte[end - start];
			Array.Copy(data, start, node.buk, 0, end - start);
			node.nodeTag = tag;
			node.content = new byte[end - contentStart];
			Array.Copy(data, contentStart, node.content, 0, end - contentStart);
			return node;
		}

		// ---- writing ----

		public void pl() { Open(0x30); }

		public void pv() { Close(); }

		public void Gf(int tag) { Open(tag); }

		public void pw() { Close(); }

		public void pg() { k(0x31); }

		public void i(byte[] value, int tag) { S(value, tag); }

		public void Gx(byte[] value) { S(value, 4); }

		public void GO(byte[] value) { S(value, 2); }

		public void GG(int value) { b(value, 2); }

		public void GM(int value) { b(value, 10); }

		public void Gv(bool value) { Y(value, 1); }

		public void Y(bool value, int tag) { S(new byte[] { value ? (byte)0xFF : (byte)0 }, tag); }

		public void Ga(string oid) { D(oid, 6); }

		public void vo(byte[] bits, int tag)
		{
			byte[] value = new byte[(bits == null ? 0 : bits.Length) + 1];
			if (bits != null)
			{
				Array.Copy(bits, 0, value, 1, bits.Length);
			}
			S(value, tag);
		}

		public void GQ(Asn1Reader other) { z(other.pr()); }

		public byte[] pr() { return buffer.ToArray(); }

		private void Open(int tag)
		{
			if (openValues == null)
			{
				openValues = new Stack<MemoryStream>();
				openTags = new Stack<int>();
			}
			openValues.Push(buffer);
			openTags.Push(tag);
			buffer = new MemoryStream();
		}

		private void Close()
		{
			if (openValues == null || openValues.Count == 0)
			{
				throw new EdiException("No constructed value is open.");
			}
			byte[] inner = buffer.ToArray();
			buffer = openValues.Pop();
			WriteHeader(openTags.Pop(), inner.Length);
			buffer.Write(inner, 0, inner.Length);
		}

		// ---- reading ----

		public void pO() { Enter(); }

		public void pC() { Enter(); }

		/// <summary>Enters the element that this primitive value holds.</summary>
		public void w()
		{
			Asn1Reader inner = new Asn1Reader(content);
			inner.Enter();
			nodeTag = inner.nodeTag;
			content = inner.content;
			children = null;
			cursor = 0;
		}

		private void Enter()
		{
			List<Asn1Reader> elements = Children();
			if (elements.Count == 0)
			{
				throw new EdiException("No ASN.1 element to read.");
			}
			Asn1Reader first = elements[0];
			nodeTag = first.nodeTag;
			content = first.content;
			children = null;
			cursor = 0;
		}

		private bool IsPrimitive { get { return nodeTag >= 0 && (nodeTag & 0x20) == 0; } }

		private List<Asn1Reader> Children()
		{
			if (children == null)
			{
				children = new List<Asn1Reader>();
				if (!IsPrimitive)
				{
					int position = 0;
					while (position < content.Length)
					{
						children.Add(ReadElement(content, ref position));
					}
				}
			}
			return children;
		}

		private static Asn1Reader ReadElement(byte[] data, ref int position)
		{
			int end;
			int contentStart;
			int tag;
			if (!TryHeader(data, position, data.Length, out tag, out contentStart, out end))
			{
				throw new EdiException("Malformed ASN.1 element.");
			}
			Asn1Reader node = Node(data, position, end, tag, contentStart);
			position = end;
			return node;
		}

		/// <summary>Reads a tag and a definite length at start; false when the data ends before the element does.</summary>
		private static bool TryHeader(byte[] data, int start, int limit, out int tag, out int contentStart, out int end)
		{
			tag = 0;
			contentStart = 0;
			end = 0;
			if (start + 2 > limit)
			{
				return false;
			}
			tag = data[start];
			int lengthByte = data[start + 1];
			int position = start + 2;
			long length;
			if (lengthByte < 0x80)
			{
				length = lengthByte;
			}
			else
			{
				int count = lengthByte & 0x7F;
				if (count == 0 || count > 4)
				{
					throw new EdiException("Unsupported ASN.1 length.");
				}
				if (position + count > limit)
				{
					return false;
				}
				length = 0;
				for (int n = 0; n < count; n++)
				{
					length = (length << 8) | data[position++];
				}
			}
			if (position + length > limit)
			{
				return false;
			}
			contentStart = position;
			end = (int)(position + length);
			return true;
		}

		public Asn1Reader Gj(int index) { return a(index); }

		public Asn1Reader a(int index)
		{
			List<Asn1Reader> elements = Children();
			if (index < 0 || index >= elements.Count)
			{
				throw new EdiException("No ASN.1 element at " + index + ".");
			}
			return elements[index];
		}

		public Asn1Reader o(int index, int tag)
		{
			List<Asn1Reader> elements = Children();
			if (index < 0 || index >= elements.Count || (tag <= 0xFF && elements[index].nodeTag != tag))
			{
				return null;
			}
			return elements[index];
		}

		public byte[] g(int index, int tag)
		{
			Asn1Reader node = o(index, tag);
			return node == null ? null : node.content;
		}

		public byte[] h(int index) { return a(index).content; }

		public int b(int index) { return ToInt(a(index).content); }

		public int ph() { return Children().Count; }

		public Asn1Reader Gh(int tag)
		{
			foreach (Asn1Reader child in Children())
			{
				if (child.nodeTag == tag)
				{
					return child;
				}
			}
			return null;
		}

		public int E() { return nodeTag; }

		public int b() { return nodeTag; }

		private Asn1Reader Next()
		{
			if (IsPrimitive)
			{
				return this;
			}
			return a(cursor++);
		}

		public byte[] pN() { return Next().content; }

		public int pp() { return ToInt(Next().content); }

		public string pb() { return OidText(Next().content); }

		public Asn1Reader ps()
		{
			if (IsPrimitive)
			{
				return new Asn1Reader(content);
			}
			return Next();
		}

		public int pY()
		{
			if (IsPrimitive)
			{
				return nodeTag;
			}
			List<Asn1Reader> elements = Children();
			return cursor < elements.Count ? elements[cursor].nodeTag : -1;
		}

		public byte[] pm()
		{
			foreach (Asn1Reader element in Children())
			{
				Asn1Reader bits = element.nodeTag == 3 ? element : element.Gh(3);
				if (bits != null && bits.content.Length > 0)
				{
					byte[] key = new byte[bits.content.Length - 1];
					Array.Copy(bits.content, 1, key, 0, key.Length);
					return key;
				}
			}
			throw new EdiException("No public key in the ASN.1 data.");
		}

		public static bool GL(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return false;
			}
			try
			{
				int tag;
				int contentStart;
				int end;
				if (!TryHeader(data, 0, data.Length, out tag, out contentStart, out end) || end != data.Length)
				{
					return false;
				}
				Asn1Reader node = new Asn1Reader(data);
				node.Enter();
				WalkAll(node);
				return true;
			}
			catch (EdiException)
			{
				return false;
			}
		}

		private static void WalkAll(Asn1Reader node)
		{
			foreach (Asn1Reader child in node.Children())
			{
				WalkAll(child);
			}
		}

		private static int ToInt(byte[] value)
		{
			if (value.Length == 0)
			{
				return 0;
			}
			int result = (value[0] & 0x80) != 0 ? -1 : 0;
			foreach (byte b in value)
			{
				result = (result << 8) | b;
			}
			return result;
		}

		private static string OidText(byte[] value)
		{
			StringBuilder text = new StringBuilder();
			long part = 0;
			bool first = true;
			foreach (byte b in value)
			{
				part = (part << 7) | (long)(b & 0x7F);
				if ((b & 0x80) != 0)
				{
					continue;
				}
				if (first)
				{
					long top = part < 80 ? part / 40 : 2;
					text.Append(top).Append('.').Append(part - top * 40);
					first = false;
				}
				else
				{
					text.Append('.').Append(part);
				}
				part = 0;
			}
			return text.ToString();
		}

		// ---- receiving ----

		public void x(byte[] data)
		{
			byte[] joined = new byte[content.Length + data.Length];
			Array.Copy(content, joined, content.Length);
			Array.Copy(data, 0, joined, content.Length, data.Length);
			content = joined;
			buk = joined;
			children = null;
		}

		public bool C()
		{
			int tag;
			int contentStart;
			int end;
			return TryHeader(content, received, content.Length, out tag, out contentStart, out end);
		}

		public Asn1Reader z()
		{
			return ReadElement(content, ref received);
		}

		public void h()
		{
			byte[] rest = new byte[content.Length - received];
			Array.Copy(content, received, rest, 0, rest.Length);
			content = rest;
			buk = rest;
			received = 0;
			children = null;
		}
	}
}
