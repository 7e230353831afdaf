/*
 * Provides the shared plumbing of a provider layer: base classes that guard error state with a
 * caller-supplied lock object and hold per-instance charset settings, a parser for name=value
 * configuration strings, and UTF-8 text helpers. It also has an exception type carrying numeric
 * codes, regex and monitor wrappers, and an XML node tree with a small path selector. A provider
 * records the first failure through SetError and rethrows it later with ThrowPendingErrors, both
 * under syncRoot. ApplyConfig takes a ConfigEntry: a bare name reads a setting back as text, while
 * name=value changes it. The static security and line-break fields are shared by every instance.
 */
namespace SqlFunctions {

	using System;
	using System.Text;
	using System.Net.Sockets;
	using System.Collections;
	using System.Threading;
	using System.Text.RegularExpressions;

	/// <summary>
	/// Disposable provider base. The constructor needs a non-null sync object, which SetError and
	/// ThrowPendingErrors lock on. It also sets the charset mode from DetectCharsetMode.
	/// </summary>
	internal class ProviderBase : IDisposable {

		protected static bool platformApiEnabled = false;

		public static bool IsPlatformApiEnabled() {
			return platformApiEnabled;
		}

		public static bool SupportsInternalSecurity() {
			return true;
		}

		/// <summary>
		/// pendingError holds the first error handed to SetError since the last clear.
		/// ThrowPendingErrors rethrows and clears pendingError first, then deferredError.
		/// </summary>
		protected internal ProviderException2 pendingError = null;
		protected internal ProviderException2 deferredError = null;
		protected internal bool disposed = false;
		protected internal object syncRoot = null;

		public static byte[] emptyBytes = new byte[0];
		public static char[] emptyChars = new char[0];
		/// <summary>
		/// These arrays are created zeroed here and filled with the carriage return and line feed
		/// bytes by the static constructor.
		/// </summary>
		public static byte[] carriageReturnByte = new byte[1];
		public static byte[] lineFeedByte = new byte[1];
		public static byte[] crLfPair = new byte[2];
		public static byte[] doubleCrLf = new byte[4];
		public static string newLineText = "\r\n";
		/// <summary>
		/// EncodeString goes through TextUtil.GetNewLine, which returns Encoding.UTF8, so these are
		/// the UTF-8 bytes of CR LF.
		/// </summary>
		public static byte[] newLineBytes = TextUtil.EncodeString(newLineText);
		public static string backslash = "\\";
		/// <summary>
		/// Field initializers run before the static constructor body, which sets this to false, so
		/// false is the value any caller first sees.
		/// </summary>
		public static bool useInternalSecurity = true;
		//
		// Configuration members
		protected internal CharsetState charsetState = new CharsetState(false);
		/// <summary>
		/// Passing true throws error 702 whichever inner branch runs, so only false ever reaches
		/// the assignment, which then stores false in useInternalSecurity.
		/// </summary>
		public static void SetPlatformSecurityApi(bool enabled) {
			if (enabled) {
				string message = "The 'UsePlatformSecurityAPI' functionality is unavailable in current platform.";
				if (IsPlatformApiEnabled()) {
					SupportsInternalSecurity();
					throw new ProviderException2(702, message);
				}
				throw new ProviderException2(702, message);
			}
			useInternalSecurity = enabled;
		}

		public static bool fipsCompliant = false;

		static ProviderBase() {
			carriageReturnByte[0] = 13;
			lineFeedByte[0] = 10;
			crLfPair[0] = 13;
			crLfPair[1] = 10;
			doubleCrLf[0] = 13;
			doubleCrLf[1] = 10;
			doubleCrLf[2] = 13;
			doubleCrLf[3] = 10;

			useInternalSecurity = false;
		}

		/// <summary>
		/// Throws error 202 before any charset work if syncObject is null. DetectCharsetMode is
		/// virtual and is called here, so a subclass override runs before the subclass constructor
		/// body has set its own fields.
		/// </summary>
		protected internal ProviderBase(object syncObject) {
			SetSyncRoot(syncObject);
            SetCharsetMode(DetectCharsetMode());
		}

        /// <summary>
        /// Any exception from Dispose is swallowed, because an exception escaping a finalizer ends
        /// the process.
        /// </summary>
        ~ProviderBase () {
            	try {
			Dispose();
		}
		catch {
		}
        }
            
        /// <summary>
        /// ReleaseResources gets true until disposed has been set once, and false on any later
        /// call. The finally block marks the object disposed and suppresses finalization even if
        /// ReleaseResources throws.
        /// </summary>
        public void Dispose() {
		try { 
			ReleaseResources(!disposed);
		} finally {
			disposed = true;
            GC.SuppressFinalize(this);
		}
        }

		public virtual void ReleaseResources(bool disposing) {}

		public void SetSyncRoot(object syncObject) {
			if (syncObject == null) {
				throw new ProviderException2(202, "Synchronization object cannot be null.");
			}
			else {
				syncRoot = syncObject;
			}
		}

		/// <summary>
		/// TextUtil.GetNewLine returns UTF-8, whose code page is 65001, not 932, so this base
		/// version yields mode 0 unless overridden.
		/// </summary>
		protected internal virtual int DetectCharsetMode() {
			if (TextUtil.GetNewLine().CodePage == 932) {
				return 1;
			}
			else {
				return 0;
			}
		}

		public virtual void SetTraceEnabled(bool enabled) {
		}

        public virtual bool HasPendingWork() {
            return false;
        }

        public virtual void SetCharsetMode(int mode) {
			charsetState.SetMode(mode);
		}

		public virtual int GetCharsetMode() {
			return charsetState.GetMode();
		}

		public virtual void SetCharset(string charset) {
			charsetState.SetCharset(charset);
		}

		public virtual string GetCharset() {
			return charsetState.GetCharset();
		}

