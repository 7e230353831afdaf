/*
 * Holds three helpers. CustomSqlDialect turns parsed SQL statement objects into dialect text:
 * every identifier passes through QuoteIdentifier, which escapes it with EncodeIdentifier and then
 * applies the shared DefaultRebuildOptions, and Build and BuildAlterAction return null for
 * anything they do not handle. LocalizedMessages is a singleton string combiner that replaces
 * known English error messages with Japanese text under the alternate culture. NumericHelper has
 * static parsing, rounding and conversion routines; its throw helpers raise their exceptions
 * through LocalizedMessages, so their message texts must match its translation keys exactly.
 */
using System;
using System.Data.Common;
using System.Security;
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal class CustomSqlDialect : EvdeFen.Sql.Dialect
    {
        
        /// <summary>
        /// Handles only an ALTER TABLE whose action is a table rename, producing RENAME TABLE old
        /// TO new; every other statement returns null. When the statement has no table, the old
        /// name is left out, leaving two spaces between TABLE and TO.
        /// </summary>
        public virtual string Build(EvdeFen.Sql.SqlStatement statement)
        {
            if (statement is EvdeFen.Sql.SqlAlterTableStatement)
            {
				EvdeFen.Sql.AlterTableAction action = (EvdeFen.Sql.AlterTableAction)((EvdeFen.Sql.SqlAlterTableStatement)statement).GetAlterTableAction();
                if (action is EvdeFen.Sql.ReNameTableAction)
                {
					EvdeFen.Sql.ReNameTableAction renameAction = (EvdeFen.Sql.ReNameTableAction) action;
					TextBuilder sql = new TextBuilder();
					sql.oS("RENAME TABLE ");
					if (statement.GetTable() != null)
					{
						sql.oS(FormatTableName(statement.GetTable()));
					}
					sql.oS(" TO ").oS(FormatTableName(renameAction.GetNameToTable()));
					return sql.ToString();
                }
            }
            return null;
        }
		
		/// <summary>
		/// Appends, in fixed order, the quoted name, the type from DialectUtilities.AppendDataType,
		/// then NOT NULL, UNIQUE, IDENTITY and DEFAULT as they apply. Key columns get NOT NULL even
		/// when marked nullable. Only the IDENTITY keyword is written, never the AutoIncrement
		/// text, while DefaultValue is written as given, without quoting.
		/// </summary>
		public override string BuildColumnDefinition(EvdeFen.Sql.SqlColumnDefinition column)
		{
			TextBuilder sql = new TextBuilder();
			sql.oS(QuoteIdentifier(column.ColumnName));
			sql.oS(" ").oS(DialectUtilities.AppendDataType(column.DataType, column.ColumnSize, column.Scale));
			if (!column.IsNullable || column.IsKey)
            {
				sql.oS(" NOT NULL");
            }
            if (column.IsUnique)
            {
				sql.oS(" UNIQUE");
            }
            if (!StringUtil2.ge(column.AutoIncrement))
            {
				sql.oS(" IDENTITY");
            }
            if (!StringUtil2.ge(column.DefaultValue))
            {
				sql.oS(" DEFAULT ").oS(column.DefaultValue);
            }
			return sql.ToString();
		}
		
		/// <summary>
		/// Key columns are listed in collection order, separated by commas, and combined with the
		/// PRIMARY KEY( literal and a closing parenthesis. A collection with no key column falls
		/// back to the base implementation.
		/// </summary>
		public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columns)
		{
			TextBuilder sql = new TextBuilder();
			foreach(EvdeFen.Sql.SqlColumnDefinition column in columns)
			{
				if (column.IsKey)
                {
					if (sql.P() > 0)
                    {
						sql.oS(", ");
                    }
					sql.oS(QuoteIdentifier(column.ColumnName));
                }
			}
			if (sql.P() > 0)
            {
				sql.Ko(0, "PRIMARY KEY(");
				sql.oS(")");
                return sql.ToString();
            }
            return base.BuildTableConstraint(columns);
		}
		
		/// <summary>
		/// Produces " RENAME src TO new", with a leading space, only for column-rename table
		/// actions; other actions return null. The cast assumes a RENAME_COLUMN option always comes
		/// with a ReNameColumnAction; any other type throws InvalidCastException.
		/// </summary>
		public override string BuildAlterAction(EvdeFen.Sql.AlterAction alterAction)
		{
			if (alterAction is EvdeFen.Sql.AlterTableAction)
			{
				EvdeFen.Sql.AlterTableAction tableAction = (EvdeFen.Sql.AlterTableAction) alterAction;
                if (EvdeFen.Sql.SqlAlterOptions.RENAME_COLUMN == tableAction.GetAlterOption())
				{
					TextBuilder sql = new TextBuilder();
					sql.oS(" RENAME ");
					EvdeFen.Sql.ReNameColumnAction renameAction = (EvdeFen.Sql.ReNameColumnAction)alterAction;
					sql.oS(QuoteIdentifier(renameAction.GetSrcColumn().GetColumnName()));
					sql.oS(" TO ");
					sql.oS(QuoteIdentifier(renameAction.GetNameToColumn().GetColumnName()));
					return sql.ToString();
				}
			}
            return null;
		}
		
		/// <summary>
		/// Escapes but does not wrap: each occurrence of the first character of closeQuote is
		/// doubled, so a"b with double quotes gives a""b. An identifier that fails StringUtil2.ge,
		/// or an empty openQuote or closeQuote, comes back unchanged. A null quote on either side
		/// makes both default to the double quote.
		/// </summary>
		public override string EncodeIdentifier(string identifier, string openQuote, string closeQuote)
		{
			if (StringUtil2.ge(identifier))
			{
				return identifier;
			}
			if (openQuote != null && openQuote.Length == 0 || closeQuote != null && closeQuote.Length == 0)
			{
				return identifier;
			}
			if (openQuote == null || closeQuote == null)
			{
				openQuote = "\"";
				closeQuote = "\"";
			}
			char closeChar = closeQuote[0];
			TextBuilder encoded = new TextBuilder();
			for (int i = 0; i < identifier.Length; i++)
			{
				char current = identifier[i];
				if (current == closeChar)
				{
					encoded.oS(current);
				}
				encoded.oS(current);
			}
			return encoded.ToString();
		}
		
		public override EvdeFen.Sql.RebuildOptions GetRebuildOptions()
		{
			return DefaultRebuildOptions;
		}
		
		/// <summary>
		/// Null parts are skipped. Parts at index 0 to 2 are added in order; parts from index 3 on
		/// go through names.f with position index minus 3. The list is then combined through
		/// StringUtil2.Sk with SqlToken.Dot.Value.
		/// </summary>
		private string FormatTableName(EvdeFen.Sql.SqlTable table)
		{
			ItemList<String> names = new ItemList<String>();
			string[] parts = table.GetParts();
			for (int index = 0; index < parts.Length; index++)
			{
				if (parts[index] != null)
				{
					string quoted = QuoteIdentifier(parts[index]);
					if (index < 3)
					{
						names.Add(quoted);
					}
					else
					{
						names.f(index - 3, quoted);
					}
				}
			}
			return StringUtil2.Sk(SqlToken.Dot.Value, names);
		}
		
		/// <summary>
		/// Always escapes for double quotes before passing the name to
		/// DefaultRebuildOptions.QuoteIdentifierWithDot.
		/// </summary>
		private string QuoteIdentifier(string name)
		{
			return DefaultRebuildOptions.QuoteIdentifierWithDot(EncodeIdentifier(name, "\"", "\""));
		}
		
		/// <summary>
		/// A single static options instance shared by QuoteIdentifier and GetRebuildOptions, so
		/// both use the same settings.
		/// </summary>
		private static readonly EvdeFen.Sql.RebuildOptions DefaultRebuildOptions = new EvdeFen.Sql.RebuildOptions("\"{0}\"", "@{0}", false, true, false, false, false);
    }


    /// <summary>
    /// The static constructor builds Instance once, and GetMessage and CreateException always pass
    /// that instance to Localizer as the combiner.
    /// </summary>
    internal class LocalizedMessages : IStringCombiner
    {
      public static LocalizedMessages Instance;
      /// <summary>
      /// Keys are the exact English message strings, placeholders such as {0} included; a caller
      /// text that differs in any character gets no translation.
      /// </summary>
      private TypedHashtable<string, string> translations;

      static LocalizedMessages()
      {
        LocalizedMessages.Instance = new LocalizedMessages();
      }

      protected internal LocalizedMessages()
      {
        this.translations = new TypedHashtable<string, string>();
        this.translations.Put("You must set one parameter.", "1つのパラメータを設定する必要があります。");
        this.translations.Put("You must provide an integer. Provided [{0}].", "整数を設定する必要があります。[{0}]が提供されています。");
        this.translations.Put("Invalid date part string [{0}].", "datepartの文字列が無効です。[{0}]。");
        this.translations.Put("At least one parameter is required.", "少なくとも1つのパラメータを設定する必要があります。");
        this.translations.Put("You must set three parameters.", "3つのパラメータを設定する必要があります。");
        this.translations.Put("The value is not a valid datetime. Provided [{0}].", "値は有効な日時ではありません。[{0}]が提供されています。");
        this.translations.Put("Year is not yet supported.", "年はまだサポートされていません。");
        this.translations.Put("Quarter is not yet supported.", "四半期はまだサポートされていません。");
        this.translations.Put("Month is not yet supported.", "月はまだサポートされていません。");
        this.translations.Put("Dayofyear is not yet supported.", "年間積算日はまだサポートされていません。");
        this.translations.Put("Week is not yet supported.", "週はまだサポートされていません。");
        this.translations.Put("Weekday is not yet supported.", "曜日はまだサポートされていません。");
        this.translations.Put("Microsecond is not yet supported.", "マイクロ秒はまだサポートされていません。");
        this.translations.Put("Nanosecond is not yet supported.", "ナノ秒はまだサポートされていません。");
        this.translations.Put("Year is not a valid value.", "年の値が無効です。");
        this.translations.Put("Month is not a valid value.", "月の値が無効です。");
        this.translations.Put("Day is not a valid value.", "日付の値が無効です。");
        this.translations.Put("TZoffset is not yet supported.", "TZoffsetはまだサポートされていません。");
        this.translations.Put("The date part cannot be null.", "datepartの値をnullにすることはできません。");
        this.translations.Put("Invalid date-time string.", "値は有効な日時文字列ではありません！");
        this.translations.Put("Invalid date-part string.", "datepartの文字列が無効です！");
        this.translations.Put("You must set at least two parameters.", "少なくとも2つのパラメータを設定する必要があります。");
        this.translations.Put("You can set at most three parameters.", "最大で3つのパラメータを設定することができます。");
        this.translations.Put("The datefirst parameter must be an integer from 1 to 7.", "datefirstパラメータの値は、1～7間の整数値である必要があります。");
        this.translations.Put("Precision parameter is not valid.", "有効桁数の値が無効です。");
        this.translations.Put("Fraction is not valid.", "小数部分の値が無効です。");
        this.translations.Put("Seconds is not a valid value.", "秒の値が無効です。");
        this.translations.Put("Minutes is not a valid value.", "分の値が無効です。");
        this.translations.Put("Hour is not a valid value.", "時間の値が無効です。");
        this.translations.Put("Eight parameters are required.", "8つのパラメータを設定する必要があります。");
        this.translations.Put("Milliseconds are not a valid value.", "ミリ秒の値が無効です！");
        this.translations.Put("You must set seven parameters.", "7つのパラメータを設定する必要があります。");
        this.translations.Put("The value for month_to_add must be an integer.", "month_to_addは整数値である必要があります。");
        this.translations.Put("tart_date is not a valid date.", "tart_dateは有効な日付ではありません。");
        this.translations.Put("The value for start_date is not a valid date.", "start_dateは有効な日付ではありません。");
        this.translations.Put("You must set two parameters.", "最大で2つのパラメータを設定することができます。");
        this.translations.Put("The count value requires a positive number.", "集計する値に正数を設定する必要があります。");
        this.translations.Put("Unable to cast [{0}] to a float.", "[{0}]を浮動小数点数にキャストできません。");
        this.translations.Put("Unable to cast [{0}] to an integer.", "[{0}]を整数にキャストできません。");
        this.translations.Put("Unable to cast [{0}] to number.", "[{0}]を数値にキャストできません。");
        this.translations.Put("This argument requires a positive number. Provided: [{0}].", "この引数に正数を設定する必要があります。[{0}]が提供されています。");
        this.translations.Put("You must provide a positive number for the repeat count.", "繰り返して集計するために正数を設定する必要があります。");
        this.translations.Put("You must provide a positive number for the characters to count.", "集計する文字の値に正数を設定する必要があります。");
        this.translations.Put("You must set five parameters.", "5つのパラメータを設定する必要があります。");
        this.translations.Put("You must provide a positive number for the decimal parameter.", "小数のパラメータの値に正数を設定する必要があります。");
        this.translations.Put("You must provide a number to convert.", "変換する数値を設定する必要があります。");
        this.translations.Put("You must specify an integer for the start position.", "開始位置の値に整数を指定する必要があります。");
        this.translations.Put("You must specify an integer for the length.", "長さの値に整数を指定する必要があります。");
        this.translations.Put("You must specify a positive number for the length.", "長さの値に正数を指定する必要があります。");
        this.translations.Put("No parameters are accepted.", "引数はありません。");
        this.translations.Put("Two parameters are required.", "2つのパラメータを設定する必要があります。");
      }

      /// <summary>
      /// Returns the translation only when culture equals Localizer.AlternateCulture and the
      /// looked-up text passes the StringUtil2.ge check; otherwise the message comes back
      /// unchanged. A null culture throws NullReferenceException at the Equals call.
      /// </summary>
      public string Combine(string culture, string message)
      {
        string result = message;
        if (culture.Equals(Localizer.AlternateCulture))
        {
          string translated = this.translations.Get(message);
          if (!StringUtil2.ge(translated))
            result = translated;
        }
        return result;
      }

      public static string GetMessage(string message, params object[] args)
      {
        return Localizer.Localize(LocalizedMessages.Instance, message, args);
      }

      public static ProviderException CreateException(string source, string message, params object[] args)
      {
        return Localizer.CreateException(LocalizedMessages.Instance, source, message, args);
      }
    }

}

