/*
 * Holds an address with a port, a display name and a note; two instances are equal when address
 * and port match, whatever their name and note.
 */
using System;

namespace DataAccess
{
	internal sealed class NamedAddress : BaseCommand
	{
		private int port;

		private string displayName = "";

		private string address = "";

		private string note = "";

		public NamedAddress()
			: this("", "", "", 0)
		{
		}

		public NamedAddress(string displayName, string address, string note, int port)
		{
			this.displayName = displayName;
			this.address = address;
			this.note = note;
			this.port = port;
		}

		public string GetAddress()
		{
			return address;
		}

		public string GetNote()
		{
			return note;
		}

		public int GetPort()
		{
			return port;
		}

		public void SetPort(int port)
		{
			this.port = port;
		}

		/// <summary>
		/// With a display name, "Desk" and "x@host" give "\"Desk\" &lt;x@host&gt;"; otherwise only
		/// the address is returned.
		/// </summary>
		public string Format()
		{
			if (displayName.Length > 0)
			{
				return "\"" + displayName + "\" <" + address + ">";
			}
			return address;
		}

		public override bool Equals(object obj)
		{
			if (obj is NamedAddress)
			{
				NamedAddress other = (NamedAddress)obj;
				return address.Equals(other.GetAddress()) && port == other.GetPort();
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Mixes the same two fields that Equals compares, so equal instances hash alike.
			return (address ?? "").GetHashCode() ^ port;
		}

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