		/// <summary>
		/// A null argument clears the stored error. Otherwise only the first error since the last
		/// clear is kept, and later ones are dropped. Other exception types are wrapped: a
		/// SocketException, for example, becomes code SocketErrorCode with the message "System
		/// error: " plus its own message.
		/// </summary>
		public virtual void SetError(Exception error) {
			lock (syncRoot) {
				if (error == null) {
					pendingError = null;
					return;
				}
				if (pendingError == null) {
					pendingError = error is ProviderException2 ? (ProviderException2) error : new ProviderException2(error);
				}
			}
		}

		/// <summary>
		/// Each throw sits in a try whose finally clears the field before the exception leaves, so
		/// every stored error is thrown only once. When pendingError is set, the throw leaves the
		/// method, so deferredError waits for a later call.
		/// </summary>
		protected internal void ThrowPendingErrors() {
			lock (syncRoot) {
				if (pendingError != null)
					try {
						throw pendingError;
					} finally { pendingError = null; }
				if (deferredError != null)
					try {
						throw deferredError;
					} finally { deferredError = null; }
			}
		}
		/// <summary>
		/// Names are matched without regard to case. A bare name with no '=' returns the current
		/// value as text, and name=value applies the value and returns "". Any other name throws
		/// error 202. Note that "name=" with nothing after it counts as a value, the empty string,
		/// not as a query.
		/// </summary>
		protected internal virtual string ApplyConfig(ConfigEntry entry) {
			if (entry.NameEquals("UsePlatformSecurityAPI")) {
				if (entry.HasNoValue()) {
					return "" + useInternalSecurity;
				}
				else {
					SetPlatformSecurityApi(entry.GetBoolValue());
				}
			}
			else if (entry.NameEquals("UseInternalSecurityAPI") || entry.NameEquals("UseManagedSecurityAPI")) {
				if (entry.HasNoValue()) {
					return "" + (!useInternalSecurity);
				}
				else {
					SetPlatformSecurityApi(!(entry.GetBoolValue()));
				}
			}
			else if (entry.NameEquals("UseFIPSCompliantAPI")) {
				if (entry.HasNoValue()) {
					return "" + fipsCompliant;
				}
				else {
					fipsCompliant = entry.GetBoolValue();
				}
			}
			else if (entry.NameEquals("CryptoProvider")) {
				// CryptoProvider is accepted but has no effect; the HasNoValue result is discarded
				// and "" is returned either way.
				entry.HasNoValue();
				return "";
			}
			//
			// Core properties
			//
			else if (entry.NameEquals("charset") || entry.NameEquals("encoding")) {
				if (entry.HasNoValue()) {
					return GetCharset();
				}
				else {
					SetCharset(entry.GetRawValue());
				}
			}
			else if (entry.NameEquals("charsetmode")) {
				if (entry.HasNoValue()) {
					return "" + GetCharsetMode();
				}
				else {
					// GetIntValue throws 202 on text that does not parse. An out-of-range mode
					// such as 5 is turned into 0 by CharsetState.SetMode.
					SetCharsetMode(entry.GetIntValue());
				}
			}
			else {
				throw new ProviderException2(202, "Unknown config property name \"" + entry.GetName() + "\".");
			}
			return "";
		}
		public virtual void OnError(int code, string message) {
		}

		public virtual int CompareOrdinal(string left, string right) {
			return String.CompareOrdinal(left, right);
		}

		/// <summary>
		/// ToLower uses the current culture, and then the lowered strings are compared ordinally.
		/// </summary>
		public virtual int CompareIgnoreCase(string left, string right) {
			return CompareOrdinal(left.ToLower(), right.ToLower());
		}

		/// <summary>
		/// Each side is cut to at most length characters, or to its own length if shorter, before
		/// the comparison. Example: ("Abcd", "abX", 2) compares "ab" with "ab" and returns 0.
		/// </summary>
		public virtual int ComparePrefixIgnoreCase(string left, string right, int length) {
			int leftLength = Math.Min(left.Length, length);
			int rightLength = Math.Min(right.Length, length);
			return CompareOrdinal(TextUtil.SubstringRange(left.ToLower(), 0, leftLength), TextUtil.SubstringRange(right.ToLower(), 0, rightLength));
		}

		public virtual int ComparePrefix(string left, string right, int length) {
			int leftLength = Math.Min(left.Length, length);
			int rightLength = Math.Min(right.Length, length);
			return CompareOrdinal(TextUtil.SubstringRange(left, 0, leftLength), TextUtil.SubstringRange(right, 0, rightLength));
		}
	}


	/// <summary>
	/// Offers the same lock, charset and pending-error handling as ProviderBase but has no
	/// disposal. Its security setting is a single static flag that ApplyConfig writes directly.
	/// </summary>
	internal class ProviderCore {

		protected static bool isMono = false;

		protected internal ProviderException2 pendingError = null;
		protected internal ProviderException2 deferredError = null;
		protected internal object syncRoot = null;

		public static byte[] emptyBytes = new byte[0];
		public static char[] emptyChars = new char[0];
		public static byte[] carriageReturnByte = new byte[1];
		public static byte[] lineFeedByte = new byte[1];
		public static byte[] crLfPair = new byte[2];
		public static byte[] doubleCrLf = new byte[4];
		public static string newLineText = "\r\n";
		public static byte[] newLineBytes = TextUtil.EncodeString(newLineText);
		public static string backslash = "\\";
		//
		// Configuration members
		//
		public static bool usePlatformSecurity = true;
		public static bool defaultFlag = false;
		protected internal CharsetState charsetState = new CharsetState(false);

		static ProviderCore() {
			carriageReturnByte[0] = 13;
			lineFeedByte[0] = 10;
			crLfPair[0] = 13;
			crLfPair[1] = 10;
			doubleCrLf[0] = 13;
			doubleCrLf[1] = 10;
			doubleCrLf[2] = 13;
			doubleCrLf[3] = 10;

			// Type.GetType returns null when the name cannot be found, so usePlatformSecurity is
			// turned off only when the runtime exposes a Mono.Runtime type. A type load failure
			// keeps the defaults.
			try {
				if (Type.GetType("Mono.Runtime") != null) {
					isMono = true;
					usePlatformSecurity = false;
				}
			} catch (TypeLoadException ) {
			}
		}

