global using RecordBuffer = DataAccess.ByteBuffer2;
using System;
using System.Globalization;

namespace DataAccess
{
	/// <summary>
	/// The base of RuntimeSettings (and so of JsonTokenizer), like its readable twin 087's ProviderBase under SessionSettings
	/// (src/SqlFunctions/Source.cs): R the lock (syncRoot, never null), w whether the object is released (disposed), h keeps
	/// the first error (SetError) and V throws it (ThrowPendingErrors), Xtm releases (ReleaseResources), XtF/Xyd the GUI flag
	/// (SetTraceEnabled/HasPendingWork), b the text charset (SetCharset), XtI a "Name=value" setting (ApplyConfig: charset or
	/// encoding here, any other name an error 202), jW an error event (OnError).
	/// </summary>
	internal class SettingsBase
	{
		protected internal object R;
		protected internal bool w;
		private ExceptionMessages pendingError;
		private string charset = "";

		protected internal SettingsBase(object syncObject)
		{
			if (syncObject == null)
			{
				throw new ExceptionMessages(202, "Synchronization object cannot be null.");
			}
			R = syncObject;
		}

		public virtual void h(Exception error)
		{
			lock (R)
			{
				if (error == null)
				{
					pendingError = null;
				}
				else if (pendingError == null)
				{
					pendingError = error as ExceptionMessages ?? new ExceptionMessages(error);
				}
			}
		}

		protected internal void V()
		{
			lock (R)
			{
				ExceptionMessages error = pendingError;
				pendingError = null;
				if (error != null)
				{
					throw error;
				}
			}
		}

		public virtual void Xtm(bool value)
		{
		}

		/// <summary>An error event (087's OnError): nothing here, JsonTokenizer tells its sink.</summary>
		public virtual void jW(int code, string message)
		{
		}

		public virtual void XtF(bool value)
		{
		}

		public virtual bool Xyd()
		{
			return false;
		}

		public virtual void b(string value)
		{
			charset = value;
		}

		protected internal virtual string XtI(ConfigurationReader request)
		{
			if (request.D("charset") || request.D("encoding"))
			{
				if (request.o())
				{
					return charset;
				}
				b(request.b());
				return "";
			}
			throw new ExceptionMessages(202, "Unknown config property name \"" + request.GetName() + "\".");
		}
	}

	/// <summary>
	/// A setting as XtI reads it, over SettingRequest ("Name", "Name=value"), like 087's ConfigEntry: D the name matched
	/// without case, o whether the value is asked for, h the value as a boolean, b the value as written and J the value
	/// (087's GetRawValue and GetValue, the same text).
	/// </summary>
	internal sealed class ConfigurationReader
	{
		private readonly SettingRequest request;

		public ConfigurationReader(string text)
		{
			request = new SettingRequest(text);
		}

		public bool D(string name) { return request.a(name); }

		public string GetName() { return request.D(); }

		public bool o() { return request.S(); }

		public bool h() { return request.b(); }

		public string b() { return request.p(); }

		public string J() { return request.p(); }
	}

	/// <summary>The text helpers of RuntimeSettings and JsonTokenizer, like 087's TextUtil at the same places: U SubstringFrom, f SubstringRange, J DecodeBytes (UTF-8), T EqualsIgnoreCase.</summary>
	internal static class NodeNameMatcher
	{
		public static string U(string text, int start) { return StringSlicer.T(text, start); }

		public static string f(string text, int start, int end) { return StringSlicer.T(text, start, end); }

		public static string J(byte[] data) { return StringUtil2.xE(data); }

		public static bool T(string a, string b) { return StringUtil.EqualsIgnoreCase(a, b); }
	}

	/// <summary>The recorder's bytes (RuntimeSettings' RecordToString; 087's recorder.ToByteArray()).</summary>
	internal sealed partial class ByteBuffer2
	{
		public byte[] Y() { return M(); }
	}

	/// <summary>
	/// JsonTokenizer's sink, like 087's JsonParser's JsonHandler at the same places: f a name, X a text, o an error's code and message,
	/// H a literal, M a marker.
	/// </summary>
	internal interface IJsonSink
	{
		void f(string value);

		void X(string value);

		void o(int kind, string value);

		void H(string value);

		void M(string value);
	}

	/// <summary>JSON_COUNT's path helper (JSON_SUM, JSON_MAX and JSON_MIN call it), like 087's JsonCountFunction.NormalizePath.</summary>
	internal static class JsonPathNormalizer
	{
		/// <summary>A path not starting with "$" or "/json": with a "/" it goes under "/json/", else under "$.".</summary>
		public static string NormalizePath(string path)
		{
			if (!path.StartsWith("$") && !path.StartsWith("/json"))
			{
				TextBuffer builder = new TextBuffer();
				if (path.IndexOf('/') >= 0)
				{
					builder.Append("/json");
					if (path[0] != '/')
					{
						builder.Append("/");
					}
				}
				else
				{
					builder.Append("$");
					if (path[0] != '.')
					{
						builder.Append(".");
					}
				}
				builder.Append(path);
				path = builder.ToString();
			}
			return path;
		}
	}

	internal static partial class StringUtil
	{
		/// <summary>Whether the text is a number that Kq reads (JSON_MAX/MIN skip the others: 087's twins say "Non-numeric values are skipped").</summary>
		public static bool aF(string a)
		{
			double result;
			return a != null && double.TryParse(a.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
		}
	}
}
