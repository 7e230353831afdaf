using System;

namespace OAuthClient
{
	/// <summary>The base of the attributes of a script element (ScriptAttribute): an attribute copies itself.</summary>
	internal abstract class AttributeBase : ICloneable
	{
		public abstract object Clone();
	}
}