		protected internal ProviderCore(object syncObject) {
			SetSyncRoot(syncObject);
            SetCharsetMode(DetectCharsetMode());
		}

		public void SetSyncRoot(object syncObject) {
			if (syncObject == null) {
				throw new ProviderException2(202, "Synchronization object cannot be null.");
			}
			else {
				syncRoot = syncObject;
			}
		}

		protected internal virtual int DetectCharsetMode() {
			if (TextUtil.GetNewLine().CodePage == 932) {
				return 1;
			}
			return 0;
		}

		public virtual void SetTraceEnabled(bool enabled) {
		}

		public virtual void SetCharsetMode(int mode) {
			this.charsetState.SetMode(mode);
		}

		public virtual int GetCharsetMode() {
			return this.charsetState.GetMode();
		}

		public virtual void SetCharset(string charset) {
			this.charsetState.SetCharset(charset);
		}

		public virtual string GetCharset() {
			return this.charsetState.GetCharset();
		}

		/// <summary>
		/// Same rules as ProviderBase.SetError: null clears the error, only the first error is
		/// kept, and foreign exceptions are wrapped.
		/// </summary>
		public virtual void SetError(Exception error) {
			lock (syncRoot) {
				if (error == null) {
					pendingError = null;
					return;
				}
				if (pendingError == null) {
					pendingError = error is ProviderException2 ? (ProviderException2) error : new ProviderException2(error);
				}
			}
		}

		protected internal void ThrowPendingErrors() {
			lock (syncRoot) {
				if (pendingError != null)
					try {
						throw pendingError;
					} finally { pendingError = null; }
				if (deferredError != null)
					try {
						throw deferredError;
					} finally { deferredError = null; }
			}
		}
		//
		// Configuration rountines
		//
		protected internal virtual string ApplyConfig(ConfigEntry entry) {
			// Both security names write usePlatformSecurity directly, with UseManagedSecurityAPI
			// storing the inverse. Example: "UseManagedSecurityAPI=yes" leaves the flag false, and
			// a later bare "UseManagedSecurityAPI" returns "True", since bool text is capitalised.
			if (entry.NameEquals("UsePlatformSecurityAPI")) {
				if (entry.HasNoValue()) {
					return "" + usePlatformSecurity;
				}
				else {
					usePlatformSecurity = entry.GetBoolValue();
				}
			}
			else if (entry.NameEquals("UseManagedSecurityAPI")) {
				if (entry.HasNoValue()) {
					return "" + (!usePlatformSecurity);
				}
				else {
					usePlatformSecurity = !entry.GetBoolValue();
				}
			}
			//
			// Core properties
			//
			else if (entry.NameEquals("charset") || entry.NameEquals("encoding")) {
				if (entry.HasNoValue()) {
					return GetCharset();
				}
				else {
					SetCharset(entry.GetRawValue());
				}
			}
			else if (entry.NameEquals("charsetmode")) {
				if (entry.HasNoValue()) {
					return "" + GetCharsetMode();
				}
				else {
					SetCharsetMode(entry.GetIntValue());
				}
			}
			else {
				throw new ProviderException2(202, "Unknown config property name \"" + entry.GetName() + "\".");
			}
			return "";
		}

		/// <summary>
		/// The setting is parsed without backslash unescaping.
		/// </summary>
		public string ApplyConfigString(string setting) {
			return this.ApplyConfig(new ConfigEntry(setting));
		}

		/// <summary>
		/// A null error is reported as code 0 with the message "OK".
		/// </summary>
		public void ReportError(ProviderException2 error) {
			if (error != null) {
				this.OnError(error.GetCode(), error.GetMessageText());
			}
			else {
				this.OnError(0, "OK");
			}
		}

		public virtual void OnError(int code, string message) {
		}

		/// <summary>
		/// string.CompareTo compares using the current culture, unlike the ordinal comparisons in
		/// ProviderBase.
		/// </summary>
		public virtual int CompareCulture(string left, string right) {
			return left.CompareTo(right);
		}

		public virtual int CompareCultureIgnoreCase(string left, string right) {
			return left.ToLower().CompareTo(right.ToLower());
		}

		/// <summary>
		/// Both sides are cut to at most length characters, as in ProviderBase.ComparePrefix, but
		/// the comparison here follows the culture.
		/// </summary>
		public virtual int ComparePrefixCulture(string left, string right, int length) {
			int leftLength = Math.Min(left.Length, length);
			int rightLength = Math.Min(right.Length, length);
			return TextUtil.SubstringRange(left, 0, leftLength).CompareTo(TextUtil.SubstringRange(right, 0, rightLength));
		}
	}


	/// <summary>
	/// Parses one "name=value" setting and keeps the name trimmed. A setting with no '=' marks the
	/// entry as a query.
	/// </summary>
	internal class ConfigEntry {

		public ConfigEntry(string setting) : this(setting, false) {
		}

		private string name = "";
		private string value = "";
		private int index = -1;
		private string qualifier = "";
		private bool noValue;