namespace SqlFunctions
{
  internal class NumericHelper
  {
    /// <summary>
    /// The one-element array acts as an out parameter: on success result[0] holds the value and
    /// true is returned. Any exception, including null or malformed text, overflow, or a null or
    /// empty array, is caught and gives false. Parsing uses the current culture.
    /// </summary>
    public static bool TryParseDouble(string text, double[] result)
    {
      bool flag = false;
      try {
        result[0] = double.Parse(text);
        flag = true;
      } catch (Exception) {
      }
      return flag;
    }

    /// <summary>
    /// Same pattern as TryParseDouble; a text with a fraction such as "1.5" fails and returns
    /// false.
    /// </summary>
    public static bool TryParseInt(string text, int[] result)
    {
      bool flag = false;
      try {
        result[0] = int.Parse(text);
        flag = true;
      } catch (Exception) {
      }
      return flag;
    }

    public static bool TryParseFloat(string text, float[] result)
    {
      bool flag = false;
      try {
        result[0] = float.Parse(text);
        flag = true;
      } catch (Exception) {
      }
      return flag;
    }

    /// <summary>
    /// Seeds a new Random with SystemHelpers.NowUnixMillis(), so calls within the same millisecond
    /// return the same value.
    /// </summary>
    public static double RandomValue()
    {
      return NumericHelper.RandomFromSeed(SystemHelpers.NowUnixMillis());
    }

