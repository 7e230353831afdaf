using System;

namespace DataAccess
{
	/// <summary>
	/// The script formatters by their full keyword ("MELMETRO.FORMATTERS.TRIM"), FunctionTypeResolver's fallback: 087's twin
	/// FormatterRegistry.GetFormatterType, built once, null for a keyword not in the table. Only the keywords whose formatter
	/// 088 holds are listed (136 of 087's 179, an alias where 087 derives it from another with only its help changed; the other 43 have no class in 088: CAPTCHA, DATE, FIND, FULLPATH, IFEQUAL, JOIN, LESSTHAN, MATHADD, MATHSUB, ROOTPATH, RSUBSTRING, SHA1HASH, SHA2HASH, SPLIT, SQLESCAPE, SQRT, STRIPHTML, SUBSTRING, SUBTRACT, TOALPHA, TOALPHANUM, TOANCHOR, TOBOLD, TODATE, TOFILENAME, TOFILETIME, TOITALIC, TOLINK, TOLOWER, TOMAILTO, TOMONTH, TORADIX, TOUPPER, TOUTC, TRUNCATE, TSVESCAPE, URLDECODE, URLENCODE, UTCNOW, WEEKDAY, WORDWRAP, XMLDECODE, XMLENCODE).
	/// </summary>
	internal class TypeFallbackResolver
	{
		/// <summary>087's GetFormatterType: the type of a keyword, or null.</summary>
		public static Type U(string name)
		{
			if (formatterTypes == null)
			{
				lock (syncRoot)
				{
					if (formatterTypes == null)
					{
						KeyValueMap<string, Type> map = new KeyValueMap<string, Type>();
						map.x("MELMETRO.FORMATTERS.ABS", typeof(Abs2));
						map.x("MELMETRO.FORMATTERS.ADD", typeof(Add2));
						map.x("MELMETRO.FORMATTERS.ADDSTYLE", typeof(Style));
						map.x("MELMETRO.FORMATTERS.ALLOWNULL", typeof(AllowNull));
						map.x("MELMETRO.FORMATTERS.AND", typeof(And2));
						map.x("MELMETRO.FORMATTERS.ARRAYAVERAGE", typeof(ArrayAverage));
						map.x("MELMETRO.FORMATTERS.ARRAYFIND", typeof(ArrayFind));
						map.x("MELMETRO.FORMATTERS.ARRAYMAX", typeof(ArrayMax));
						map.x("MELMETRO.FORMATTERS.ARRAYMEAN", typeof(ArrayAverage));
						map.x("MELMETRO.FORMATTERS.ARRAYMEDIAN", typeof(ArrayMedian));
						map.x("MELMETRO.FORMATTERS.ARRAYMIN", typeof(ArrayMin));
						map.x("MELMETRO.FORMATTERS.ARRAYMODE", typeof(ArrayMode));
						map.x("MELMETRO.FORMATTERS.ARRAYSUM", typeof(ArraySum));
						map.x("MELMETRO.FORMATTERS.AZURELINK", typeof(AzureLink));
						map.x("MELMETRO.FORMATTERS.BASE64DECODE", typeof(Base64Decode));
						map.x("MELMETRO.FORMATTERS.BASE64ENCODE", typeof(Base64Encode));
						map.x("MELMETRO.FORMATTERS.CAPITALIZE", typeof(Capitalize));
						map.x("MELMETRO.FORMATTERS.CAPITALIZEALL", typeof(CapitalizeAll));
						map.x("MELMETRO.FORMATTERS.CEILING", typeof(Ceiling2));
						map.x("MELMETRO.FORMATTERS.CENTER", typeof(Center));
						map.x("MELMETRO.FORMATTERS.CHECKSUM", typeof(Checksum));
						map.x("MELMETRO.FORMATTERS.COMPARE", typeof(DateDiff));
						map.x("MELMETRO.FORMATTERS.CONTAINS", typeof(Contains));
						map.x("MELMETRO.FORMATTERS.COUNT", typeof(Count2));
						map.x("MELMETRO.FORMATTERS.CSVESCAPE", typeof(CsvEscape));
						map.x("MELMETRO.FORMATTERS.CURRENCY", typeof(Currency));
						map.x("MELMETRO.FORMATTERS.DATEADD", typeof(DateAdd));
						map.x("MELMETRO.FORMATTERS.DATEDIFF", typeof(DateDiff2));
						map.x("MELMETRO.FORMATTERS.DAY", typeof(DayOfMonth));
						map.x("MELMETRO.FORMATTERS.DAYOFWEEK", typeof(DayOfWeekName));
						map.x("MELMETRO.FORMATTERS.DAYOFYEAR", typeof(DayOfYear));
						map.x("MELMETRO.FORMATTERS.DECIMAL", typeof(FormatDecimal));
						map.x("MELMETRO.FORMATTERS.DEF", typeof(DefaultValue2));
						map.x("MELMETRO.FORMATTERS.DIRECTORY", typeof(DirectoryName));
						map.x("MELMETRO.FORMATTERS.DIREXISTS", typeof(DirectoryExists));
						map.x("MELMETRO.FORMATTERS.DIV", typeof(Divide));
						map.x("MELMETRO.FORMATTERS.DIVIDE", typeof(Divide));
						map.x("MELMETRO.FORMATTERS.EMPTY", typeof(EmptyCheck));
						map.x("MELMETRO.FORMATTERS.ENDSWITH", typeof(EndsWith));
						map.x("MELMETRO.FORMATTERS.EQUALS", typeof(EqualsCheck));
						map.x("MELMETRO.FORMATTERS.ESCAPECHARACTER", typeof(EscapeCharacter));
						map.x("MELMETRO.FORMATTERS.EXPANDTABS", typeof(ExtendTabs));
						map.x("MELMETRO.FORMATTERS.EXPR", typeof(MathExpression));
						map.x("MELMETRO.FORMATTERS.FILECTIME", typeof(FileCreationTime));
						map.x("MELMETRO.FORMATTERS.FILEEXISTS", typeof(FileExists));
						map.x("MELMETRO.FORMATTERS.FILEEXT", typeof(FileExtension));
						map.x("MELMETRO.FORMATTERS.FILEMTIME", typeof(FileLastWriteTime));
						map.x("MELMETRO.FORMATTERS.FILENAME", typeof(FileName));
						map.x("MELMETRO.FORMATTERS.FILESIZE", typeof(FileSize));
						map.x("MELMETRO.FORMATTERS.FILETIMENOW", typeof(Now2));
						map.x("MELMETRO.FORMATTERS.FLATTENXML", typeof(XPathFlatten));
						map.x("MELMETRO.FORMATTERS.FLOOR", typeof(Floor));
						map.x("MELMETRO.FORMATTERS.FROMFILETIME", typeof(FromFileTime));
						map.x("MELMETRO.FORMATTERS.GETCWD", typeof(CurrentDirectory));
						map.x("MELMETRO.FORMATTERS.GETDIRNAME", typeof(DirectoryName));
						map.x("MELMETRO.FORMATTERS.GETFILECTIME", typeof(FileCreationTime));
						map.x("MELMETRO.FORMATTERS.GETFILEEXT", typeof(FileExtension));
						map.x("MELMETRO.FORMATTERS.GETFILEMTIME", typeof(FileLastWriteTime));
						map.x("MELMETRO.FORMATTERS.GETFILENAME", typeof(FileName));
						map.x("MELMETRO.FORMATTERS.GETFILESIZE", typeof(FileSize));
						map.x("MELMETRO.FORMATTERS.GETFULLPATH", typeof(AbsolutePath));
						map.x("MELMETRO.FORMATTERS.GETLENGTH", typeof(StringLength));
						map.x("MELMETRO.FORMATTERS.GETROOTPATH", typeof(RootDirectory));
						map.x("MELMETRO.FORMATTERS.GOOGLEMETER", typeof(GoogleMeter));
						map.x("MELMETRO.FORMATTERS.GOOGLEQRCODE", typeof(GoogleQrCode));
						map.x("MELMETRO.FORMATTERS.GREATERTHAN", typeof(IsGreaterFormatter));
						map.x("MELMETRO.FORMATTERS.GUID", typeof(NewGuid2));
						map.x("MELMETRO.FORMATTERS.HIGHLIGHT", typeof(MirorelScriptColorizer));
						map.x("MELMETRO.FORMATTERS.HIGHLIGHTWORD", typeof(KeywordHighlighter));
						map.x("MELMETRO.FORMATTERS.HMACMD5", typeof(HmacMd5Formatter));
						map.x("MELMETRO.FORMATTERS.HMACSHA1", typeof(HmacSha1Formatter));
						map.x("MELMETRO.FORMATTERS.HMACSHA256", typeof(HmacSha256Formatter));
						map.x("MELMETRO.FORMATTERS.HMACSHA512", typeof(HmacSha512Formatter));
						map.x("MELMETRO.FORMATTERS.HTMLDECODE", typeof(HtmlDecodeFormatter));
						map.x("MELMETRO.FORMATTERS.HTMLENCODE", typeof(HtmlEncodeFormatter));
						map.x("MELMETRO.FORMATTERS.IFMATCHES", typeof(IfMatchesFormatter));
						map.x("MELMETRO.FORMATTERS.IFTRUE", typeof(IfBooleanFormatter));
						map.x("MELMETRO.FORMATTERS.IMPLODE", typeof(ImplodeFormatter));
						map.x("MELMETRO.FORMATTERS.INSERT", typeof(InsertFormatter));
						map.x("MELMETRO.FORMATTERS.ISALPHA", typeof(IsAlphaFormatter));
						map.x("MELMETRO.FORMATTERS.ISALPHABETIC", typeof(IsAlphaFormatter));
						map.x("MELMETRO.FORMATTERS.ISALPHANUM", typeof(IsAlphaNumericFormatter));
						map.x("MELMETRO.FORMATTERS.ISALPHANUMERIC", typeof(IsAlphaNumericFormatter));
						map.x("MELMETRO.FORMATTERS.ISBETWEEN", typeof(IsBetweenFormatter));
						map.x("MELMETRO.FORMATTERS.ISCHILD", typeof(IsChildPathFormatter));
						map.x("MELMETRO.FORMATTERS.ISDIGIT", typeof(IsDigitFormatter));
						map.x("MELMETRO.FORMATTERS.ISEQUAL", typeof(IsEqualFormatter));
						map.x("MELMETRO.FORMATTERS.ISGREATER", typeof(IsGreaterFormatter));
						map.x("MELMETRO.FORMATTERS.ISLEAP", typeof(IsLeapYearFormatter));
						map.x("MELMETRO.FORMATTERS.ISLESS", typeof(IsLessFormatter));
						map.x("MELMETRO.FORMATTERS.ISLOWER", typeof(IsLowerFormatter));
						map.x("MELMETRO.FORMATTERS.ISNUMERIC", typeof(IsDigitFormatter));
						map.x("MELMETRO.FORMATTERS.ISSPACE", typeof(IsWhiteSpaceFormatter));
						map.x("MELMETRO.FORMATTERS.ISUPPER", typeof(IsUpperFormatter));
						map.x("MELMETRO.FORMATTERS.JSESCAPE", typeof(JsEscapeFormatter));
						map.x("MELMETRO.FORMATTERS.JSONESCAPE", typeof(JsonEscapeFormatter));
						map.x("MELMETRO.FORMATTERS.JUST", typeof(LeftJustifyFormatter));
						map.x("MELMETRO.FORMATTERS.LFIND", typeof(IndexOfFormatter));
						map.x("MELMETRO.FORMATTERS.LJUST", typeof(LeftJustifyFormatter));
						map.x("MELMETRO.FORMATTERS.LSPLIT", typeof(SplitFormatter));
						map.x("MELMETRO.FORMATTERS.MATCH", typeof(RegexMatchFormatter));
						map.x("MELMETRO.FORMATTERS.MATHMOD", typeof(ModulusFormatter));
						map.x("MELMETRO.FORMATTERS.MATHPOW", typeof(PowerFormatter));
						map.x("MELMETRO.FORMATTERS.MATHROUND", typeof(RoundFormatter));
						map.x("MELMETRO.FORMATTERS.MD5HASH", typeof(Md5HashFormatter));
						map.x("MELMETRO.FORMATTERS.MODULUS", typeof(ModulusFormatter));
						map.x("MELMETRO.FORMATTERS.MONTH", typeof(MonthFormatter));
						map.x("MELMETRO.FORMATTERS.MULTIPLY", typeof(MultiplyFormatter));
						map.x("MELMETRO.FORMATTERS.NOTEQUALS", typeof(NotEqualsFormatter));
						map.x("MELMETRO.FORMATTERS.NOW", typeof(CurrentDateFormatter));
						map.x("MELMETRO.FORMATTERS.NOWHITESPACE", typeof(RemoveWhitespaceFormatter));
						map.x("MELMETRO.FORMATTERS.OR", typeof(OrFormatter));
						map.x("MELMETRO.FORMATTERS.PATHCOMBINE", typeof(PathCombineFormatter));
						map.x("MELMETRO.FORMATTERS.PERCENTAGE", typeof(PercentageFormatter));
						map.x("MELMETRO.FORMATTERS.PLATFORM", typeof(PlatformFormatter));
						map.x("MELMETRO.FORMATTERS.POW", typeof(PowerFormatter));
						map.x("MELMETRO.FORMATTERS.PRINT", typeof(JoinFormatter));
						map.x("MELMETRO.FORMATTERS.PSVESCAPE", typeof(PsvEscapeFormatter));
						map.x("MELMETRO.FORMATTERS.RAND", typeof(RandomIntegerFormatter));
						map.x("MELMETRO.FORMATTERS.RANDOM", typeof(RandomIntegerFormatter));
						map.x("MELMETRO.FORMATTERS.RANDOMTEXT", typeof(RandomTextFormatter));
						map.x("MELMETRO.FORMATTERS.READABLESIZE", typeof(FileSizeFormatter));
						map.x("MELMETRO.FORMATTERS.REGEX", typeof(RegexMatchFormatter));
						map.x("MELMETRO.FORMATTERS.REGEXMATCH", typeof(RegexMatchFormatter));
						map.x("MELMETRO.FORMATTERS.REGEXREPLACE", typeof(RegexReplaceFormatter));
						map.x("MELMETRO.FORMATTERS.REMOVE", typeof(RemoveFormatter));
						map.x("MELMETRO.FORMATTERS.REPLACE", typeof(ReplaceFormatter));
						map.x("MELMETRO.FORMATTERS.RFIND", typeof(ReverseFindFormatter));
						map.x("MELMETRO.FORMATTERS.RJUST", typeof(RightJustifyFormatter));
						map.x("MELMETRO.FORMATTERS.ROUND", typeof(RoundFormatter));
						map.x("MELMETRO.FORMATTERS.RSPLIT", typeof(RightSplitFormatter));
						map.x("MELMETRO.FORMATTERS.STARTSWITH", typeof(StartsWithFormatter2));
						map.x("MELMETRO.FORMATTERS.TRIM", typeof(StringTrimmer));
						map.x("MELMETRO.FORMATTERS.TRIMEND", typeof(TrimTrailingFormatter));
						map.x("MELMETRO.FORMATTERS.TRIMSTART", typeof(TrimLeadingFormatter));
						map.x("MELMETRO.FORMATTERS.YEAR", typeof(YearImplementation));
						formatterTypes = map;
					}
				}
			}
			if (formatterTypes.ContainsKey(name))
			{
				return formatterTypes.J(name);
			}
			return null;
		}

		private static KeyValueMap<string, Type> formatterTypes = null;

		private static object syncRoot = new object();
	}
}