		/// <summary>
		/// A null or empty setting returns at once, leaving name and value "" and noValue false, so
		/// HasNoValue reports false for it.
		/// </summary>
		public ConfigEntry (string setting, bool unescape) {
			if (setting == null || setting.Length == 0) {
				return;
			}
			int separator = setting.IndexOf("=");
			if (separator == -1) {
				noValue = true;
				name = setting.Trim();
			}
			else {
				name = StringHelper.e(setting, 0, separator).Trim();
				if (separator < setting.Length - 1) {
					value = StringHelper.Y(setting, separator + 1).Trim();
				}
				// A value starting with a double quote is treated as quoted: end is pulled back by
				// one when the value also ends in a quote, and unescaping applies only to such
				// values.
				if (value.StartsWith("\"")) {
					// Unescape string value
					int end = value.Length;
					if (value[end - 1] == '\"') {
						end--;
					}
					value = StringHelper.e(value, 1, end);
					if (unescape) {
						TextBuilder builder = new TextBuilder();
						// A backslash followed by r, n or t gives a carriage return, line feed or
						// tab. A backslash before any other character passes that character alone,
						// and a backslash in the last position is kept as is.
						for (int position = 0; position < value.Length; position++) {
							if (value[position] == '\\' && position + 1 < value.Length) {
								position++;
								if (value[position] == 'r') {
									builder.oS('\r');
								}
								else if (value[position] == 'n') {
									builder.oS('\n');
								}
								else if (value[position] == 't') {
									builder.oS('\t');
								}
								else {
									builder.oS(value[position]);
								}
							}
							else {
								builder.oS(value[position]);
							}
						}
						value = builder.ToString();
					}
				}
			}
			// When the name has '[' but no later ']', closing falls back to the name length, and
			// the closing == name.Length test below then skips the tail lookup.
			separator = name.IndexOf("[");
			if (separator != -1) {
				int closing = name.IndexOf("]", separator);
				if (closing < 0) {
					closing = name.Length;
				}
				if (closing != separator) {
					qualifier = StringHelper.e(name, separator + 1, closing).Trim();
				}
				name = StringHelper.e(name, 0, separator) + (closing == name.Length ? "" : StringHelper.Y(name, closing + 1));
			}
		}

		public bool HasNoValue() {
			return noValue;
		}

		public bool NameEquals(string other) {
			return TextUtil.EqualsIgnoreCase(name, other);
		}

		public string GetName() {
			return name;
		}

		public string GetValue() {
			return value;
		}

		public string GetRawValue() {
			return value;
		}

		/// <summary>
		/// The value is trimmed and compared in lower case: 1, yes and true give true, and 0, no
		/// and false give false. Anything else, including an empty value, throws 202 with the name
		/// and the raw value.
		/// </summary>
		public bool GetBoolValue() {
			string text = value.ToLower().Trim();
			if (text.Equals("1") || text.Equals("yes") || text.Equals("true")) {
				return true;
			}
			else if (text.Equals("0") || text.Equals("no") || text.Equals("false")) {
				return false;
			}
			throw new ProviderException2(202, "Error parsing boolean value \"" + name + "\": [" + value + "]");
		}

		/// <summary>
		/// Text starting with 0x goes to TextUtil.ParseHex; anything else is read as decimal by
		/// Int32.Parse. Any failure, including overflow, is rethrown as error 202 naming the entry.
		/// </summary>
		public int GetIntValue() {
			string text = value.ToLower().Trim();
			try {
				if (text.StartsWith("0x")) {
					return (int)TextUtil.ParseHex(StringHelper.Y(text, 2));
				}
				return Int32.Parse(text);
			}
			catch (Exception) {
				throw new ProviderException2(202, "Error parsing integer value \"" + name + "\": [" + value + "]");
			}
		}
	}


	/// <summary>
	/// Static initializers run in textual order, so platformNewLine is set before
	/// platformNewLineBytes encodes it. platformNewLine comes from Environment.NewLine and so may
	/// differ from newLine, which is always CR LF.
	/// </summary>
	internal class NewLineConstants {

		public static byte[] emptyBytes = new byte[0];
		public static char[] emptyChars = new char[0];
		public static string carriageReturn = "\r";
		public static string lineFeed = "\n";
		public static string colon = ":";
		public static string newLine = carriageReturn + lineFeed;
		public static byte[] carriageReturnBytes = new byte[1] {13};
		public static byte[] lineFeedBytes = new byte[1] {10};
		public static byte[] spaceBytes = new byte[1] {32};
		public static byte[] tabBytes = new byte[1] {9};
		public static byte[] crLfBytes = new byte[2] {13, 10};
		public static byte[] blankLineBytes = new byte[4] {13, 10, 13, 10};
		public static string platformNewLine = GetNewLine();
		public static byte[] platformNewLineBytes = TextUtil.EncodeString(platformNewLine);
		public static string productCode = GetProductCode();

		public static string GetNewLine() {
			return Environment.NewLine;
		}

		public static string GetProductCode() {
			return "DN5";
		}
		static NewLineConstants() {
		}
	}


	/// <summary>
	/// Every encode and decode helper here uses the encoding that GetNewLine returns, which is
	/// UTF-8.
	/// </summary>
	internal class TextUtil : NewLineConstants {

		internal static string[] charsetNames = new string[]{"ISO-2022-JP", "UTF-8", "SHIFT_JIS", "EUC-JP"};

		internal static byte[] beginCertificateBytes = EncodeText("-----BEGIN CERTIFICATE-----");
		internal static byte[] endCertificateBytes = EncodeText("-----END CERTIFICATE-----");

		public static char CharAt(TextBuilder buffer, int index) {
			return (char) buffer.j(index);
		}

		public static string SubstringBuffer(TextBuilder buffer, int start, int end) {
			return buffer.n(start, (end - start));
		}

		public static string SubstringBufferFrom(TextBuilder buffer, int start) {
			return SubstringBuffer(buffer, start, buffer.P());
		}

		public static string SubstringFrom(string text, int start) {
			return text.Substring(start);
		}

		/// <summary>
		/// end is exclusive: SubstringRange("abcdef", 1, 3) returns "bc". An end below start throws
		/// ArgumentOutOfRangeException from Substring.
		/// </summary>
		public static string SubstringRange(string text, int start, int end) {
			return text.Substring(start, end - start);
		}

		public static bool EqualsIgnoreCase(string left, string right) {
			return (CompareIgnoreCase(left, right) == 0);
		}

		/// <summary>
		/// Ordinal, culture-free comparison that ignores case, so EqualsIgnoreCase("charset",
		/// "CharSet") is true.
		/// </summary>
		public static int CompareIgnoreCase(string left, string right) {
			return string.Compare(left, right, StringComparison.OrdinalIgnoreCase);
		}

		internal static string DecodeBytes(byte[] data) {
			return DecodeRange(data, 0, data.Length);
		}

		internal static Encoding GetNewLine() {
			return Encoding.UTF8;
		}

