/*
 * Resolves the text of error messages for the SQL functions in this namespace and builds their
 * exceptions. A single shared instance holds a table keyed by the English message text, and each
 * value is either that same English text or a Japanese rendering. ResolveString consults the table
 * only for the Japanese locale and otherwise returns the key unchanged. Format and CreateException
 * pass the shared instance to ErrorBuilder as its IStringResolver, so the functions that report
 * errors through them share this one table. Callers must pass the key text exactly, spacing and
 * punctuation included, or the lookup falls back to the English key.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// Implements IStringResolver. The constructor is protected, so outside code reaches the table
    /// through Instance, though a subclass could still build its own.
    /// </summary>
    internal class ErrorMessages : IStringResolver {
        /// <summary>
        /// The shared instance, assigned once by the static constructor. Format and CreateException
        /// always pass this field, so replacing it changes which table every caller uses.
        /// </summary>
        public static ErrorMessages Instance;
        /// <summary>
        /// Maps English message text to localized text. It is filled only in the constructor and
        /// read afterwards only by ResolveString.
        /// </summary>
        private KeyValueMap<string, string> messages;

        /// <summary>
        /// Runs before the class is first used, so Instance is set before Format or CreateException
        /// can read it.
        /// </summary>
        static ErrorMessages() {
            Instance = new ErrorMessages();
        } // ErrorMessages

        /// <summary>
        /// Fills the table. Adding a message means adding a Put here with the exact English text
        /// that callers pass.
        /// </summary>
        protected ErrorMessages() {
            this.messages = new KeyValueMap<string, string>();
            // Where the value repeats the key, the message stays in English even under the
            // Japanese locale, but it is still listed in the table.
            this.messages.Put("The parameter is not a valid value.", "The parameter is not a valid value.");
            this.messages.Put("Convert String to Date fail.", "Convert String to Date fail.");
            this.messages.Put("{0}  For xpath = {1}.", "{0}  For xpath = {1}.");
            this.messages.Put("Invalid path :{0}, {1}.", "Invalid path :{0}, {1}.");
            this.messages.Put("Invalid expression syntax {0}.", "Invalid expression syntax {0}.");
            this.messages.Put("The value {0} is not a numeric.", "The value {0} is not a numeric.");
            this.messages.Put("The parameters can't be null.", "The parameters can't be null.");
            this.messages.Put("You must set {0} to {1} parameters.", "You must set {0} - {1} parameters.");
            this.messages.Put("It doesn't support to convert the '{0}' to '{1}'.", "It doesn't support to convert the '{0}' to '{1}'.");
            // From here on, most entries carry a Japanese value, which ResolveString returns in
            // place of the English key.
            this.messages.Put("You must set one parameter.", "1つのパラメータを設定する必要があります。");
            this.messages.Put("Two parameters are required.", "2つのパラメータを設定する必要があります。");
            this.messages.Put("You must set three parameters.", "3つのパラメータを設定する必要があります。");
            this.messages.Put("You must set four parameters.", "4つのパラメータを設定する必要があります。");
            this.messages.Put("You must set five parameters.", "5つのパラメータを設定する必要があります。");
            this.messages.Put("You must set seven parameters.", "7つのパラメータを設定する必要があります。");
            this.messages.Put("Eight parameters are required.", "8つのパラメータを設定する必要があります。");
            this.messages.Put("At least one parameter is required.", "少なくとも1つのパラメータを設定する必要があります。");
            this.messages.Put("You must set at least two parameters.", "少なくとも2つのパラメータを設定する必要があります。");
            this.messages.Put("You must set two parameters.", "最大で2つのパラメータを設定することができます。");
            this.messages.Put("You can set at most three parameters.", "最大で3つのパラメータを設定することができます。");
            this.messages.Put("You must provide a number to convert.", "変換する数値を設定する必要があります。");
            this.messages.Put("You must specify a positive number for the length.", "長さの値に正数を設定する必要があります。");
            this.messages.Put("You must provide a positive number for the decimal parameter.", "小数のパラメータの値に正数を設定する必要があります。");
            this.messages.Put("You must specify an integer for the start position.", "開始位置の値に整数を指定する必要があります。");
            this.messages.Put("You must specify an integer for the length.", "長さの値に整数を指定する必要があります。");
            this.messages.Put("You must provide a positive number for the repeat count.", "繰り返して集計するために正数を設定する必要があります。");
            this.messages.Put("The count value requires a positive number.", "集計する値に正数を設定する必要があります。");
            this.messages.Put("You must provide a positive number for the characters to count.", "集計する文字の値に正数を設定する必要があります。");
            this.messages.Put("Year is not a valid value.", "年の値が無効です。");
            this.messages.Put("Month is not a valid value.", "月の値が無効です。");
            this.messages.Put("Day is not a valid value.", "日付の値が無効です。");
            this.messages.Put("The date part cannot be null.", "datepartの値をnullにすることはできません。");
            this.messages.Put("Invalid date-time string.", "値は有効な日時文字列ではありません！");
            this.messages.Put("TZoffset is not yet supported.", "TZoffsetはまだサポートされていません。");
            this.messages.Put("No parameters are accepted.", "引数はありません。");
            this.messages.Put("Invalid date-part string.", "datepartの文字列が無効です！");
            this.messages.Put("The datefirst parameter must be an integer from 1 to 7.", "datefirstパラメータの値は、1～7間の整数値である必要があります。");
            this.messages.Put("Hour is not a valid value.", "時間の値が無効です。");
            this.messages.Put("Seconds is not a valid value.", "秒の値が無効です。");
            this.messages.Put("Minutes is not a valid value.", "分の値が無効です。");
            this.messages.Put("Fraction is not valid.", "小数部分の値が無効です。");
            this.messages.Put("Precision parameter is not valid.", "有効桁数の値が無効です。");
            this.messages.Put("Milliseconds are not a valid value.", "ミリ秒の値が無効です！");
            this.messages.Put("The value for start_date is not a valid date.", "start_dateは有効な日付ではありません。");
            this.messages.Put("The value for month_to_add must be an integer.", "month_to_addは整数値である必要があります。");
            this.messages.Put("Value of hour does not fall into the valid range.", "Value of hour does not fall into the valid range.");
            this.messages.Put("Value of minute does not fall into the valid range.", "Value of minute does not fall into the valid range.");
            this.messages.Put("Value of seconds does not fall into the valid range.", "Value of seconds does not fall into the valid range.");
            this.messages.Put("Value of precision does not fall into the valid range.", "Value of seconds does not fall into the valid range.");
            this.messages.Put("The value is not a valid datetime. Provided [{0}].", "値は有効な日時文字列ではありません。[{0}]が提供されています。");
            this.messages.Put("Year is not yet supported.", "年はまだサポートされていません。");
            this.messages.Put("Quarter is not yet supported.", "四半期はまだサポートされていません。");
            this.messages.Put("Month is not yet supported.", "月はまだサポートされていません。");
            this.messages.Put("Dayofyear is not yet supported.", "年間積算日はまだサポートされていません。");
            this.messages.Put("Week is not yet supported.", "週はまだサポートされていません。");
            this.messages.Put("Weekday is not yet supported.", "曜日はまだサポートされていません。");
            this.messages.Put("Microsecond is not yet supported.", "マイクロ秒はまだサポートされていません。");
            this.messages.Put("Nanosecond is not yet supported.", "ナノ秒はまだサポートされていません。");
            // This key ends with a comma, so a caller must pass that comma for the Japanese text
            // to be found.
            this.messages.Put("Invalid date part string [{0}],", "datepartの文字列が無効です。[{0}]。");
            this.messages.Put("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.", "The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.");
            this.messages.Put("Wrong interval specified.", "Wrong interval specified.");
            this.messages.Put("Invalid dataTypes for Function NEGATE.", "Invalid dataTypes for Function NEGATE.");
            this.messages.Put("The format '{0}' in DATE_FORMAT function is not yet supported.", "The format '{0}' in DATE_FORMAT function is not yet supported.");
            this.messages.Put("The parameter is not a numeric.", "The parameter is not a numeric.");
            this.messages.Put("The URI is invalid '{0}'.", "The URI is invalid '{0}'.");
            this.messages.Put("The value '{0}' can't be cast to LONG.", "The value '{0}' can't be cast to LONG.");
            this.messages.Put("The value '{0}' can't be cast to INTEGER.", "The value '{0}' can't be cast to INTEGER.");
            this.messages.Put("The value '{0}' can't be cast to SHORT", "The value '{0}' can't be cast to SHORT");
            this.messages.Put("Wrong list of parameters in the aggregate function {0}", "Wrong list of parameters in the aggregate function {0}");
            this.messages.Put("The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TO_DAYS function is not reliable.", "The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TODAYS function is not reliable.");
            this.messages.Put("The parameter is not valid for function ROW_NUMBER.", "The parameter is not valid for function ROW_NUMBER.");
            this.messages.Put("The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.", "The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.");
            this.messages.Put("The parameter '{0}' is not supported!", "The parameter '{0}' is not supported!");
        }

        /// <summary>
        /// Returns the text to show for message in the given language. Under the Japanese locale,
        /// the table value replaces message when that value is neither null nor empty. For any
        /// other language, or for a key whose value is null or empty, message comes back as given.
        /// The language must not be null, because Equals is called on it.
        /// </summary>
        public string ResolveString(string language, string message) {
            string result = message;
            if (language.Equals(ErrorBuilder.JapaneseLocale)) {
                string translated = messages.Get(message);
                if (!StringUtil.IsNullOrEmpty(translated)) {
                    result = translated;
                }
            }
            return result;
        }

        /// <summary>
        /// Formats message with args through ErrorBuilder using the shared table. Callers here
        /// often format first and then hand the result to CreateException with an empty argument
        /// array.
        /// </summary>
        public static string Format(string message, params object[] args) {
            return ErrorBuilder.FormatMessage(Instance, message, args);
        }

        /// <summary>
        /// Builds the ConnectorException under the given category through ErrorBuilder with the
        /// shared table. It returns the exception rather than throwing it, so callers write throw
        /// before the call.
        /// </summary>
        public static ConnectorException CreateException(string category, string message, params object[] args) {
            return ErrorBuilder.CreateException(Instance, category, message, args);
        }
    }
}