    public static double RandomFromSeed(long seed)
    {
      // In the default unchecked context, the cast keeps only the low 32 bits of the seed, so
      // seeds that differ only above those bits give the same value. Equal seeds always give the
      // same double in [0, 1).
      return new Random((int) seed).NextDouble();
    }

    /// <summary>
    /// Positive digits round to that many decimals; negative digits round to tens, hundreds and so
    /// on. Example: digits -2 and 1250 give 12.5, rounded to 13, times 100 gives 1300.
    /// </summary>
    public static double RoundToDigits(int digits, double value)
    {
      if (digits == 0)
        return NumericHelper.RoundHalfUp(value);
      if (digits > 0) {
        double num = Math.Pow(10.0, digits);
        return NumericHelper.RoundHalfUp(value * num) / num;
      }
      double length = Math.Pow(10.0, (double) Math.Abs(digits));
      return NumericHelper.RoundHalfUp(value / length) * length;
    }

    /// <summary>
    /// Rounds halves away from zero by rounding the magnitude and then restoring the sign: 2.5
    /// gives 3 and -2.5 gives -3, where Math.Round's default would give 2 and -2.
    /// </summary>
    public static double RoundHalfUp(double value)
    {
      int num = value < 0.0 ? -1 : 1;
      double val1 = Math.Abs(value);
      return (double) num * Math.Floor(val1 + 0.5);
    }