		internal static string DecodeRange(byte[] data, int offset, int count) {
			return GetNewLine().GetString(data, offset, count);
		}

		internal static byte[] EncodeString(string text) {
			return GetNewLine().GetBytes(text);
		}

		internal static byte[] EncodeText(string text) {
			return EncodeString(text);
		}

		/// <summary>
		/// Int32.Parse with HexNumber reads at most 32 bits in two's complement, so "FFFFFFFF"
		/// comes back as -1 even though the return type is long.
		/// </summary>
		internal static long ParseHex(string text) {
			return Int32.Parse(text, System.Globalization.NumberStyles.HexNumber);
		}
	}


	/// <summary>
	/// Holds a charset mode, 0 or 1, the charset and alternate charset texts it implies, and the
	/// list of charsets that mode supports.
	/// </summary>
	internal sealed class CharsetState : TextUtil {

		/// <summary>
		/// With detect false nothing is set: mode stays 0, both charset texts stay null, and
		/// supportedCharsets stays empty until SetMode runs.
		/// </summary>
		public CharsetState (bool detect) {
			if (detect == true) {
				if (TextUtil.GetNewLine().CodePage == 932) {
					SetMode(1);
				}
				else {
					SetMode(0);
				}
			}
		}

		public CharsetState() : this(true) {
		}

		private static ObjectList defaultCharsets = new ObjectList();
		private int mode;

		private string charset = null;
		private string alternateCharset = null;
		private ObjectList supportedCharsets = new ObjectList();

		static CharsetState() {
			defaultCharsets.Append("");
			defaultCharsets.Append("US-ASCII");
		}

		/// <summary>
		/// Values outside 0..1 become 0; for example SetMode(5) behaves like SetMode(0). A fresh
		/// supportedCharsets list is built on each call, so earlier entries never carry over.
		/// </summary>
		internal void SetMode(int newMode) {
			mode = newMode < 0 || newMode >= 2 ? 0 : newMode;
			supportedCharsets = new ObjectList();
			switch (mode) {
			case 0:
				alternateCharset = null;
				charset = null;
				supportedCharsets.Append("");
				supportedCharsets.Append("US-ASCII");
				break;
			case 1:
				alternateCharset = "ISO-2022-JP";
				charset = "";
				supportedCharsets.Append("");
				supportedCharsets.Append("US-ASCII");
				supportedCharsets.Append("ISO-2022-JP");
				break;
			}
		}

		internal int GetMode() {
			return mode;
		}

		/// <summary>
		/// Joins charset and alternateCharset with '/', leaving out the alternate when it is empty
		/// or equal to charset. Example: after SetMode(1) charset is "" and the result is
		/// "ISO-2022-JP"; after SetMode(0) it is "".
		/// </summary>
		internal string GetCharset() {
			string result = charset == null ? "" : charset;
			if (alternateCharset != null && alternateCharset.Length > 0 && !result.Equals(alternateCharset)) {
				if (result.Length > 0) {
					result += "/";
				}
				result += alternateCharset;
			}
			return result;
		}

		/// <summary>
		/// null is treated as "". Text without '/' is stored in both fields, so GetCharset reports
		/// it once: SetCharset("UTF-8") then gives "UTF-8".
		/// </summary>
		internal void SetCharset(string text) {
			if (text == null) {
				text = "";
			}
			int separator = text.IndexOf("/");
			charset = (separator == -1 ? text : StringHelper.e(text, 0, separator));
			alternateCharset = (separator == -1 ? text : StringHelper.Y(text, separator + 1));
		}
	}


	internal sealed class ProviderException2 : Exception {

		private int code;
		/// <summary>
		/// A wrapped provider exception keeps its code, and a SocketException gives its
		/// SocketErrorCode as a number. Any other exception gets code 700.
		/// </summary>
		private static int ResolveCode(Exception error) {
			if (error is ProviderException2) {
				return ((ProviderException2) error).GetCode();
			}
			else if (error is SocketException) {
				return (int)((SocketException) error).SocketErrorCode;
			}
			return 700;
		}

		private static string ResolveMessage(Exception error) {
			if (error is ProviderException2) {
				return ((ProviderException2) error).GetMessageText();
			}
			else {
				return "System error: " + GetExceptionMessage(error);
			}
		}

		public static string GetExceptionMessage(Exception error) {
			return error.Message;
		}

		public ProviderException2(Exception inner, int errorCode, string message) : base(message, inner) {
			code = errorCode;
		}

		public ProviderException2 (int errorCode, string message) : this(null, errorCode, message) {
		}

		/// <summary>
		/// A message-only exception carries code 0.
		/// </summary>
		public ProviderException2 (string message) : this(0, message) {
		}

		public ProviderException2 (Exception inner, string message) : this(inner, ResolveCode(inner), message) {
		}

		/// <summary>
		/// The message is resolved first, and the (inner, message) constructor then resolves the
		/// code from the same inner exception.
		/// </summary>
		public ProviderException2 (Exception inner) : this(inner, ResolveMessage(inner)) {
		}

		public int GetCode() {
			return code;
		}

		public string GetMessageText() {
			return Message;
		}
	}


	internal sealed class SyncHelper {

		/// <summary>
		/// Monitor.PulseAll and Monitor.Wait need the caller to hold the lock on target; otherwise
		/// they throw SynchronizationLockException.
		/// </summary>
		public static void PulseAllWaiters(object target) {
			Monitor.PulseAll(target);
		}

		public static void WaitOn(object target, int timeout) {
			Monitor.Wait(target, timeout);
		}

		public static object GetItem(IDictionary dictionary, object key) {
			return dictionary[key];
		}

		public static void SetItem(IDictionary dictionary, object key, object value) {
			dictionary[key] = value;
		}

		/// <summary>
		/// A SynchronizedHashtable is cloned first, and the enumerator walks the keys of the clone
		/// rather than those of the argument.
		/// </summary>
		public static IEnumerator GetDictionaryEnumerator(IDictionary dictionary) {
			if (dictionary is SynchronizedHashtable) {
				dictionary = (IDictionary)((SynchronizedHashtable) dictionary).Clone();
			}
			return GetCollectionEnumerator(dictionary.Keys);
		}

