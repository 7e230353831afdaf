namespace OAuthClient
{
	/// <summary>
	/// Open-hash table that returns one shared string instance for equal character runs.
	/// </summary>
	internal class StringInterner
	{
		private StringInterner.Node[] _map;
		private int _used;
		private int _mask;
		private int _base;
		private int _kind;
		private int _position;

		public StringInterner() : this(0, 0) {
		}

		public StringInterner(int kind, int position) {
			_kind = kind;
			_position = position;
			// The size stays a power of two so that hash & _mask selects a bucket; it starts at
			// 32.
			this._mask = 31;
			_map = new StringInterner.Node[this._mask + 1];

			this._base = (int)BufferCopy.V();
		}

		/// <summary>Interns the whole content of the builder.
		/// </summary>
		public string Intern(TextBuilder2 str) {
			return InternRange(str, 0, str.t());
		}
		
		/// <summary>Interns the content of the builder from pos to its end.
		/// </summary>
		public string InternFrom(TextBuilder2 str, int pos) {
			return InternRange(str, pos, str.t() - pos);
		}

		/// <summary>Interns len characters of the builder starting at pos.
		/// </summary>
		public string InternRange(TextBuilder2 str, int pos, int len) {
			// Empty ranges never enter the table; they return the empty literal.
			if (len == 0) {
				return "";
			}
			int hash = 0;

			switch (_kind) {
				case 0:
					hash = HashForward(str, pos, len);
					break;
				case 1:
					hash = HashTail(str, pos, len);
					break;
				case 2:
					hash = HashSample(str, pos, len);
					break;
				default:
					throw new global::System.ArgumentException("hashKind");
			}

			for (StringInterner.Node e = _map[hash & _mask]; e != null; e = e.next) {
				if (e.hash == hash && Matches(e.text, str, pos, len)) {
					return e.text;
				}
			}
			
			string s = StringHelper.g(str, pos, pos + len);

			return AddEntry(s, str, hash);
		}

		/// <summary>Hash over the leading characters.
		/// </summary>
		private int HashForward(TextBuilder2 str, int pos, int len) {
			int hash = this._base + len;

			// The first character is folded in separately, then the loop covers the rest.
			hash += str.D(pos) ^ hash << 7;
			
			for (var i = pos + 1; i < pos + len; i++) {
				hash += str.D(i) ^ hash << 7;
			}

			hash -= hash >> 17;
			hash -= hash >> 11;
			hash -= hash >> 5;

			return hash;
		}

		/// <summary>Hash over the trailing half of the characters.
		/// </summary>
		private int HashTail(TextBuilder2 str, int pos, int len) {
			int hash = this._base + len;

			// tail
			for (int i = len - 1; i >= len / 2; i--) {
				hash += str.D(pos + i) ^ hash << 7;
			}

			hash -= hash >> 17;
			hash -= hash >> 11;
			hash -= hash >> 5;

			return hash;
		}

		/// <summary>Hash over the first, middle and last characters and the length.
		/// </summary>
		private int HashSample(TextBuilder2 str, int pos, int len) {
			int hash = this._base;

			// Multiplication means a zero seed or zero char makes the hash 0 for every such
			// string.
			hash = 31 * hash * str.D(pos).GetHashCode();
			hash = 31 * hash * str.D(pos + len / 2).GetHashCode();
			hash = 31 * hash * str.D(pos + len - 1).GetHashCode();
			hash = 31 * hash * len;

			return hash;
		}
		
		private string AddEntry(string newStr, TextBuilder2 search, int hash) {
			int i = hash & _mask;
			StringInterner.Node e = new StringInterner.Node(newStr, hash, _map[i]);
			_map[i] = e;

			// The table doubles once the entry count reaches the bucket count, keeping the load at
			// 1 or below.
			if (_used++ == this._mask) {
				Grow();
			}

			return newStr;
		}

		/// <summary>Doubles the table size.
		/// </summary>
		private void Grow() {
			int newMask = (_mask << 1) + 1;
			StringInterner.Node[] keys = new StringInterner.Node[newMask + 1];
			foreach (Node key in _map) {
				for (StringInterner.Node entry = key, next; entry != null; entry = next) {
					// The stored full hash lets entries move buckets without being hashed again.
					int i = entry.hash & newMask;
					next = entry.next;
					entry.next = keys[i];
					keys[i] = entry;
				}
			}
			this._map = keys;
			_mask = newMask;
		}

		private bool Matches(string a, TextBuilder2 b, int c, int d) {
			if (a.Length != d) {
				return false;
			}

			// Both scan directions give the same result; only the order of the compares differs.
			if (_position == 0) {
				// from begining to end
				for (int i = 0; i < a.Length; i++) {
					if (b.D(c + i) != a[i]) {
						return false;
					}
				}
			}
			else {
				// from end to begining
				for (int i = d - 1; i >= 0; i--) {
					if (b.D(c + i) != a[i]) {
						return false;
					}
				}
			}

			return true;
		}

		internal sealed class Node
		{
			public string text;
			public int hash;
			public StringInterner.Node next;

			public Node(string text, int hash, StringInterner.Node next) {
				this.text = text;
				this.hash = hash;
				this.next = next;
			}
		}
	}
}
