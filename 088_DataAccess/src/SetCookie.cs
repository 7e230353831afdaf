/*
 * Holds one cookie's name, value, expiry text, domain, path and secure flag, either given directly
 * or parsed from an attribute string. Parse takes the first pair from OptionPair.ParseParameters
 * as name and value, then looks up expires, domain, path and secure among all the pairs. Equality
 * treats cookies with the same name, domain and path as the same cookie, whatever their values.
 */
using System;

namespace DataAccess
{
	internal sealed class SetCookie : BaseCommand
	{
		private string domain;

		private string expires;

		private string name;

		private string path;

		private bool secure;

		private string value;

		/// <summary>
		/// True for cookies made by the shorter constructors and false for parsed ones; IsSession
		/// reports this flag.
		/// </summary>
		private bool hostOnly;

		/// <summary>
		/// Returns null when the text yields no pairs.
		/// </summary>
		public static SetCookie Parse(string d)
		{
			ObjectList3 parts = OptionPair.ParseParameters(d);
			if (parts.Count > 0)
			{
				OptionPair pair = (OptionPair)parts[0];
				string text = pair.GetKey();
				string text2 = pair.GetValue();
				string text3 = OptionPair.FindValue(parts, "expires");
				string domainName = OptionPair.FindValue(parts, "domain");
				string path = OptionPair.FindValue(parts, "path");
				bool secure = OptionPair.ContainsMatch(parts, "secure");
				return new SetCookie(text, text2, text3, domainName, path, secure, hostOnly: false);
			}
			return null;
		}

		public SetCookie()
			: this("", "", "", "", "", secure: false, hostOnly: true)
		{
		}

		public SetCookie(string d, string g)
			: this(d, g, "", "", "", secure: false, hostOnly: true)
		{
		}

		public SetCookie(string name, string value, string expires, string domain, string path, bool secure, bool hostOnly)
		{
			this.name = name;
			this.value = value;
			this.expires = expires;
			this.domain = domain;
			this.path = path;
			this.secure = secure;
			this.hostOnly = hostOnly;
		}

		public string GetName()
		{
			return name;
		}

		public string GetValue()
		{
			return value;
		}

		public string GetExpires()
		{
			return expires;
		}

		public string GetDomain()
		{
			return domain;
		}

		public string GetPath()
		{
			return path;
		}

		public bool IsSecure()
		{
			return secure;
		}

		public bool IsSession()
		{
			return hostOnly;
		}

		/// <summary>
		/// A string argument is compared with the name alone; another SetCookie matches on name,
		/// domain and path, ignoring value, expiry and flags.
		/// </summary>
		public override bool Equals(object d)
		{
			if (d is string)
			{
				return name.Equals(d);
			}
			if (d is SetCookie)
			{
				SetCookie other = (SetCookie)d;
				return name.Equals(other.name) && domain.Equals(other.domain) && path.Equals(other.path);
			}
			return base.Equals(d);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + "=" + value;
		}

		/// <summary>
		/// Shallow copy; every field is a string or a bool, so the copy shares no changeable state
		/// with the original.
		/// </summary>
		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