    public static double CeilingOf(double value)
    {
      return Math.Ceiling(value);
    }

    /// <summary>
    /// Uses the same scaling as RoundToDigits but floors toward negative infinity: digits 1 and
    /// -1.25 give -12.5, floored to -13, so -1.3; digits -1 and 57 give 50.
    /// </summary>
    public static double FloorToDigits(int digits, double value)
    {
      if (digits == 0)
        return Math.Floor(value);
      if (digits > 0) {
        double num = Math.Pow(10.0, digits);
        return Math.Floor(value * num) / num;
      }
      double length = Math.Pow(10.0, (double) Math.Abs(digits));
      return Math.Floor(value / length) * length;
    }

    public static double ToDegrees(double radians)
    {
      return radians * (180.0 / Math.PI);
    }

    public static double ToRadians(double degrees)
    {
      return degrees * (Math.PI / 180.0);
    }

    /// <summary>
    /// These helpers never return normally. Their message texts match LocalizedMessages keys, so
    /// editing one side without the other loses the translation.
    /// </summary>
    public static void ThrowCastToFloat(string source, string value)
    {
      throw LocalizedMessages.CreateException(source, "Unable to cast [{0}] to a float.", value);
    }

    public static void ThrowCastToInteger(string source, string value)
    {
      throw LocalizedMessages.CreateException(source, "Unable to cast [{0}] to an integer.", value);
    }

    public static void ThrowCastToNumber(string source, string value)
    {
      throw LocalizedMessages.CreateException(source, "Unable to cast [{0}] to number.", value);
    }

    public static void ThrowPositiveRequired(string source, string value)
    {
      throw LocalizedMessages.CreateException(source, "This argument requires a positive number. Provided: [{0}].", value);
    }

    /// <summary>
    /// Truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
    /// </summary>
    public static long ToLong(double value)
    {
      return (long) value;
    }
  }

}
