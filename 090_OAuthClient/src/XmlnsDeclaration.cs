/*
 * Holds one XML namespace declaration as prefix, URI and the rebuilt xmlns:prefix="uri" text. Set
 * fills it from parts and Parse fills it from declaration text, and both begin by clearing all
 * three fields.
 */
using System;
using System.Security.Permissions;
using MelmeTro;
namespace OAuthClient
{
	sealed class XmlnsDeclaration
	{
		internal string Prefix;
		internal string Declaration;
		internal string NamespaceUri;
		public XmlnsDeclaration()
		{
		}
		public XmlnsDeclaration(string a)
		{
			this.Parse(a);
		}
		/// <summary>
		/// Null or empty input leaves all fields null and returns null. Set("a", "urn:x") returns
		/// xmlns:a="urn:x".
		/// </summary>
		public string Set(string a, string b)
		{
			this.Clear();
			bool flag = a == null || b == null || a.Equals("") || b.Equals("");
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				this.Prefix = a;
				this.NamespaceUri = b;
				this.Declaration = "xmlns:" + a + "=\"" + b + "\"";
				result = this.Declaration;
			}
			return result;
		}
		private void Clear()
		{
			this.Prefix = null;
			this.NamespaceUri = null;
			this.Declaration = null;
		}
		/// <summary>
		/// Reads the prefix up to '=', lower-casing A to Z by adding 32 (' '), so 'A' (65) becomes
		/// 'a' (97). Any other non-letter, non-digit character stops parsing and clears everything.
		/// A quote after '=' is skipped, and length drops by one to leave out the closing quote:
		/// xmlns:Ab="urn:x" gives prefix "ab" and URI urn:x.
		/// </summary>
		public void Parse(string a)
		{
			this.Clear();
			bool flag = a == null || a.Equals("");
			if (!flag)
			{
				int length = a.Length;
				bool flag2 = length > 6 && StringHelper.S(a, 0, 6).Equals("xmlns:");
				if (flag2)
				{
					bool flag3 = true;
					for (int i = 6; i < length; i++)
					{
						char value = a[i];
						bool flag4 = value == '=';
						if (flag4)
						{
							bool flag5 = a[i + 1] == '"';
							if (flag5)
							{
								i++;
								length--;
							}
							flag3 = false;
						}
						else
						{
							bool flag6 = flag3;
							if (flag6)
							{
								bool flag7 = this.Prefix == null;
								if (flag7)
								{
									this.Prefix = "";
								}
								bool flag8 = value >= 'A' && value <= 'Z';
								if (flag8)
								{
									this.Prefix = this.Prefix + (char)(value + ' ');
								}
								else
								{
									bool flag9 = (value >= 'a' && value <= 'z') || (value >= '0' && value <= '9');
									if (!flag9)
									{
										break;
									}
									this.Prefix = this.Prefix + value;
								}
							}
							else
							{
								bool flag10 = this.NamespaceUri == null;
								if (flag10)
								{
									this.NamespaceUri = "";
								}
								this.NamespaceUri += value;
							}
						}
					}
					bool flag11 = this.Prefix == null || this.NamespaceUri == null;
					if (flag11)
					{
						this.Clear();
					}
					else
					{
						this.Declaration = "xmlns:" + this.Prefix + "=\"" + this.NamespaceUri + "\"";
					}
				}
			}
		}
	}
}