		public static IEnumerator GetCollectionEnumerator(ICollection collection) {
			return collection.GetEnumerator();
		}

		public static int GetCount(IDictionary dictionary) {
			return dictionary.Count;
		}
	}


	//
	// Extension of Regex class
	//
	internal sealed class RegexPattern {

		/// <summary>
		/// Flag bit 1 selects Singleline and bit 2 selects Multiline, but only when bit 1 is clear,
		/// so flags 3 gives Singleline alone. Bit 4 adds IgnoreCase, and CultureInvariant is always
		/// added.
		/// </summary>
		private RegexOptions options;

		public RegexPattern(string expression) : this(expression, 0) {
		}

		private string pattern = "";

		public RegexPattern(string expression, int flags) {
			options = RegexOptions.None;
			if ((flags & 1) == 1) {
				options |= RegexOptions.Singleline;
			}
			else if ((flags & 2) == 2) {
				options |= RegexOptions.Multiline;
			}
			if ((flags & 4) == 4) {
				options |= RegexOptions.IgnoreCase;
			}
			options |= RegexOptions.CultureInvariant;
			pattern = expression;
		}

		/// <summary>
		/// Each call runs the stored pattern and options against input through the static
		/// Regex.Matches.
		/// </summary>
		public MatchCursor Match(string input) {
			return new MatchCursor(input, Regex.Matches(input, pattern, options));
		}
	}


	//
	// Extension of Matcher class
	//
	internal sealed class MatchCursor {

		/// <summary>
		/// Reset advances to the first match, so after construction hasMatch tells whether there is
		/// any match at all, and the first MoveNext call moves on to the second match.
		/// </summary>
		public MatchCursor (string text, MatchCollection matchCollection) {
			this.input = text;
			this.matches = matchCollection;
			Reset();
		}

		private string input = "";
		private MatchCollection matches;
		private int matchIndex;
		private Match currentMatch;
		private int matchStart;
		private int matchEnd;
		private int previousEnd;
		private bool hasMatch;

		public bool HasCurrentMatch() {
			return hasMatch;
		}

		/// <summary>
		/// Advances matchIndex and records the start and end of the new match, keeping the old end
		/// in previousEnd. Past the last match currentMatch becomes null and false is returned;
		/// hasMatch is set only by Reset.
		/// </summary>
		public bool MoveNext() {
			bool found = false;
			if (matches != null) {
				found = (matchIndex < matches.Count);
				if (found) {
					currentMatch = matches[matchIndex++];
					previousEnd = matchEnd;
					matchStart = currentMatch.Index;
					matchEnd = matchStart + currentMatch.Length;
				}
				else {
					currentMatch = null;
				}
			}
			return found;
		}

		/// <summary>
		/// Requires a current match: after MoveNext has returned false, currentMatch is null and
		/// this throws NullReferenceException.
		/// </summary>
		public string GetGroupValue(int group) {
			return currentMatch.Groups[group].Value;
		}

		public void Reset() {
			matchIndex = 0;
			currentMatch = null;
			matchStart = 0;
			matchEnd = 0;
			previousEnd = 0;
			hasMatch = MoveNext();
		}
	}


	/// <summary>
	/// Clone is a shallow MemberwiseClone, so list and object fields stay shared between the copy
	/// and the source. Equals and GetHashCode keep reference semantics unless a subclass overrides
	/// them.
	/// </summary>
	internal abstract class CloneableBase : NewLineConstants, ICloneable {

		public virtual object Clone() {
			return this.MemberwiseClone();
		}

		public override bool Equals(object other) {
			return base.Equals(other);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}
	}


	internal sealed class ByteBuffer2 {

		private byte[] buffer;
		private int length;
		private int mark;
		private string encodingName;

		/// <summary>
		/// Starts with 256 bytes of capacity, a mark of -1 and the WebName of the UTF-8 encoding.
		/// </summary>
		internal ByteBuffer2() {
			buffer = new byte[256];
			mark = -1;
			encodingName = TextUtil.GetNewLine().WebName;
		}

		internal byte[] ToByteArray() {
			byte[] result = new byte[length];
			SystemHelpers.CopyArray(buffer, 0, result, 0, length);
			return result;
		}
	}


	//
	// Class holds attribute name/values pairs on
	// an element
	//
	internal sealed class QualifiedAttribute : CloneableBase {

		public QualifiedAttribute (string localName, string uri, string attributePrefix, string attributeValue) {
			name = localName;
			namespaceUri = uri;
			prefix = attributePrefix;
			value = attributeValue;
		}

		public QualifiedAttribute() {
			name = "";
			namespaceUri = "";
			prefix = "";
			value = "";
		}

		internal string name = "";
		internal string namespaceUri = "";
		internal string prefix = "";
		internal string value = "";
        


		public string GetLocalName() {
			return name;
		}

		public string GetPrefix() {
			return prefix;
		}

		public string GetValue() {
			return value;
		}
		//
		// Check if this property applies
		// to one given
		//
		public bool MatchesQualifiedName(string qualifiedName) {
			// A colon after the first character means the name is qualified and must match
			// prefix:name exactly. A bare name matches the local name whatever the prefix, so "a"
			// matches both x:a and y:a.
			if (qualifiedName.IndexOf(':') > 0) {
				return qualifiedName.Equals(prefix + ":" + name);
			}
			return qualifiedName.Equals(name);
		}

		/// <summary>
		/// A string is matched as a name. Another attribute counts as equal when namespaceUri and
		/// name match, with prefix and value ignored.
		/// </summary>
		public override bool Equals(object other) {
			if (other is string) {
				return MatchesQualifiedName((string) other);
			}
			if (other is QualifiedAttribute) {
				QualifiedAttribute attribute = (QualifiedAttribute) other;
				return namespaceUri.Equals(attribute.namespaceUri) && name.Equals(attribute.name);
			}
			return base.Equals(other);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}
        
