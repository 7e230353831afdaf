/*
 * Parses an XMPP address of the form node@domain/resource into its parts and rebuilds the bare
 * form (node@domain) and the full form (bare/resource). Parts missing from the input take the
 * defaults passed to Parse. Equality (through StringUtil2.Gd) and the hash code (ordinal, ignoring
 * case) use only BareJid, so two addresses that differ only in resource compare equal.
 */
using System;

namespace DataAccess
{
	internal sealed class Jid
	{
		internal string BareJid = "";
		internal string FullJid = "";
		internal string Node = "";
		internal string Domain = "";
		internal string Resource = "";

		internal Jid(string jid)
		{
			Parse(jid, "", "");
		}
		internal Jid(string jid, string defaultDomain)
		{
			Parse(jid, defaultDomain, "");
		}
		internal Jid(string jid, string defaultDomain, string defaultResource)
		{
			Parse(jid, defaultDomain, defaultResource);
		}

		// clear all of the fields
		public void Reset()
		{
			BareJid = FullJid = this.Node = Domain = this.Resource = "";
		}

		// split the address into node, domain and resource parts
		public void Parse(string jid, string defaultDomain, string defaultResource)
		{
			Reset();
			// The resource is split off at the first slash before any @ is looked for, and the @
			// is searched for only in Node.
			int index = jid.IndexOf("/", System.StringComparison.Ordinal);
			if (index >= 0)
			{
				this.Resource = StringUtil2.GO(jid, index + 1);
				this.Node = StringUtil2.o(jid, 0, index);
			}
			else
			{
				this.Resource = defaultResource;
				this.Node = jid;
			}
			index = this.Node.IndexOf("@", System.StringComparison.Ordinal);
			if (index >= 0)
			{
				Domain = StringUtil2.GO(this.Node, index + 1);
				this.Node = StringUtil2.o(this.Node, 0, index);
			}
			else
			{
				Domain = defaultDomain;
			}
			// Separators for empty parts are left out. For example, an empty Node, Domain "srv"
			// and Resource "r" give BareJid "srv" and FullJid "srv/r".
			if (this.Node.Length == 0)
			{
				BareJid = Domain;
			}
			else if (Domain.Length == 0)
			{
				BareJid = this.Node;
			}
			else
			{
				BareJid = this.Node + "@" + Domain;
			}
			if (this.Resource.Length == 0)
			{
				FullJid = BareJid;
			}
			else
			{
				FullJid = BareJid + "/" + this.Resource;
			}
		}

		public override bool Equals(object other)
		{
			if (other is Jid)
			{
				return StringUtil2.Gd(this.BareJid, ((Jid)other).BareJid);
			}
			if (!(other is string))
			{
				return false;
			}
			else
			{
				return StringUtil2.Gd(BareJid, (string)other);
			}
		}
		public override int GetHashCode()
		{
			return StringComparer.OrdinalIgnoreCase.GetHashCode(BareJid);
		}
	}
}
