using System;

namespace SqlFunctions
{
	/// <summary>A result-set value that cannot be read as the asked type.</summary>
	internal class ValueUnavailableException : Exception
	{
		public ValueUnavailableException(string message) : base(message)
		{
		}
	}

	/// <summary>A column kept by ResultCache under its index.</summary>
	internal sealed class CachedColumn
	{
	}

	internal static class PathUtils
	{
		public static string GetAbsolutePath(string path)
		{
			return System.IO.Path.GetFullPath(path);
		}
	}

	internal static class ErrorFactory3
	{
		public static ProviderException L(string code, string message)
		{
			return new ProviderException(code, message);
		}
	}
}