		public override string ToString() {
			TextBuilder builder = new TextBuilder();
			if (prefix.Length > 0) {
				builder.oS(prefix + ":");
			}
			// Single quotes are chosen when the value has a double quote after its first
			// character; otherwise double quotes are used.
			char quote = (value.IndexOf('"') > 0 ? '\'' : '"');
			builder.oS(name + "=" + quote + value + quote);
			return builder.ToString();
		}

		public override object Clone() {
			return this.MemberwiseClone();
		}
	}



	/// <summary>
	/// Element node in a doubly linked child list, with parent, previous and next sibling links and
	/// first and last child pointers. Children are attached through AddChild, and Select follows a
	/// tokenized path through the tree from this node.
	/// </summary>
	internal sealed class XmlNode : CloneableBase {

		private XmlNode parent;
		private XmlNode previousSibling;
		private XmlNode nextSibling;
		private XmlNode firstChild;
		private XmlNode lastChild;
		internal ObjectList namespaceDecls;
		internal ObjectList attributes;
		internal ObjectList childCache;
		internal int index;
		internal int childCount;
		internal int lastIndex;
		internal int nodeCount;
		internal int depth;
		internal ObjectList visited = new ObjectList();
		internal TextBuilder textBuffer = new TextBuilder(16);
		/// <summary>
		/// Counts every insertion, and Select uses it as the upper bound for a numeric predicate.
		/// </summary>
		private int addedChildCount;

		private bool isDefault;
		private QualifiedName qualifiedName;

		internal XmlTextParser scope;

		public XmlNode() {
			namespaceDecls = new ObjectList();
			attributes = new ObjectList();
			this.qualifiedName = new QualifiedName();
			isDefault = true;
		}
        
		/// <summary>
		/// Only the upward parent link is set here; the node is not part of the parent's child list
		/// until the parent calls AddChild.
		/// </summary>
		internal XmlNode(XmlNode parentNode, QualifiedName name, ObjectList attributeList, ObjectList namespaceList, int nodeIndex, int lastNodeIndex, XmlTextParser parser, int nodeDepth) {
			parent = parentNode;
			this.qualifiedName = name;
			isDefault = false;
			attributes = attributeList;
			namespaceDecls = namespaceList;
			index = nodeIndex;
			lastIndex = lastNodeIndex;
			depth = nodeDepth;
			scope = parser;
		}

		public XmlNode GetParent() {
			return parent;
		}

		/// <summary>
		/// Searches this node's declarations and then each ancestor's, matching either the prefix
		/// or a URI equal to the argument. Returns "" when nothing at the root matches. Example: if
		/// an ancestor declares prefix a for uri u, then both "a" and "u" resolve to "u".
		/// </summary>
		public string ResolvePrefix(string prefix) {
			for (int position = 0; position < namespaceDecls.GetCount(); position++) {
				NamespaceDeclaration declaration = (NamespaceDeclaration) namespaceDecls.Fetch(position);
				if (declaration.GetPrefix().Equals(prefix) || declaration.GetUri().Equals(prefix)) {
					return declaration.GetUri();
				}
			}
			if (parent == null) {
				return "";
			}
			return parent.ResolvePrefix(prefix);
		}

		/// <summary>
		/// Takes one token per level and, when tokens remain, recurses into the result with
		/// matchSelf false. With matchSelf true the step is checked against this node itself, and
		/// anything that passes resolves to this node, including "." and "..". A namespace prefix
		/// that cannot be resolved returns null.
		/// </summary>
		public XmlNode Select(DelimitedTokenizer path, bool matchSelf) {
			XmlNode result = null;
			string step = path.NextToken();
			if (step.Equals(".")) {
				result = this;
			}
			else if (step.Equals("..")) {
				result = parent;
			}
			else {
				int position = 0;
				int end = 0;
				string predicate = "";
				if ((position = step.IndexOf('[')) > -1) {
					end = step.IndexOf(']', position);
					predicate = StringHelper.e(step, position + 1, end).Trim();
					step = StringHelper.e(step, 0, position).Trim();
				}
				if ((position = step.IndexOf(':')) != -1) {
					string namespaceUri = ResolvePrefix(StringHelper.e(step, 0, position).Trim());
					if (namespaceUri.Length == 0) {
						return null;
					}
					if (!namespaceUri.EndsWith("/")) {
						namespaceUri += "/";
					}
					step = namespaceUri + StringHelper.Y(step, position + 1).Trim();
				}
				if (step.Length > 0 & matchSelf && !this.MatchesName(step)) {
					return null; 
				}
				// The predicate is evaluated only when this node has children. Without children a
				// plain child search finds nothing, and with matchSelf the node itself is returned
				// without checking the predicate.
				if (predicate.Length > 0 && this.firstChild != null) {
					// A numeric predicate is 1-based and counts only children matching the name.
					// Example: with children b, c, b, "b[2]" steps past the first b and the c and
					// stops at the third child. Numbers above addedChildCount, or with too few
					// matches, give null.
					if (IsNumeric(predicate)) {
						position = ParseNumber(predicate);
						if (position < 1 || position > this.addedChildCount) {
							return null;
						}
						if (!matchSelf) {
							result = this.firstChild;
							while (result != null) {
								if (result.MatchesName(step)) {
									position--;
								}
								if (position == 0) {
									break;
								}
								result = result.nextSibling;
							}
						}
						else if (position != 1) {
							return null;
						}
					}
					else if (predicate.StartsWith("@")) {
						string attributeName = "";
						string attributeValue = "";
						if ((position = predicate.IndexOf('=', 1)) > 1) {
							attributeName = StringHelper.e(predicate, 1, position).Trim();
							position++;
							end = predicate.Length - 1;
							char quote = predicate[end];
							if (quote == '"' || quote == '\'') {
								while (predicate[position] == quote) {
									position++;
								}
							}
							quote = predicate[end];
							if (quote == '"' || quote == '\'') {
								while (predicate[end] == quote) {
									end--;
								}
							}
							attributeValue = StringHelper.e(predicate, position, end + 1).Trim();
						}
						else {
							attributeName = StringHelper.Y(predicate, 1).Trim();
						}
						if (!matchSelf) {
							result = this.firstChild;
							while (result != null) {
								if (result.MatchesName(step) && result.HasAttribute(attributeName, attributeValue)) {
									break;
								}
								result = result.nextSibling;
							}
						}
						else if (!this.HasAttribute(attributeName, attributeValue)) {
							return null;
						}
					}
					else if (predicate.StartsWith("last()")) {
						end = 0;
						if ((position = predicate.IndexOf('-')) > -1) {
							string offsetText = StringHelper.Y(predicate, position + 1).Trim();
							if (IsNumeric(offsetText)) {
								end = ParseNumber(offsetText);
							}
							else {
								return null;
							}
						}
						result = this.lastChild;
						while (result != null) {
							if (result.MatchesName(step)) {
								if (end == 0) {
									break;
								}
								end--;
							}
							result = result.previousSibling;
						}
					}
					else {
						// Any other predicate form gives null.
						return null;
					}
				}
				else if (!matchSelf) {
					result = this.firstChild;
					while (result != null) {
						if (result.MatchesName(step)) {
							break;
						}
						result = result.nextSibling;
					}
				}
			}
			if (matchSelf) {
				result = this;
			}
			if (path.HasNextToken() && result != null) {
				return result.Select(path, false);
			}
			return result;
		}

