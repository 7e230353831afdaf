using System;

namespace OAuthClient
{
	public static partial class StringUtil2
	{
		/// <summary>The line separator of the system, that generated code and messages put between lines.</summary>
		public static readonly string Q = Environment.NewLine;
	}
}
