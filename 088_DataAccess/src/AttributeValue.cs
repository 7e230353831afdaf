/*
 * Holds one named attribute value as bytes, optionally with the string it was built from, and an
 * LdapSession that controls how the value is presented. GetRawValue returns the bytes as stored.
 * GetValue passes them through ResolveValue, which may replace them with session-encoded text for
 * names ending in "GUID" or "Sid". The session can be given at construction or later through
 * SetResolver.
 */
using System;

namespace DataAccess
{
	internal sealed class AttributeValue : BaseCommand
	{
		private int flags;

		private string name;

		private byte[] rawValue;

		private string stringValue;

		private LdapSession session;

		public AttributeValue()
			: this("", "", 0)
		{
		}

		/// <summary>
		/// The bytes come from StringUtil2.xu, and the original string is kept so GetStringValue
		/// can return it unchanged.
		/// </summary>
		public AttributeValue(string name, string value, int flags)
			: this(name, StringUtil2.xu(value), flags)
		{
			stringValue = value;
		}

		public AttributeValue(string name, byte[] value, int flags)
			: this(null, name, value, flags)
		{
		}

		public AttributeValue(LdapSession session, string name, byte[] value, int flags)
		{
			this.session = session;
			this.flags = flags;
			this.name = name;
			rawValue = value;
		}

		public int GetFlags()
		{
			return flags;
		}

		public string GetName()
		{
			return name;
		}

		public byte[] GetRawValue()
		{
			return rawValue;
		}

		public byte[] GetValue()
		{
			return ResolveValue(GetRawValue());
		}

		public string GetStringValue()
		{
			return stringValue;
		}

		public void SetRawValue(byte[] value)
		{
			rawValue = value;
			// Cleared so GetStringValue cannot return text that no longer matches the new bytes.
			stringValue = null;
		}

		public void SetResolver(LdapSession session)
		{
			this.session = session;
		}

		private byte[] ResolveValue(byte[] value)
		{
			byte[] result = value;
			try
			{
				// Conversion needs a session, a name that fails the TQ check, and non-empty bytes;
				// otherwise the bytes come back as given.
				if (session != null && !StringUtil2.TQ(name) && value != null && value.Length != 0)
				{
					if (session.IsFriendlyGuid() && name.EndsWith("GUID", StringComparison.Ordinal))
					{
						result = session.EncodeString(StringUtil2.TM(value));
					}
					else if (session.IsFriendlySid() && name.EndsWith("Sid", StringComparison.Ordinal) && value.Length >= 8)
					{
						// The first byte follows "S-", the second is the count of 4-byte groups,
						// and six bytes at offset 2 go through ga. For example, a count of 2 reads
						// groups at offsets 8 and 12. If the buffer is shorter than the count
						// implies, the read throws and the catch returns the raw bytes.
						int offset = 0;
						string text = "S";
						text = text + "-" + value[offset++];
						int count = value[offset++];
						text = text + "-" + StringUtil2.ga(value, offset, 6);
						offset += 6;
						for (int i = 0; i < count; i++)
						{
							text = text + "-" + StringUtil2.gg(value, offset, 4);
							offset += 4;
						}
						result = session.EncodeString(text);
					}
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the copy shares the same rawValue array and
		/// session.
		/// </summary>
		public override object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Reports "UTF-8" once the session's protocol version is 3 or more; without a session the
		/// base choice stands.
		/// </summary>
		public override string LN()
		{
			if (session != null && session.GetProtocolVersion() >= 3)
			{
				return "UTF-8";
			}
			return base.LN();
		}
	}
}
