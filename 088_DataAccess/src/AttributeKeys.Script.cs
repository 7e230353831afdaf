namespace DataAccess
{
	internal static partial class AttributeKeys
	{
		/// <summary>The file name of a script's path (ScriptElement and InfoProvider name a script's info by it; 087's MirorelUtils.GetResolvedFileName, whose "~" host path 088's document context does not map).</summary>
		public static string n(string path)
		{
			return System.IO.Path.GetFileName(path);
		}

		/// <summary>
		/// The full path of a script file (MirorelScriptRunner; 087's MirorelUtils.ResolvePath): empty for none, a URL as
		/// given, a relative path made full. Its only caller passes no context, so 087's "~" host path and the path relative to
		/// the running script, which need a context, do not arise.
		/// </summary>
		public static string CG(ExecutionContext context, string path)
		{
			if (path == null || path.Length <= 0)
			{
				return "";
			}
			if (!path.StartsWith("http://") && !path.StartsWith("https://") && !System.IO.Path.IsPathRooted(path))
			{
				return System.IO.Path.GetFullPath(path);
			}
			return path;
		}

		/// <summary>The folder of a script file (MirorelScriptRunner's script directory; 087's MirorelUtils.ReadTextFile, the file service's containing directory), null when it can not be had.</summary>
		public static string D(string path)
		{
			try
			{
				return System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
			}
			catch (System.Exception)
			{
			}
			return null;
		}

		/// <summary>The text of a script file in the default encoding or as UTF-8 (MirorelScriptRunner.ParseFromFile; 087's MirorelUtils.ReadTextContent).</summary>
		public static string o(ExecutionContext context, string name, bool useDefaultEncoding)
		{
			return R(context, name, useDefaultEncoding ? "" : "utf-8");
		}

		/// <summary>The text of a file in an encoding, the default one when none is named (087's MirorelUtils.ReadTextWithEncoding over the file service, CreateTextReader).</summary>
		public static string R(ExecutionContext context, string name, string encoding)
		{
			System.IO.Stream stream = null;
			try
			{
				stream = new FileSystemOpener(null).OpenStream(name, "r", false);
				System.IO.TextReader reader = new System.IO.StreamReader(stream, string.IsNullOrEmpty(encoding) ? System.Text.Encoding.Default : System.Text.Encoding.GetEncoding(encoding));
				return reader.ReadToEnd();
			}
			catch (System.IO.IOException ex)
			{
				throw new ProviderException("CRSBUtils", "Could not read the file " + name + ". " + ErrorFormatter.a(ex));
			}
			finally
			{
				try
				{
					if (stream != null)
					{
						stream.Close();
					}
				}
				catch (System.Exception)
				{
				}
			}
		}
	}

	internal static partial class ExplicitNullMarker
	{
		/// <summary>Whether a script file without an encoding is read in the default encoding (true) or as UTF-8 (false); 087's NullMarker.elj, a flag nothing sets.</summary>
		public static bool w;
	}
}
