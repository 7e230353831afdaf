/*
 * Holds one record's seven public fields. Equals requires all seven to match, and GetHashCode XORs
 * the hashes of the same seven, so equal records hash alike.
 */
using System;

namespace ODataProvider
{
	internal sealed class ResolvedRecord
	{
		public int Index = 0;

		public string Source = "";

		public string Host = "";

		public bool IsFinal = false;

		public string Name = "";

		public string Kind = "";

		public string Address = "";

		public ResolvedRecord(int index, string source, string host, bool isFinal, string name, string kind, string address)
		{
			this.Index = index;
			this.Source = source;
			this.Kind = kind;
			this.Address = address;
			this.Host = host;
			this.IsFinal = isFinal;
			this.Name = name;
		}

		public override string ToString()
		{
			// Source and IsFinal are left out. For Index 3, Name "n", Kind "k", Address "a" and
			// Host "h" the result is "3: n(k, s/n: a, h)".
			return this.Index.ToString() + ": " + this.Name + "(" + this.Kind + ", s/n: " + this.Address + ", " + this.Host + ")";
		}

		public override bool Equals(object obj)
		{
			ResolvedRecord other = obj as ResolvedRecord;
			return other != null && this.Index == other.Index && this.Source == other.Source && this.Host == other.Host && this.IsFinal == other.IsFinal && this.Name == other.Name && this.Kind == other.Kind && this.Address == other.Address;
		}

		public override int GetHashCode()
		{
			// GetHashCode is called on every string field, so none of them may be null when the
			// record is hashed.
			return this.Index.GetHashCode() ^ this.Source.GetHashCode() ^ this.Host.GetHashCode() ^ this.IsFinal.GetHashCode() ^ this.Name.GetHashCode() ^ this.Kind.GetHashCode() ^ this.Address.GetHashCode();
		}
	}
}
