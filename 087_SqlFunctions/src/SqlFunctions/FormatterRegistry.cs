/*
 * Maps upper-case formatter keywords to their implementing types through a static table. The table
 * is built once, on the first call to GetFormatterType, using double-checked locking. Later calls
 * only read it. A lookup is a ContainsKey check followed by Get, and an unknown keyword yields
 * null.
 */
using System;



namespace SqlFunctions
{
	internal class FormatterRegistry
	{
		/// <summary>
		/// Returns the implementing type for a full keyword such as "MELMETRO.FORMATTERS.TRIM", or
		/// null when the keyword is not in the table. Lookup is by exact key, so callers must pass
		/// the full upper-case name including the "MELMETRO.FORMATTERS." prefix.
		/// </summary>
		public static Type GetFormatterType(string name)
		{
			// The first check skips the lock once the table exists. The second check, inside the
			// lock, stops two threads that both saw null from building it twice.
			if (formatterTypes == null)
			{
				lock (syncRoot)
				{
					if (formatterTypes == null)
					{
						// The table is filled in a local variable and published only at the end.
						// Another thread passing the unlocked check therefore never sees a partly
						// filled table.
						TypedHashtable<string, Type> map = new TypedHashtable<string, Type>();
						map.Put("MELMETRO.FORMATTERS.ABS", typeof(AbsFormatter));
						map.Put("MELMETRO.FORMATTERS.ADD", typeof(AddFormatter));
						map.Put("MELMETRO.FORMATTERS.ADDSTYLE", typeof(SpanStyleFormatter));
						map.Put("MELMETRO.FORMATTERS.ALLOWNULL", typeof(AllowNullFormatter));
						map.Put("MELMETRO.FORMATTERS.AND", typeof(AndFormatter));
						// The eight ARRAY keys each have their own entry. ARRAYMEAN and
						// ARRAYAVERAGE map to different types.
						map.Put("MELMETRO.FORMATTERS.ARRAYAVERAGE", typeof(ArrayAverageFormatter));
						map.Put("MELMETRO.FORMATTERS.ARRAYFIND", typeof(ArrayFindFormatter));
						map.Put("MELMETRO.FORMATTERS.ARRAYMAX", typeof(ArrayMaxFormatter));
						map.Put("MELMETRO.FORMATTERS.ARRAYMEAN", typeof(ArrayAverageAliasFormatter));
						map.Put("MELMETRO.FORMATTERS.ARRAYMEDIAN", typeof(ArrayMedianFormatter));
						map.Put("MELMETRO.FORMATTERS.ARRAYMIN", typeof(ArrayMinFormatter));
						map.Put("MELMETRO.FORMATTERS.ARRAYMODE", typeof(ArrayModeFormatter));
						map.Put("MELMETRO.FORMATTERS.ARRAYSUM", typeof(ArraySumFormatter));
						map.Put("MELMETRO.FORMATTERS.AZURELINK", typeof(AzureLinkFormatter));
						// Decode and encode are separate keys with separate types.
						map.Put("MELMETRO.FORMATTERS.BASE64DECODE", typeof(Base64DecodeFormatter));
						map.Put("MELMETRO.FORMATTERS.BASE64ENCODE", typeof(Base64EncodeFormatter));
						map.Put("MELMETRO.FORMATTERS.CAPITALIZE", typeof(CapitalizeFormatter));
						map.Put("MELMETRO.FORMATTERS.CAPITALIZEALL", typeof(CapitalizeAllFormatter));
						map.Put("MELMETRO.FORMATTERS.CAPTCHA", typeof(CaptchaFormatter));
						map.Put("MELMETRO.FORMATTERS.CEILING", typeof(CeilingFormatter));
						map.Put("MELMETRO.FORMATTERS.CENTER", typeof(CenterFormatter));
						map.Put("MELMETRO.FORMATTERS.CHECKSUM", typeof(ChecksumFormatter));
						map.Put("MELMETRO.FORMATTERS.COMPARE", typeof(DateCompareFormatter));
						map.Put("MELMETRO.FORMATTERS.CONTAINS", typeof(ContainsFormatter));
						map.Put("MELMETRO.FORMATTERS.COUNT", typeof(CountFormatter));
						map.Put("MELMETRO.FORMATTERS.CSVESCAPE", typeof(CsvEscapeFormatter));
						map.Put("MELMETRO.FORMATTERS.CURRENCY", typeof(CurrencyFormatter));
						map.Put("MELMETRO.FORMATTERS.DATE", typeof(CurrencyFormatterVariant));
						// DATEADD, DATEDIFF, DAY, DAYOFWEEK and DAYOFYEAR each map to a distinct
						// type. WEEKDAY, further down, uses yet another type.
						map.Put("MELMETRO.FORMATTERS.DATEADD", typeof(DateAddFormatter));
						map.Put("MELMETRO.FORMATTERS.DATEDIFF", typeof(DateDiffFormatter));
						map.Put("MELMETRO.FORMATTERS.DAY", typeof(DayOfMonthFormatter));
						map.Put("MELMETRO.FORMATTERS.DAYOFWEEK", typeof(DayOfWeekFormatter));
						map.Put("MELMETRO.FORMATTERS.DAYOFYEAR", typeof(DayOfYearFormatter));
						map.Put("MELMETRO.FORMATTERS.DECIMAL", typeof(Decimal));
						map.Put("MELMETRO.FORMATTERS.DEF", typeof(DefaultValueFormatter));
						// DIRECTORY, DIREXISTS and the short FILE keys sit alphabetically among
						// the other D and F keys. Their GET-prefixed counterparts follow later.
						map.Put("MELMETRO.FORMATTERS.DIRECTORY", typeof(DirectoryNameVariant));
						map.Put("MELMETRO.FORMATTERS.DIREXISTS", typeof(DirectoryExistsFormatter));
						map.Put("MELMETRO.FORMATTERS.DIV", typeof(DivideVariant));
						map.Put("MELMETRO.FORMATTERS.DIVIDE", typeof(DivideFormatter));
						map.Put("MELMETRO.FORMATTERS.EMPTY", typeof(EmptyFormatter));
						map.Put("MELMETRO.FORMATTERS.ENDSWITH", typeof(EndsWithFormatter));
						map.Put("MELMETRO.FORMATTERS.EQUALS", typeof(EqualsFormatter));
						map.Put("MELMETRO.FORMATTERS.ESCAPECHARACTER", typeof(EscapeCharacterFormatter));
						map.Put("MELMETRO.FORMATTERS.EXPANDTABS", typeof(ExtendTabsFormatter));
						map.Put("MELMETRO.FORMATTERS.EXPR", typeof(ExpressionFormatter));
						map.Put("MELMETRO.FORMATTERS.FILECTIME", typeof(FileCreationTimeVariant));
						map.Put("MELMETRO.FORMATTERS.FILEEXISTS", typeof(FileExistsFormatter));
						map.Put("MELMETRO.FORMATTERS.FILEEXT", typeof(FileExtensionVariant));
						map.Put("MELMETRO.FORMATTERS.FILEMTIME", typeof(LastWriteTimeVariant));
						map.Put("MELMETRO.FORMATTERS.FILENAME", typeof(FileNameVariant));
						map.Put("MELMETRO.FORMATTERS.FILESIZE", typeof(FileSizeVariant));
						map.Put("MELMETRO.FORMATTERS.FILETIMENOW", typeof(CurrentFileTimeFormatter));
						map.Put("MELMETRO.FORMATTERS.FIND", typeof(FileTimeVariant));
						map.Put("MELMETRO.FORMATTERS.FLATTENXML", typeof(XmlFlattenFormatter));
						map.Put("MELMETRO.FORMATTERS.FLOOR", typeof(FloorFormatter));
						map.Put("MELMETRO.FORMATTERS.FROMFILETIME", typeof(FromFileTimeFormatter));
						map.Put("MELMETRO.FORMATTERS.FULLPATH", typeof(FromFileTimeVariant));
						// The GET-prefixed keys map to types distinct from the unprefixed
						// FILECTIME, FILEEXT, FILEMTIME, FILENAME and FILESIZE entries. Changing
						// one does not affect the other.
						map.Put("MELMETRO.FORMATTERS.GETCWD", typeof(CurrentDirectoryFormatter));
						map.Put("MELMETRO.FORMATTERS.GETDIRNAME", typeof(DirectoryNameFormatter));
						map.Put("MELMETRO.FORMATTERS.GETFILECTIME", typeof(FileCreationTimeFormatter));
						map.Put("MELMETRO.FORMATTERS.GETFILEEXT", typeof(FileExtensionFormatter));
						map.Put("MELMETRO.FORMATTERS.GETFILEMTIME", typeof(FileLastWriteTimeFormatter));
						map.Put("MELMETRO.FORMATTERS.GETFILENAME", typeof(FileNameFormatter));
						map.Put("MELMETRO.FORMATTERS.GETFILESIZE", typeof(FileSizeFormatter2));
						map.Put("MELMETRO.FORMATTERS.GETFULLPATH", typeof(PathAbsolute));
						map.Put("MELMETRO.FORMATTERS.GETLENGTH", typeof(StringLength));
						map.Put("MELMETRO.FORMATTERS.GETROOTPATH", typeof(PathRoot));
						map.Put("MELMETRO.FORMATTERS.GOOGLEMETER", typeof(GoogleMeterChart));
						map.Put("MELMETRO.FORMATTERS.GOOGLEQRCODE", typeof(GoogleQrCode));
						map.Put("MELMETRO.FORMATTERS.GREATERTHAN", typeof(IsGreaterVariant));
						map.Put("MELMETRO.FORMATTERS.GUID", typeof(NewGuid2));
						map.Put("MELMETRO.FORMATTERS.HIGHLIGHT", typeof(HtmlColorizer));
						map.Put("MELMETRO.FORMATTERS.HIGHLIGHTWORD", typeof(HighlightKeyword));
						// One key per HMAC digest size, four in all.
						map.Put("MELMETRO.FORMATTERS.HMACMD5", typeof(HmacMd5));
						map.Put("MELMETRO.FORMATTERS.HMACSHA1", typeof(HmacSha1));
						map.Put("MELMETRO.FORMATTERS.HMACSHA256", typeof(HmacSha256));
						map.Put("MELMETRO.FORMATTERS.HMACSHA512", typeof(HmacSha512));
						map.Put("MELMETRO.FORMATTERS.HTMLDECODE", typeof(HtmlDecode));
						map.Put("MELMETRO.FORMATTERS.HTMLENCODE", typeof(HtmlEncode));
						map.Put("MELMETRO.FORMATTERS.IFEQUAL", typeof(DefaultVariant));
						map.Put("MELMETRO.FORMATTERS.IFMATCHES", typeof(IfMatches));
						map.Put("MELMETRO.FORMATTERS.IFTRUE", typeof(IfBoolean));
						map.Put("MELMETRO.FORMATTERS.IMPLODE", typeof(Implode));
						map.Put("MELMETRO.FORMATTERS.INSERT", typeof(InsertString));
						// The IS keys include paired spellings, such as ISALPHA and ISALPHABETIC
						// or ISALPHANUM and ISALPHANUMERIC. Each spelling maps to its own type.
						map.Put("MELMETRO.FORMATTERS.ISALPHA", typeof(IsAlpha));
						map.Put("MELMETRO.FORMATTERS.ISALPHABETIC", typeof(IsAlphaVariant));
						map.Put("MELMETRO.FORMATTERS.ISALPHANUM", typeof(IsAlphaNum));
						map.Put("MELMETRO.FORMATTERS.ISALPHANUMERIC", typeof(IsAlphaNumVariant));
						map.Put("MELMETRO.FORMATTERS.ISBETWEEN", typeof(IsBetween));
						map.Put("MELMETRO.FORMATTERS.ISCHILD", typeof(IsChildPath));
						map.Put("MELMETRO.FORMATTERS.ISDIGIT", typeof(IsDigitsVariant));
						map.Put("MELMETRO.FORMATTERS.ISEQUAL", typeof(IsEqual));
						map.Put("MELMETRO.FORMATTERS.ISGREATER", typeof(IsGreater));
						map.Put("MELMETRO.FORMATTERS.ISLEAP", typeof(IsLeapYear2));
						map.Put("MELMETRO.FORMATTERS.ISLESS", typeof(IsLess));
						map.Put("MELMETRO.FORMATTERS.ISLOWER", typeof(IsLower));
						map.Put("MELMETRO.FORMATTERS.ISNUMERIC", typeof(IsDigits));
						map.Put("MELMETRO.FORMATTERS.ISSPACE", typeof(IsWhiteSpaceFormatter));
						map.Put("MELMETRO.FORMATTERS.ISUPPER", typeof(IsUpperFormatter));
						map.Put("MELMETRO.FORMATTERS.JOIN", typeof(LegacyTextFormatter));
						map.Put("MELMETRO.FORMATTERS.JSESCAPE", typeof(JsEscapeFormatter));
						map.Put("MELMETRO.FORMATTERS.JSONESCAPE", typeof(JsonEscapeFormatter));
						map.Put("MELMETRO.FORMATTERS.JUST", typeof(LeftJustifyAlias));
						map.Put("MELMETRO.FORMATTERS.LESSTHAN", typeof(ExtensionFormatter));
						// LFIND, LJUST and LSPLIT have R-prefixed partners further down, each with
						// its own type.
						map.Put("MELMETRO.FORMATTERS.LFIND", typeof(IndexOfFormatter));
						map.Put("MELMETRO.FORMATTERS.LJUST", typeof(LeftJustifyFormatter));
						map.Put("MELMETRO.FORMATTERS.LSPLIT", typeof(SplitTokenFormatter));
						map.Put("MELMETRO.FORMATTERS.MATCH", typeof(RegexMatchFormatter));
						// Each MATH-prefixed key maps to a type different from its unprefixed
						// name, such as MODULUS or POW.
						map.Put("MELMETRO.FORMATTERS.MATHADD", typeof(RegexVariant));
						map.Put("MELMETRO.FORMATTERS.MATHMOD", typeof(ModulusVariant));
						map.Put("MELMETRO.FORMATTERS.MATHPOW", typeof(PowerVariant));
						map.Put("MELMETRO.FORMATTERS.MATHROUND", typeof(RoundVariant));
						map.Put("MELMETRO.FORMATTERS.MATHSUB", typeof(TextFormatterVariant));
						map.Put("MELMETRO.FORMATTERS.MD5HASH", typeof(Md5HashFormatter));
						map.Put("MELMETRO.FORMATTERS.MODULUS", typeof(ModulusFormatter));
						map.Put("MELMETRO.FORMATTERS.MONTH", typeof(MonthFormatter));
						map.Put("MELMETRO.FORMATTERS.MULTIPLY", typeof(MultiplyFormatter));
						map.Put("MELMETRO.FORMATTERS.NOTEQUALS", typeof(NotEqualsFormatter));
						map.Put("MELMETRO.FORMATTERS.NOW", typeof(CurrentDateFormatter));
						map.Put("MELMETRO.FORMATTERS.NOWHITESPACE", typeof(RemoveWhitespaceFormatter));
						map.Put("MELMETRO.FORMATTERS.OR", typeof(OrFormatter));
						map.Put("MELMETRO.FORMATTERS.PATHCOMBINE", typeof(PathCombineFormatter));
						map.Put("MELMETRO.FORMATTERS.PERCENTAGE", typeof(PercentageFormatter));
						map.Put("MELMETRO.FORMATTERS.PLATFORM", typeof(PlatformFormatter));
						map.Put("MELMETRO.FORMATTERS.POW", typeof(PowerFormatter));
						map.Put("MELMETRO.FORMATTERS.PRINT", typeof(JoinValuesFormatter));
						map.Put("MELMETRO.FORMATTERS.PSVESCAPE", typeof(PsvEscapeFormatter));
						// RAND and RANDOM are separate entries with separate types.
						map.Put("MELMETRO.FORMATTERS.RAND", typeof(RandomIntegerAlias));
						map.Put("MELMETRO.FORMATTERS.RANDOM", typeof(RandomIntegerFormatter));
						map.Put("MELMETRO.FORMATTERS.RANDOMTEXT", typeof(RandomTextFormatter));
						map.Put("MELMETRO.FORMATTERS.READABLESIZE", typeof(FileSizeFormatter));
						// REGEX, REGEXMATCH and MATCH are three keys for three distinct types.
						map.Put("MELMETRO.FORMATTERS.REGEX", typeof(RegexMatchAliasOne));
						map.Put("MELMETRO.FORMATTERS.REGEXMATCH", typeof(RegexMatchAliasTwo));
						map.Put("MELMETRO.FORMATTERS.REGEXREPLACE", typeof(RegexReplaceFormatter));
						map.Put("MELMETRO.FORMATTERS.REMOVE", typeof(RemoveFormatter));
						map.Put("MELMETRO.FORMATTERS.REPLACE", typeof(ReplaceFormatter));
						// RFIND, RJUST, RSPLIT and RSUBSTRING are the right-hand forms of the
						// L-prefixed and plain keys.
						map.Put("MELMETRO.FORMATTERS.RFIND", typeof(ReverseIndexOfFormatter));
						map.Put("MELMETRO.FORMATTERS.RJUST", typeof(RightJustifyFormatter));
						map.Put("MELMETRO.FORMATTERS.ROOTPATH", typeof(PassThroughVariant));
						map.Put("MELMETRO.FORMATTERS.ROUND", typeof(RoundFormatter));
						map.Put("MELMETRO.FORMATTERS.RSPLIT", typeof(RSplitFormatter));
						map.Put("MELMETRO.FORMATTERS.RSUBSTRING", typeof(SubstringFromRightFormatter));
						// One key for each hash family, alongside MD5HASH above.
						map.Put("MELMETRO.FORMATTERS.SHA1HASH", typeof(Sha1HashFormatter));
						map.Put("MELMETRO.FORMATTERS.SHA2HASH", typeof(Sha2HashFormatter));
						map.Put("MELMETRO.FORMATTERS.SPLIT", typeof(PlainFormatter));
						map.Put("MELMETRO.FORMATTERS.SQLESCAPE", typeof(SqlEscapeFormatter));
						map.Put("MELMETRO.FORMATTERS.SQRT", typeof(SquareRootFormatter));
						map.Put("MELMETRO.FORMATTERS.STARTSWITH", typeof(StartsWithFormatter2));
						map.Put("MELMETRO.FORMATTERS.STRIPHTML", typeof(StripHtmlFormatter));
						map.Put("MELMETRO.FORMATTERS.SUBSTRING", typeof(SubstringFormatter2));
						map.Put("MELMETRO.FORMATTERS.SUBTRACT", typeof(SubtractFormatter));
						// The TO keys cover text, date, file-time, radix and case conversions, one
						// type each.
						map.Put("MELMETRO.FORMATTERS.TOALPHA", typeof(LettersOnlyFormatter));
						map.Put("MELMETRO.FORMATTERS.TOALPHANUM", typeof(AlphanumericFormatter));
						map.Put("MELMETRO.FORMATTERS.TOANCHOR", typeof(AnchorFormatter));
						map.Put("MELMETRO.FORMATTERS.TOBOLD", typeof(BoldFormatter));
						map.Put("MELMETRO.FORMATTERS.TODATE", typeof(ToDateFormatter));
						map.Put("MELMETRO.FORMATTERS.TOFILENAME", typeof(ToFileNameFormatter));
						map.Put("MELMETRO.FORMATTERS.TOFILETIME", typeof(ToFileTimeFormatter));
						map.Put("MELMETRO.FORMATTERS.TOITALIC", typeof(ItalicFormatter));
						map.Put("MELMETRO.FORMATTERS.TOLINK", typeof(LinkFormatter));
						map.Put("MELMETRO.FORMATTERS.TOLOWER", typeof(ToLowerFormatter));
						map.Put("MELMETRO.FORMATTERS.TOMAILTO", typeof(MailToFormatter));
						map.Put("MELMETRO.FORMATTERS.TOMONTH", typeof(MonthNameFormatter));
						map.Put("MELMETRO.FORMATTERS.TORADIX", typeof(RadixFormatter));
						map.Put("MELMETRO.FORMATTERS.TOUPPER", typeof(ToUpperFormatter));
						map.Put("MELMETRO.FORMATTERS.TOUTC", typeof(ToUtcFormatter));
						// TRIM, TRIMEND and TRIMSTART each map to their own type.
						map.Put("MELMETRO.FORMATTERS.TRIM", typeof(TrimFormatter2));
						map.Put("MELMETRO.FORMATTERS.TRIMEND", typeof(TrimTrailingFormatter));
						map.Put("MELMETRO.FORMATTERS.TRIMSTART", typeof(TrimLeadingFormatter));
						map.Put("MELMETRO.FORMATTERS.TRUNCATE", typeof(TruncateFormatter));
						// These escape and encode keys, with CSVESCAPE, JSESCAPE, JSONESCAPE,
						// PSVESCAPE and SQLESCAPE above, each map to one type.
						map.Put("MELMETRO.FORMATTERS.TSVESCAPE", typeof(TsvEscapeFormatter));
						map.Put("MELMETRO.FORMATTERS.URLDECODE", typeof(UrlDecodeFormatter));
						map.Put("MELMETRO.FORMATTERS.URLENCODE", typeof(UrlEncodeFormatter));
						map.Put("MELMETRO.FORMATTERS.UTCNOW", typeof(UtcNowFormatter));
						map.Put("MELMETRO.FORMATTERS.WEEKDAY", typeof(DayOfWeekFormatter2));
						map.Put("MELMETRO.FORMATTERS.WORDWRAP", typeof(WordWrapFormatter));
						map.Put("MELMETRO.FORMATTERS.XMLDECODE", typeof(XmlDecodeFormatter));
						map.Put("MELMETRO.FORMATTERS.XMLENCODE", typeof(XmlEncodeFormatter));
						map.Put("MELMETRO.FORMATTERS.YEAR", typeof(YearFormatter));
						// The table is published here, after every entry is in. From then on it is
						// only read.
						formatterTypes = map;
					}
				}
			}
			// Once published the table is never changed, so both calls run without the lock.
			if (formatterTypes.ContainsKey(name))
			{
				return formatterTypes.Get(name);
			}
			
			return null;
		}
		/// <summary>
		/// Null until the first lookup builds it, and assigned only once.
		/// </summary>
		private static TypedHashtable<string, Type> formatterTypes = null;
		/// <summary>
		/// Guards only the one-time build; lookups never take it.
		/// </summary>
		private static object syncRoot = new object();
	}
}