		/// <summary>
		/// An empty name or "*" matches any node; anything else is decided by the QualifiedName.
		/// </summary>
		public bool MatchesName(string name) {
			if (name.Length == 0 || name.Equals("*")) {
                return true;
            }
			return this.qualifiedName.MatchesName(name);
		}
        
		/// <summary>
		/// The empty string counts as numeric, and ParseNumber then turns it into 0.
		/// </summary>
		private static bool IsNumeric(string text) {
			for (int position = 0; position < text.Length; position++) {
				if (!char.IsDigit(text[position])) {
					return false;
				}
			}
			return true;
		}
        
		/// <summary>
		/// Builds the value digit by digit, so "12" gives 1 * 10 + 2 = 12.
		/// </summary>
		private static int ParseNumber(string text) {
			int result = 0;
			for (int position = 0; position < text.Length; position++) {
				result = result * 10 + (text[position] - 48);
			}
			return result;
		}
        
		/// <summary>
		/// A prefixed name must match both the attribute's prefix and its local name, while an
		/// unprefixed name accepts any prefix. The value must be equal exactly, including case.
		/// </summary>
		public bool HasAttribute(string attributeName, string attributeValue) {
			string prefix = "";
			int separator = attributeName.IndexOf(':');
			if (separator >= 0) {
				prefix = StringHelper.e(attributeName, 0, separator);
				attributeName = StringHelper.Y(attributeName, separator + 1);
			}
			for (int position = 0; position < this.attributes.GetCount(); position++) {
				QualifiedAttribute attribute = (QualifiedAttribute) this.attributes.GetAt(position);
				if (prefix.Length <= 0 || attribute.GetPrefix().Equals(prefix)) {
					if (attribute.GetLocalName().Equals(attributeName) && attribute.GetValue().Equals(attributeValue)) {
						return true;
					}
				}
			}
			return false;
		}
        
		public void AddChild(XmlNode child) {
			child.parent = this;
			this.InsertAfter(this.lastChild, child);
		}
        
		/// <summary>
		/// The count goes up even when the child goes through InsertFirst. childCache is cleared on
		/// each insert so that stale child lists are not reused.
		/// </summary>
		private void InsertAfter(XmlNode previous, XmlNode child) {
			if (this.visited.IndexOf(child) != -1) {
                return;
            }
			this.addedChildCount++;
			if (this.firstChild == null || this.lastChild == null || previous == null) {
				this.InsertFirst(child);
                return;
            }
			XmlNode following = previous.nextSibling;
			previous.nextSibling = child;
			child.previousSibling = previous;
			child.nextSibling = following;
			if (following == null) {
				this.lastChild = child;
			}
			this.childCache = null;
		}

		/// <summary>
		/// Into an empty list the child becomes both first and last; otherwise it is put in front
		/// of the current first child.
		/// </summary>
		private void InsertFirst(XmlNode child) {
			if (firstChild == null)
			{

                this.firstChild = (this.lastChild = child);

                child.previousSibling = null;
				child.nextSibling = null;
				
			}
			else
			{
				child.nextSibling = this.firstChild;
				this.firstChild.previousSibling = child;
				this.firstChild = child;
			}
			this.childCache = null;
		}

		public override object Clone() {
			return this.MemberwiseClone();
		}
	}



	internal sealed class NamespaceDeclaration : CloneableBase {


		private string uri;
		private string prefix;
		public NamespaceDeclaration()
			: this("", "") {
		}

		public NamespaceDeclaration(string namespaceUri, string namespacePrefix) {
			this.uri = namespaceUri;
			this.prefix = namespacePrefix;
		}

		public string GetUri() {
			return (this.uri);
		}

		public string GetPrefix() {
			return (this.prefix);
		}


		/// <summary>
		/// Both branches end up comparing the string with uri, since the same prefix is added to
		/// both sides in the colon case.
		/// </summary>
		public override bool Equals(object other) {
			if (other is string) {

				string text = ((string)other);
				if (text.IndexOf(':') > 0) {
					return ((this.prefix + ":" + text).Equals(this.prefix + ":" + this.uri));
				}
				return (text.Equals(this.uri));
			}
			return base.Equals(other);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}
		public override string ToString() {
			TextBuilder builder = new TextBuilder();
			builder.oS("");
			// The ":prefix" part is left out when the prefix is xmlns.
			if (!(this.prefix.Equals("xmlns"))) {
				builder.oS(":" + this.prefix);
			}
			builder.oS("=\"" + this.uri + "\"");
			return (builder.ToString());
		}
		public override object Clone() {
			return this.MemberwiseClone();
		}
	}
}
