using System;
using MelmeTro;

namespace OAuthClient
{

	/// <summary>
	/// Holds a name, a value and a kind.
	/// </summary>
	internal partial class XmlAttributeInfo
	{
		public String name;
		public String value;
		public String kind;

		/// <summary>
		/// Creates a new XmlAttributeInfo Object.
		/// </summary>
		public XmlAttributeInfo()
		{
		}

		/// <summary>
		/// Creates a new XmlAttributeInfo Object.
		/// </summary>
		public XmlAttributeInfo(String name, String value, String kind)
		{
			this.name = name;
			this.value = value;
			this.kind = kind;
		}
	}
}
