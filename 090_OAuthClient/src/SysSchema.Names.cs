using MelmeTro;

namespace OAuthClient
{
	public static partial class StringUtil2
	{
		/// <summary>A value that must be given: an empty one is refused with the message (SysSchemaOperation checks its op input so before it lowercases it).</summary>
		internal static void EW(string value, string message)
		{
			if (string.IsNullOrEmpty(value))
			{
				throw new MIRORELException("", message);
			}
		}
	}
}
